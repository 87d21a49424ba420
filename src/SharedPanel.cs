/*
 * Owns the shared UI layer with the money bars and the arsenal button, reached through a lazily
 * found singleton. Both groups are shown and hidden by fading their CanvasGroup through
 * fadeTransformTo. Each call kills the group's earlier fade and sets input for the fade; on
 * completion it deactivates a hidden group or applies the requested input to a shown one. The rest
 * returns bar widgets and icon positions, plays small tweens on the DNA bar and runs a per-frame
 * speed-up timer coroutine. Start must run before the visibility and DNA methods, since it caches
 * the groups and the DNA bar's resting position.
 */
using System.Collections;
using System.Collections.Generic;
using AlvoRo;
using DG.Tweening;
using Plugins.AlneVex.ScriptTools;
using UnityEngine;
using UnityEngine.UI;

public class SharedPanel : MonoBehaviour
{
    static SharedPanel instance;

    [SerializeField] RectTransform moneyBars;
    [SerializeField] Button moneyBardTouchZone;
    [SerializeField] ArsenalButton arsenalButton;

    CanvasGroup moneyBarsGroup, arsenalButtonGroup;
    Vector2 defaultDnaBarPosition;

    public Canvas canvas;
    public static SharedPanel Instance
    {
        get
        {
            // Found on first access and cached; while no SharedPanel exists the result is null and
            // the search repeats on the next access.
            if (instance == null)
                instance = FindObjectOfType<SharedPanel>();
            return instance;
        }
    }

    void Start()
    {
        moneyBarsGroup = moneyBars.GetComponent<CanvasGroup>();
        moneyBarsGroup.alpha = 0;
        arsenalButtonGroup = arsenalButton.GetComponent<CanvasGroup>();
        arsenalButtonGroup.alpha = 0;
        // Resting position that ShakeDnaBar and SpendDnaEffect restore after their tweens.
        defaultDnaBarPosition = GetDnaBar().GetComponent<RectTransform>().anchoredPosition;

        // Fades the button out with animation; it takes no input until it is next shown.
        setVisibleForArsenalButton(false, true, 0, .05f, true);
    }

    public static Canvas Canvas
    {
        get
        {
            if (Instance.canvas == null)
            {
                // Falls back to the first Canvas found when none is assigned.
                Instance.canvas = FindObjectOfType<Canvas>();
            }
            return Instance.canvas;
        }
    }

    void Update()
    {
    }

    public void setVisibleForMoneyBars(bool value, bool animated = true, float delay = 0f, bool interactableAfterShow = false)
    {
        float toValue = value ? 1f : 0f;


        // The call is skipped when the bars already sit at the target alpha with input equal to
        // value and interactableAfterShow agrees with value, such as a show with
        // interactableAfterShow true on bars already shown and interactive.
        if (toValue == moneyBarsGroup.alpha && moneyBarsGroup.interactable == value && value == interactableAfterShow)
            return;

        // Killing tweens targeted at the group stops an earlier fade's completion callback from
        // overriding this call.
        DOTween.Kill(moneyBarsGroup);
        moneyBardTouchZone.image.raycastTarget = true;

        // A hide switches the object off here, but fadeTransformTo turns it back on so the
        // fade-out is seen; the callback deactivates it at alpha 0.
        moneyBars.gameObject.SetActive(value);
        // Input is on during the fade only for a show with interactableAfterShow; the callback
        // sets it again for a shown group.
        moneyBarsGroup.blocksRaycasts = moneyBarsGroup.interactable = moneyBardTouchZone.interactable = value && interactableAfterShow;
        fadeTransformTo(moneyBarsGroup, toValue, animated ? .35f : 0f, delay).SetTarget(moneyBarsGroup).OnComplete(() =>
        {
            if (moneyBarsGroup.alpha == 0)
            {
                moneyBarsGroup.gameObject.SetActive(false);
            }
            else
            {
                moneyBarsGroup.blocksRaycasts = moneyBarsGroup.interactable = moneyBardTouchZone.interactable = interactableAfterShow;
            }
        });
    }

    public void setVisibleForArsenalButton(bool value, bool animated = true, float delay = 0f, float time = .05f, bool interactableAfterShow = true)
    {
        float toValue = value ? 1f : 0f;

        // Skipped only when alpha and input already are what the call ends with: input after a
        // show, none after a hide.
        if (toValue == arsenalButtonGroup.alpha && arsenalButtonGroup.interactable == (value && interactableAfterShow))
            return;

        DOTween.Kill(arsenalButtonGroup);
        // Input stays off during the fade in both directions and is set only when the fade ends.
        arsenalButtonGroup.interactable = arsenalButtonGroup.blocksRaycasts = false;

        arsenalButtonGroup.gameObject.SetActive(value);
        fadeTransformTo(arsenalButtonGroup, toValue, animated ? time : 0f, delay).SetTarget(arsenalButtonGroup).OnComplete(() =>
        {
            if (arsenalButtonGroup.alpha == 0)
            {
                arsenalButtonGroup.gameObject.SetActive(false);
            }
            else
            {
                arsenalButtonGroup.blocksRaycasts = arsenalButtonGroup.interactable = interactableAfterShow;     
            }
        });
    }

