/*
 * Sets the label's background to a named sprite, sized to the sprite's native pixels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class RoomLabel : MonoBehaviour
    {
        [SerializeField] Image bg;
        [SerializeField] SpriteHolder spHolder;

        public void SetBg(string spriteName)
        {
            bg.sprite = spHolder.GetSprite(spriteName);
            bg.SetNativeSize();
        }
    }
}
