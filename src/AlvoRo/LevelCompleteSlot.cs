/*
 * Animates one reward slot in three ways: a slot-machine spin that ends on a given item, a
 * horizontal flip that reveals an item or a question mark, and a hide animation. The caller runs
 * each Process method as a coroutine and waits on it. While IsAnimationActive is set, button
 * clicks are not forwarded through OnSlotClicked. HideSlot shrinks the slot and removes all click
 * handling for good.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AlvoRo
{
    public class LevelCompleteSlot : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler so OnSlotClicked can be invoked without a null check.
        /// </summary>
        public event Action<LevelCompleteSlot> OnSlotClicked = (a) => { };

        [SerializeField] private Image icon1;

        [SerializeField] private Image icon2;

        [SerializeField] private Button button;

        [SerializeField] private SpriteHolder itemSpriteHolder;

        [SerializeField] private Sprite questionSprite;

        /// <summary>
        /// True while an animation is running; clicks are ignored then
        /// </summary>
        public bool IsAnimationActive { get; set; }

        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            if (!IsAnimationActive)
            {
                OnSlotClicked(this);
            }
        }

        /// <summary>
        /// Spins the two icons like a reel. On each 0.125 s step the upper icon drops from y 25 to
        /// 0 while the other drops from 0 to -25; then they swap roles and the new upper one jumps
        /// back to 25. Elapsed time uses Time.fixedTime and is checked only at the top of each
        /// step, so the spin can run up to one step past rotateTime.
        /// </summary>
        public IEnumerator ProcessRotateIcons(float rotateTime, IngameItem.ItType finalItem, string[] exceptSpritesNames)
        {
            transform.localScale = new Vector3(1, 1, 1f);

            var startTime = Time.fixedTime;

            icon2.transform.localPosition = new Vector3(0, 25, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            var toCenter = icon2;
            var toBottom = icon1;

            while (true)
            {
                var needStop = Time.fixedTime - startTime > rotateTime;

                var final = itemSpriteHolder.GetSprite("item_" + finalItem.ToString().ToLower());

                toCenter.sprite = needStop ? final : itemSpriteHolder.GetRandomSprite(exceptSpritesNames);
                toBottom.sprite = itemSpriteHolder.GetRandomSprite(exceptSpritesNames);

                toCenter.SetNativeSize();
                toBottom.SetNativeSize();

                // On the last step the final sprite overshoots to -6 and then settles back to 0 in
                // a second 0.125 s move, which gives a small bounce.
                var toCenterTweener = toCenter.transform.DOLocalMoveY(needStop ? -6 : 0, 0.125f).SetTarget(gameObject);
                toBottom.transform.DOLocalMoveY(-25, 0.125f).SetTarget(gameObject);

                yield return toCenterTweener.WaitForCompletion();

                if (needStop)
                {
                    toCenterTweener = toCenter.transform.DOLocalMoveY(0, 0.125f).SetTarget(gameObject);
                    yield return toCenterTweener.WaitForCompletion();
                }

                var temp = toCenter;
                toCenter = toBottom;
                toBottom = temp;

                toCenter.transform.localPosition = new Vector3(0, 25, 0);

                if (needStop)
                {
                    break;
                }
            }
        }

        public IEnumerator ProcessSelectReward(IngameItem.ItType finalItem)
        {
            // Flip effect: the X scale shrinks to 0 in 0.15 s, the sprite is swapped while the
            // slot is invisible, and the scale grows back in 0.2 s. Icon positions are reset so
            // icon1 sits in the centre.
            var rollTweener = transform.DOScaleX(0, 0.15f).SetTarget(gameObject);

            yield return rollTweener.WaitForCompletion();

            icon2.transform.localPosition = new Vector3(0, 25, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            icon1.sprite = itemSpriteHolder.GetSprite("item_" + finalItem.ToString().ToLower());
            icon1.SetNativeSize();

            rollTweener = transform.DOScaleX(1, 0.2f).SetTarget(gameObject);

            yield return rollTweener.WaitForCompletion();
        }

        public IEnumerator ProcessRollSlot()
        {
            var rollTweener = transform.DOScaleX(0, 0.15f).SetTarget(gameObject);

            yield return rollTweener.WaitForCompletion();

            icon2.transform.localPosition = new Vector3(0, 25, 0);
            icon1.transform.localPosition = new Vector3(0, 0, 0);

            icon1.sprite = questionSprite;
            icon1.SetNativeSize();

            rollTweener = transform.DOScaleX(1, 0.2f).SetTarget(gameObject);

            yield return rollTweener.WaitForCompletion();
        }

        public void HideSlot()
        {
            var closeTweener = transform.DOScaleX(0, 0.15f).SetTarget(gameObject);
            // Setting IsAnimationActive and removing the listeners and ButtonFeedback make the
            // slot unclickable from here on; this class never clears the flag again.
            IsAnimationActive = true;

            button.onClick.RemoveAllListeners();
            var buttonFeedback = button.GetComponent<ButtonFeedback>();
            if (buttonFeedback != null)
            {
                Destroy(buttonFeedback);
            }

            OnSlotClicked = null;
        }

        private void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