    public bool getVisibleForArsenalButton()
    {
        // Reports visible while any alpha remains, also midway through a fade-out.
        return arsenalButtonGroup.alpha > 0;
    }

    Tweener fadeTransformTo(CanvasGroup group, float value, float time, float delay)
    {
        // Activates the group first so a fade-out is visible; calls that are not animated pass a
        // time of zero.
        group.gameObject.SetActive(true);
        return DOTweenModuleUI.DOFade(group, value, time).SetTarget(group).SetDelay(delay);
    }

    public RectTransform GetMoneyBars()
    {
        return moneyBars;
    }

    public CreditsBar GetCreditsBar()
    {
        // Looked up by child name under moneyBars on every call.
        return moneyBars.Find("MoneyBar").GetComponent<CreditsBar>();
    }

    public DnasBar GetDnaBar()
    {
        return moneyBars.Find("DnaBar").GetComponent<DnasBar>();
    }

    public RectTransform GetCreditsBarIcon()
    {
        return GetCreditsBar().getIconRect();
    }

    public RectTransform GetDnaBarIcon()
    {
        return GetDnaBar().getIconRect();
    }

    public Vector2 GetCreditsIconScreenPosition()
    {
        Vector2 localPos;
        // Converts the icon's world position to screen space with the canvas camera, then into the
        // canvas's local space, and shifts it 3.5 units left.
        Vector2 v2 = Canvas.worldCamera.WorldToScreenPoint(Instance.GetCreditsBarIcon().position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.GetComponent<RectTransform>(), v2, canvas.worldCamera, out localPos);

        return localPos + Vector2.left * 3.5f;
    }

    public Vector2 GetDnaIconScreenPosition()
    {
        Vector2 localPos;
        Vector2 v2 = Canvas.worldCamera.WorldToScreenPoint(Instance.GetDnaBarIcon().position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.GetComponent<RectTransform>(), v2, canvas.worldCamera, out localPos);

        return localPos + Vector2.left * 3.5f;
    }

    RectTransform dnaBarRect;
    public void ShakeDnaBar()
    {
        if (dnaBarRect == null)
            dnaBarRect = GetDnaBar().GetComponent<RectTransform>();

        // Stops any running shake, jump or delayed reset on the bar and puts it back at rest, so
        // repeated calls restart instead of stacking offsets.
        DOTween.Kill(dnaBarRect);
        resetDnaBarPos(dnaBarRect);

        if (dnaBarRect.anchoredPosition == defaultDnaBarPosition)
        {
            // A 0.5-second horizontal shake of up to 10 units with 15 vibrations; the delayed call
            // also resets the position at 0.5 seconds, and both are targeted at the rect so the
            // next Kill cancels them.
            dnaBarRect.DOShakePosition(.5f, new Vector3(10f, 0, 0), 15, 0, false, true).SetTarget(dnaBarRect).OnComplete(() => resetDnaBarPos(dnaBarRect));
            DOVirtual.DelayedCall(.5f, () => resetDnaBarPos(dnaBarRect)).SetTarget(dnaBarRect);
        }
    }

    void resetDnaBarPos(RectTransform dnaBarRect)
    {
        dnaBarRect.anchoredPosition = defaultDnaBarPosition;
    }

    public void SpendDnaEffect()
    {
        if (dnaBarRect == null)
            dnaBarRect = GetDnaBar().GetComponent<RectTransform>();

        DOTween.Kill(dnaBarRect);
        resetDnaBarPos(dnaBarRect);

        if (dnaBarRect.anchoredPosition == defaultDnaBarPosition)
        {
            // One jump of height 5 over 0.5 seconds from the bar's current local position, put
            // back at rest by the completion callback and a delayed call as in ShakeDnaBar.
            dnaBarRect.transform.DOLocalJump(dnaBarRect.transform.localPosition, 5, 1, 0.5f, false).SetTarget(dnaBarRect).OnComplete(() => dnaBarRect.anchoredPosition = defaultDnaBarPosition);
            DOVirtual.DelayedCall(.5f, () => dnaBarRect.anchoredPosition = defaultDnaBarPosition).SetTarget(dnaBarRect);
        }
        // The spend sound plays at the shared sound volume.
        Audio.PlaySound("UI/dna_spend", SoundManager.Instance.SoundVolume);
    }

    public RectTransform GetIconOf(Transform parent)
    {
        // Expects a direct child named Icon.
        return parent.Find("Icon").GetComponent<RectTransform>();
    }

    public ArsenalButton GetArsenalButton()
    {
        return arsenalButton;
    }

    public IEnumerator checkSpeedUpTimer()
    {
        // The value is read before caching; the coroutine ends once that value is zero or less.
        int lastValue = Timers.Instance.speedTimeLeft;
        Timers.Instance.cacheUpTimeNow();

        if (lastValue <= 0)
            yield break;
        yield return null;
        // Each run waits one frame, starts a fresh copy by name on this component and ends, so the
        // check repeats once per frame while time remains.
        StartCoroutine(nameof(checkSpeedUpTimer));
    }
}
