/*
 * Scales its object down to 90% in 0.05 seconds when pressed, and back in the same time when
 * released.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    /// <summary>
    /// Its button shrinks a little while pressed.
    /// </summary>
    public class ButtonFeedback : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public void OnPointerDown(PointerEventData data)
        {
            transform.DOScale(Vector3.one * 0.9f, 0.05f);
        }

        public void OnPointerUp(PointerEventData data)
        {
            // It goes back to scale one, not to the scale it started at.
            transform.DOScale(Vector3.one, 0.05f);
        }
    }
}
