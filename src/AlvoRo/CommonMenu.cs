using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    public class CommonMenu : MonoBehaviour
    {
        [SerializeField] RectTransform window;

        /// <summary>
        /// Set by the menu manager that opens the menu.
        /// </summary>
        public MenuManager menuManager;

        protected Canvas canvas
        {
            get { return SharedPanel.Canvas; }
        }

        public RectTransform GetWindow
        {
            get { return window; }
        }

        /// <summary>
        /// Pops the transform in from nothing.
        /// </summary>
        public void StartSequenceOn(Transform target)
        {
            target.localScale = Vector3.zero;
            target.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetTarget(gameObject);
        }
    }
}
