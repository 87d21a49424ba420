/*
 * Shakes the goldbox sideways for 0.5 s with strength 10 and vibrato 15. isWorking drops new calls
 * until the shake completes.
 */
using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    public class GoldboxShaker : MonoBehaviour
    {
        [SerializeField] private Transform goldbox;

        private bool isWorking = false;

        public void Shake()
        {
            if (isWorking)
                return;

            isWorking = true;

            goldbox.DOShakePosition(0.5f, new Vector3(10f, 0f, 0f), 15).OnComplete(() =>
            {
                isWorking = false;
            }).SetTarget(gameObject);
        }

        private void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
