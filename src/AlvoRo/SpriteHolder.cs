using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Sprites looked up by name.
    /// </summary>
    public class SpriteHolder : MonoBehaviour
    {
        [SerializeField] List<Sprite> sprites;

        public Sprite GetSprite(string spriteName)
        {
            return sprites.Find(s => s.name == spriteName);
        }

        /// <summary>
        /// Any sprite but those named in exceptNames.
        /// </summary>
        public Sprite GetRandomSprite(string[] exceptNames = null)
        {
            List<Sprite> allowed = exceptNames == null ? sprites : sprites.Where(s => !exceptNames.Contains(s.name)).ToList();
            return allowed[Random.Range(0, allowed.Count)];
        }
    }
}
