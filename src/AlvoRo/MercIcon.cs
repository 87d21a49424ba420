/*
 * Shows a mercenary's portrait as a button with an optional 'new' or 'level up' label and a
 * rotating shine, and shows a respawn capsule with a countdown while the mercenary is dead. Init
 * picks the portrait. Setting isAlive runs updateLiveStatus, which either clears the capsule and
 * rebuilds the labels from current Mercenaries data through checkStatus, or spawns a capsule and
 * starts updateTimerCoroutine. That coroutine refreshes the countdown and the portrait alpha every
 * half second until Timers reports the respawn is due, then sets isAlive back to true. Tweens
 * target this GameObject so OnDestroy can kill them all at once.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class MercIcon : MonoBehaviour
    {
        public event Action<Mercenarie> OnPressed = (a) => { };

        [SerializeField] private SpriteHolder unitSpriteHolder;

        [SerializeField] private Button button;

        [SerializeField] private Image icon;

        [SerializeField] private Image shine;

        [SerializeField] private Image label;

        [SerializeField] private Sprite labelNewSprite;

        [SerializeField] private Sprite labelLevelUpSprite;

        private Tweener shineTweener;
        private Sequence labelSeq;

        private enum State : byte { Normal, Unlocked, New };

        private bool isAnimated;

        private Mercenarie merc;

        public Mercenarie.MercType MercenarieType { get; private set; }

        private RectTransform capsuleTransform;
        private Text timerText;

        private bool alive = true;

        private Tweener blinker;

        /// <summary>
        /// Switches between ':' and ' ' on each timer tick so the countdown separator blinks.
        /// </summary>
        private string separator = ":";

        public void Init(Mercenarie merc, bool isUnlocked)
        {
            this.merc = merc;
            MercenarieType = merc.Type;

            // Trooper portraits are always shown unlocked, whatever isUnlocked says.
            if (MercenarieType == Mercenarie.MercType.Trooper)
            {
                isUnlocked = true;
            }

            // Sprite names come from the lowercased type: Trooper with spriteIndex 1 gives
            // 'unit_trooper1'. A locked icon ignores the index and uses 'unit_<type>_locked'.
            var spriteNamePostfix = MercenarieType.ToString().ToLower() + merc.spriteIndex;

            var spriteName = "unit_" + spriteNamePostfix;

            icon.sprite = unitSpriteHolder.GetSprite(isUnlocked
                ? spriteName
                : ("unit_" + MercenarieType.ToString().ToLower() + "_locked"));
            icon.SetNativeSize();
        }

        public void InitUnlocked(Mercenarie merc)
        {
            Init(merc, true);

            label.gameObject.SetActive(true);
            label.color = new Color(1, 1, 1, 1);
            label.transform.localPosition = new Vector3(0, 11, 0);
            label.sprite = labelNewSprite;
            label.SetNativeSize();

            shine.gameObject.SetActive(true);
            shine.transform.localRotation = Quaternion.Euler(0, 0, 0);

            // The previous shine tween is killed first so repeated calls never stack rotations;
            // this loop turns 90° every 3.8 s and then restarts.
            if (shineTweener != null) shineTweener.Kill();
            shineTweener = shine.transform
                .DOLocalRotate(new Vector3(0, 0, shine.transform.localRotation.eulerAngles.z + 90), 3.8f)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart).SetTarget(gameObject);
        }

        public void InitLevelUp(Mercenarie merc)
        {
            Init(merc, true);

            label.gameObject.SetActive(true);
            label.color = new Color(1, 1, 1, 1);
            label.transform.localPosition = new Vector3(0, 14, 0);
            label.sprite = labelLevelUpSprite;
            label.SetNativeSize();

            shine.gameObject.SetActive(true);
            shine.transform.localRotation = Quaternion.identity;

            if (shineTweener != null) shineTweener.Kill();
            // Here the shine turns 180° per 3.8 s loop, and OnKill clears the field once the tween
            // is killed.
            shineTweener = shine.transform
                .DOLocalRotate(new Vector3(0, 0, 180), 3.8f)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart).OnKill(() => { shineTweener = null; })
                .SetTarget(gameObject);
        }

        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);

            // The label sequence is paused and not auto-killed, so it can be restarted. It moves
            // the label up to y 28 over 0.8 s and fades it out during the last 0.4 s.
            labelSeq = DOTween.Sequence().SetAutoKill(false).Pause().SetTarget(gameObject);
            labelSeq.Insert(0, label.transform.DOLocalMoveY(28, .8f).SetTarget(gameObject));
            labelSeq.Insert(.4f, label.DOFade(0, .4f).SetTarget(gameObject));
        }

        private void checkStatus()
        {
            if (merc == null)
            {
                return;
            }

            // Reloads merc from Mercenaries by type, so the labels reflect current data rather
            // than the instance passed to Init.
            merc = Singleton<Mercenaries>.Instance.getCurrentMercenarieByType(merc.Type);

            if (!merc.IsUnlocked)
            {
                return;
            }

            // Level 1 with no experience counts as freshly unlocked. Enough experience to upgrade
            // shows the level-up label. Otherwise the labels are hidden.
            if (merc.Level == 1 && merc.ExpCurrent == 0)
            {
                InitUnlocked(merc);
            }
            else if (merc.ExpCurrent >= merc.ExpToUpgrade)
            {
                InitLevelUp(merc);
            }
            else
            {
                removeLabels();
            }
        }

        private void OnButtonClicked()
        {
            // Clicks are ignored while isAnimated is set.
            if (isAnimated)
            {
                return;
            }

            SoundManager.Instance.ButtonClick();
            OnPressed(merc);
        }

        private IEnumerator ProcessAnimate()
        {
            isAnimated = true;
            SoundManager.Instance.ButtonClick();
            SoundManager.Instance.Upgrade();
            var tweener = shine.DOFade(0, 1).SetTarget(gameObject);
            labelSeq.Restart(true);

            yield return labelSeq.WaitForCompletion();
            yield return tweener.WaitForCompletion();

            shine.color = new Color(1, 1, 1, 1);
            if (shineTweener != null) shineTweener.Kill();
            isAnimated = false;
        }

        public void incapsule()
        {
            startBlinking();
        }

        public bool isAlive
        {
            get => alive;
            set
            {
                alive = value;
                updateLiveStatus();
            }
        }

        private void updateLiveStatus()
        {
            if (alive)
            {
                stopBlinking();
                removeCapsule();

                removeLabels();
                checkStatus();
            }
            else
            {
                removeCapsule();
                removeLabels();

                // removeCapsule has just cleared the field, so a new capsule prefab is created on
                // every switch to dead, placed at this icon's origin.
                if (capsuleTransform == null)
                {
                    capsuleTransform =
                        (Instantiate(Resources.Load("Prefabs/Capsule")) as GameObject).GetComponent<RectTransform>();
                    capsuleTransform.name = "capsule";
                    capsuleTransform.transform.SetParent(transform);
                    capsuleTransform.transform.localScale = Vector3.one;
                    capsuleTransform.transform.localPosition = Vector3.zero;

                    timerText = capsuleTransform.GetComponentInChildren<Text>();
                    startBlinking();

                    startTimer();
                }
            }
        }

        public void setCapsuleExtra(bool value)
        {
            if (capsuleTransform == null) return;

            var animator = capsuleTransform.GetComponent<Animator>();

            if (value)
            {
                animator.Play("Extra");
            }
            else
            {
                animator.Play("Normal");
            }
        }

        private void removeCapsule()
        {
            if (capsuleTransform != null)
            {
                Destroy(capsuleTransform.gameObject);
            }

            capsuleTransform = null;
        }

        private void removeLabels()
        {
            if (label == null)
            {
                return;
            }

            label.gameObject.SetActive(false);
            shine.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
        }

        private void startTimer()
        {
            // StartCoroutine cannot run on an inactive object, so an inactive icon gets no timer.
            // StopAllCoroutines stops two countdowns from running at once.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            StopAllCoroutines();
            StartCoroutine(updateTimerCoroutine());
        }

        private float healProgress
        {
            // Adds the difference to alpha, so alpha ends up equal to value while RGB stays
            // unchanged.
            set => icon.color += new Color(0, 0, 0, value - icon.color.a);
        }

        private IEnumerator updateTimerCoroutine()
        {
            var seconds = Singleton<Timers>.Instance.secondsTillRespawn(MercenarieType);

            // A negative remaining time means the respawn is due. Setting isAlive removes the
            // capsule and restores the labels before the chain ends.
            if (seconds < 0)
            {
                isAlive = true;
                StopAllCoroutines();
                yield break;
            }

            if (separator == ":")
            {
                separator = " ";
            }
            else
            {
                separator = ":";
            }

            timerText.text = MercenarieCard.getTimeStringBySeconds(seconds, separator, false);

            // Portrait alpha grows as the timer runs down. With RespawnTime 59 and 30 s left,
            // alpha = 1 - 30/60 = 0.5. The +1 keeps alpha above zero at the start and avoids
            // dividing by zero when RespawnTime is 0.
            healProgress = 1f -
                           seconds / (float) (Singleton<Mercenaries>.Instance.getCurrentMercenarieByType(MercenarieType)
                               .RespawnTime + 1);

            yield return new WaitForSeconds(0.5f);

            // Each tick starts a nested copy of itself and waits on it, so the chain runs until a
            // negative time ends it or StopAllCoroutines is called.
            yield return StartCoroutine(updateTimerCoroutine());
        }

        public void startBlinking()
        {
        }

        public void stopBlinking()
        {
            if (blinker != null)
            {
                blinker.Kill();
            }

            blinker = null;

            // Restores full opacity with the same alpha-difference trick as healProgress.
            icon.color += new Color(0, 0, 0, 1f - icon.color.a);
        }

        private void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
