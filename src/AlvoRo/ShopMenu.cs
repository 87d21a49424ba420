using System;
using System.Collections.Generic;
using AlvoRo.Analytics;
using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The shop. Billing is not part of this program, so it sells nothing here; it opens and closes.
    /// </summary>
    public class ShopMenu : MonoBehaviour
    {
        public Action OnClose;

        /// <summary>
        /// Opens the shop under parent, or the canvas, delay seconds from now; from names the place that
        /// opened it.
        /// </summary>
        public static ShopMenu CreateFrom(string from, Transform parent, float delay)
        {
            ShopMenu shop = (Instantiate(Resources.Load("Prefabs/ShopMenu")) as GameObject).GetComponent<ShopMenu>();
            shop.transform.SetParent(parent != null ? parent : SharedPanel.Canvas.transform, false);
            shop.transform.localScale = Vector3.zero;
            shop.transform.DOScale(Vector3.one, 0.3f).SetDelay(delay).SetTarget(shop.gameObject);
            AnalyticsWrapper.Instance.LogEvent("Shop_Open", new Dictionary<string, object>() { { "from", from } });
            return shop;
        }

        public void Close()
        {
            if (OnClose != null)
                OnClose();
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
