/*
 * Moves the icon up 2 units and back, 0.5 s each way with sine easing, and loops forever. The
 * tween is tagged with the game object, so OnDestroy kills it along with the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// An item icon that bobs up and down.
    /// </summary>
    public class FxAnimatedItem : MonoBehaviour
    {
        public Image itemIcon;

        public void Animate()
        {
            itemIcon.transform.DOLocalMoveY(itemIcon.transform.localPosition.y + 2, 0.5f)
                .SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo).SetTarget(gameObject);
        }

        void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
