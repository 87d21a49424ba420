/*
 * Drives a UI progress bar with a text label, plus two optional overlay bars used only when
 * extraEnabled is set. The percent property writes the main fill directly, and initBarFromTo
 * tweens percent through that property. InitBar sets the fill at once from integer counts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
    public class RaidStatPanel : MonoBehaviour {

        [SerializeField] Image filledBar;
        public Image extraBarLeft;
        public Image extraBarRight;
        [SerializeField] Text barValue;

        public bool extraEnabled;

        float _percent;
        /// <summary>
        /// Each write, including every frame of the tween in initBarFromTo, updates the fill. With
        /// extras on, it also moves the right bar to bar width times min(1, value − 1). For
        /// example, 0.6 gives −0.4 of the width.
        /// </summary>
        public float percent {
            get { return _percent; }
            set { _percent = value;
                filledBar.fillAmount = value;
                if (extraEnabled) extraBarRight.rectTransform.anchoredPosition = new Vector2(filledBar.rectTransform.sizeDelta.x * Mathf.Min(1.0f, value - 1f), 0);
            }
        }
        
        public float extraLeft {
            set {
                if (extraEnabled) extraBarLeft.DOFillAmount(value, 0.5f);
            }
        }
        public float extraRight {
            set {
                if (extraEnabled) {
                    // Clamped so that the main fill plus this bar never goes past a full bar. For
                    // example, with percent at 0.7, a request of 0.5 becomes 0.3.
                    value = Mathf.Min(value, 1f - percent);
                    // Stops the bar's running tweens so a new value replaces one still in
                    // progress. The new tweens are targeted at the Image so the next call can find
                    // them.
                    extraBarRight.DOKill();
                    Debug.Log("extraRight = " + value);
                    extraBarRight.DOFillAmount(value, 0.5f).SetTarget(extraBarRight);
                    extraBarRight.rectTransform.DOAnchorPosX(filledBar.rectTransform.sizeDelta.x * (percent + Mathf.Min(1.0f, value - 1f)), 0.5f).SetTarget(extraBarRight);
                }
            }
        }

        public void initBarFromTo(string text, float from, float to, float delay = 0f) {
            barValue.text = text;
            barValue.transform.DOLocalJump(barValue.transform.localPosition, 1, 1, 0.2f, false);

            // A negative from changes only the text and its small jump. Otherwise the bar jumps to
            // from, earlier tweens on this GameObject are dropped, and percent eases to the target
            // over 0.5 s after the delay.
            if (from >= 0) {
                percent = from;
                DOTween.Kill(this.gameObject);
                DOTween.To(() => percent, v => percent = v, to, 0.5f).SetEase(Ease.OutCubic).SetDelay(delay).SetTarget(this.gameObject);
            }

            if (extraEnabled) {
            }
        }
        
        public void InitBar(int cur, int max) {
            InitBar(cur + "/" + max, cur, max);
        }
        public void InitBar(string text, int cur, int max) {
            barValue.text = text;
            
            if (filledBar != null) {
                // Full progress is set to exactly 1 rather than divided. This also keeps 0 of 0
                // from becoming NaN. Without a fill image, only the text is updated.
                if (cur == max) {
                    filledBar.fillAmount = 1.0f;
                } else {
                    filledBar.fillAmount = (float)cur / max;
                }
            }
           
        }

        private void OnDestroy()
        {
            DOTween.Kill(this.gameObject);
        }
    }
}
