/*
 * Each icon is made from one prefab under this object and gets its sprite by name from the sprite
 * holder. It then moves with a DOTween local move over 0.6 seconds, easing in-back, after its
 * delay. Live icons stay in a list so delAllFlying can destroy those still moving. A finished move
 * takes its own icon off the list and destroys it. A target of Vector2.zero means the matching
 * bar.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// Icons that fly from one canvas point to another and vanish. Credits and DNA given no target fly to
    /// their bar.
    /// </summary>
    public class FlyingObjsManager : SingletonMonoBehaviour<FlyingObjsManager>
    {
        [SerializeField] Image flyingPrefab;
        [SerializeField] SpriteHolder spHolder;

        readonly List<GameObject> flying = new List<GameObject>();

        public void SpawnCredits(Vector2 from, Vector2 to)
        {
            spawn("credits", from, to == Vector2.zero ? SharedPanel.Instance.GetCreditsIconScreenPosition() : to, 0);
        }

        /// <summary>
        /// One icon per hundred DNA.
        /// </summary>
        public void SpawnDna(Vector2 from, Vector2 to, int amount)
        {
            // With integer division, 250 DNA gives 2 icons, and anything under 200 (zero or
            // negative too) gives 1. Icons start 0.1 s apart.
            for (int i = 0; i < Mathf.Max(1, amount / 100); i++)
                spawn("dna", from, to == Vector2.zero ? SharedPanel.Instance.GetDnaIconScreenPosition() : to, i * 0.1f);
        }

        public void SpawnInGame(IngameItem.ItKind kind, IngameItem.ItType type, Vector2 from, Vector2 to)
        {
            // The sprite name comes from the type: RifleAmmo gives "item_rifleammo".
            spawn("item_" + type.ToString().ToLower(), from, to, 0);
        }

        /// <summary>
        /// One icon per round.
        /// </summary>
        public void SpawnAmmos(int count, Vector2 from, Vector2 to, IngameItem.AmmoType ammoType)
        {
            // A count of 0 spawns nothing. With 10 rounds, the last icon starts 0.45 s after the
            // first.
            for (int i = 0; i < count; i++)
                spawn("ammo_" + ammoType.ToString().ToLower(), from, to, i * 0.05f);
        }

        public void delAllFlying()
        {
            foreach (GameObject icon in flying)
                Destroy(icon);
            flying.Clear();
        }

        void spawn(string spriteName, Vector2 from, Vector2 to, float delay)
        {
            Image icon = Instantiate(flyingPrefab);
            // Passing false keeps the prefab's local layout, so the anchored position below is in
            // this object's space.
            icon.transform.SetParent(transform, false);
            icon.sprite = spHolder.GetSprite(spriteName);
            icon.SetNativeSize();
            icon.rectTransform.anchoredPosition = from;
            flying.Add(icon.gameObject);
            // The icon leaves the list before it is destroyed, so delAllFlying does not see icons
            // whose move has finished.
            icon.transform.DOLocalMove(to, 0.6f).SetDelay(delay).SetEase(Ease.InBack).OnComplete(() =>
            {
                flying.Remove(icon.gameObject);
                Destroy(icon.gameObject);
            });
        }
    }
}
