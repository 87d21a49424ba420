/*
 * Turns a held mouse button or touch into drag events for a UI rectangle. A single coroutine,
 * started on enable, polls the button every frame while IsEnabled is true. A press that starts
 * outside this RectTransform is ignored until release. A press that starts inside fires OnDrag
 * each frame with the world position and the change since the last frame, then fires OnDragEnded
 * on release if the component is still enabled. IsSwiping is true for any press, inside or
 * outside.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AlvoRo
{
    public class DragGoldbox : MonoBehaviour
    {
        public event Action<Vector3, Vector3> OnDrag = (a, b) => { };

        public event Action OnDragEnded = () => { };

        public bool IsEnabled { get; set; }

        public bool IsSwiping { get; set; }

        private const float distanceToRecognizeFlick = 5f;

        private Camera mainCamera;
        private RectTransform rectTransform;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            StartCoroutine(ProcessCheckTouch());
        }

        /// <summary>
        /// The press is tested against the rectangle only where it starts, so a drag that begins
        /// inside keeps reporting after the pointer leaves the rectangle.
        /// </summary>
        private IEnumerator ProcessCheckTouch()
        {
            Vector3 fingerLastPos = Vector3.zero;

            mainCamera = Camera.main;

            while (true)
            {
                if (Input.GetMouseButton(0) && IsEnabled)
                {
                    IsSwiping = true;
                    fingerLastPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                    if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition,
                        mainCamera))
                    {
                        while (Input.GetMouseButton(0) && IsEnabled)
                        {
                            yield return null;
                        }

                        IsSwiping = false;
                        continue;
                    }

                    // The yield comes first, so the first delta covers one frame: a press at world
                    // x 1.0 that reads x 1.5 next frame sends a delta of (0.5, 0, 0).
                    while (Input.GetMouseButton(0) && IsEnabled)
                    {
                        yield return null;

                        Vector3 TouchPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                        OnDrag(TouchPosition, TouchPosition - fingerLastPos);
                        fingerLastPos = TouchPosition;
                    }

                    if (IsEnabled)
                    {
                        OnDragEnded();
                    }

                    IsSwiping = false;
                }

                yield return null;
            }
        }
    }
}
