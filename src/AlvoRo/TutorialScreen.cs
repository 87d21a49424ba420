using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// The guide and her speech: a tap on the screen runs the action set last.
    /// </summary>
    public class TutorialScreen : MonoBehaviour, IPointerClickHandler
    {
        public Text Description;
        [SerializeField] Transform girl;

        Action action;

        public void SetAction(Action newAction)
        {
            action = newAction;
        }

        public void OnPointerClick(PointerEventData data)
        {
            if (action != null)
                action();
        }

        public void animateGirl()
        {
            girl.DOPunchScale(Vector3.one * 0.1f, 0.4f).SetTarget(gameObject);
        }
    }
}
