using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    /// <summary>
    /// The scrolling map: reports the object under a tap.
    /// </summary>
    public class ScrollMap : MonoBehaviour, IPointerClickHandler
    {
        public event Action<GameObject> Tapped = tapped => { };

        public void OnPointerClick(PointerEventData data)
        {
            Tapped(data.pointerEnter);
        }
    }
}
