/*
 * Builds and animates a modal message box with a title, a message and yes/no buttons. Create loads
 * the prefab from Resources and fills its texts and flags; Start, which runs afterwards, attaches
 * it to a parent, sizes it to the message and plays the appear animation. A button press runs the
 * matching callback, then AnyCallback, then Close, which animates everything out and destroys the
 * object. Urgent popups block AndroidInputManager while they live; other popups register back so
 * the device back button closes them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DSPopup : MonoBehaviour
{
    [SerializeField] RectTransform popupTransform;
    [SerializeField] RectTransform bg;
    [SerializeField] RectTransform fg;
    [SerializeField] RectTransform yesButton;
    [SerializeField] RectTransform noButton;
    [SerializeField] Image fade;

    public Text titleText;
    public Text messageText;
    public Text yesText;
    public Text noText;

    /// <summary>
    /// Callbacks are optional and run before the popup starts closing; set them after Create and
    /// before a button is pressed.
    /// </summary>
    public Action YesCallback;
    public Action NoCallback;
    public Action AnyCallback;

    public Transform parent;
    public bool urgent = false;
    /// <summary>
    /// Button pressed last; Close blinks it and shrinks the others at once.
    /// </summary>
    RectTransform focusOn;

    public static DSPopup Create(string title, string message, string yes, string no, bool urgent = true, Transform parent = null)
    {
        // Instantiate runs Awake now but Start only later, so the fields set below are in place
        // when Start reads them.
        GameObject dsPopupObj = Instantiate(Resources.Load("Prefabs/DSPopup")) as GameObject;
        DSPopup popup = dsPopupObj.GetComponent<DSPopup>();

        popup.titleText.text = title;
        popup.messageText.text = message;
        popup.yesText.text = yes;
        popup.noText.text = no;
        popup.parent = parent;
        popup.urgent = urgent;

        return popup;
    }

    void Start()
    {
        if (parent == null)
        {
            // Without an explicit parent the first Canvas found is used.
            Canvas c = GameObject.FindObjectOfType<Canvas>();
            parent = c.transform;
        }
        if (parent == null)
        {
            return;
        }

        transform.SetParent(parent);
        transform.localScale = transform.localPosition = Vector3.one;

        RectTransform thisRect = GetComponent<RectTransform>();
        thisRect.anchoredPosition = Vector2.zero;
        thisRect.sizeDelta = Vector2.zero;

        // Size is fixed before appear so the animations use the final layout.
        correctSize();
        appear();

        if (urgent)
        {
            // Urgent popups block the input manager instead of listening for back; OnDestroy
            // undoes whichever was done.
            AndroidInputManager.blockedManager = true;
        }
        else
        {
            AndroidInputManager.addEvent(back);
        }
    }

    void correctSize()
    {
        // Keeps the popup and text widths and grows heights to fit the message: a preferred height
        // of 100 gives a text box of 105 and a popup of 145.
        Vector2 sd = popupTransform.sizeDelta;
        Vector2 sdText = new Vector2(messageText.preferredWidth, messageText.preferredHeight);

        RectTransform textRectTransform = messageText.rectTransform;
        textRectTransform.sizeDelta = new Vector2(textRectTransform.sizeDelta.x, sdText.y + 5);

        popupTransform.sizeDelta = new Vector2(sd.x, textRectTransform.sizeDelta.y + 40);
    }

    /// <summary>
    /// Sums each character's advance at the text's font size, so an empty word gives 0; no kerning
    /// or layout is applied.
    /// </summary>
    public static float GetWidthOfWord(Text text, string word)
    {
        float width = 0;
        CharacterInfo info = new CharacterInfo();
        foreach (char c in word)
        {
            text.font.GetCharacterInfo(c, out info, text.fontSize);
            width += info.advance;
        }
        return width;
    }

    void hideAll()
    {
        messageText.GetComponent<CanvasGroup>().alpha = 0.0f;
        // Collapses only the Y axis, so these elements unfold vertically.
        var zeroVector = new Vector3(1, 0, 1);
        titleText.rectTransform.localScale = noButton.localScale = yesButton.localScale = zeroVector;
        fg.localScale = bg.localScale = Vector2.zero;
        // Subtracting the current alpha leaves the fade color fully transparent.
        fade.color -= new Color(0, 0, 0, fade.color.a);
    }

    void appear()
    {
        // Each end value is the prefab's current scale, read now, while DOTween reads start values
        // when the tweens start; hideAll then zeroes the scales, so everything grows from zero to
        // its authored size. Calling hideAll first would make every target zero.
        fade.DOFade(1, 0.15f);
        fg.DOScale(fg.localScale, 0.4f).SetEase(Ease.OutCubic);
        bg.DOScale(bg.localScale, 0.4f).SetEase(Ease.OutBack);
        titleText.rectTransform.DOScaleY(1, 0.25f);
        messageText.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay(0.35f);
        yesButton.DOScale(yesButton.localScale, 0.1f).SetDelay(0.4f);
        noButton.DOScale(noButton.localScale, 0.1f).SetDelay(0.5f);

        hideAll();
    }

    public void onPopUpCallBack(string buttonIndex)
    {
        Debug.Log(buttonIndex);

        // Case-insensitive; any other string selects no button and runs no yes/no callback, but
        // the popup still closes.
        switch (buttonIndex.ToLower())
        {
            case "yes":
                focusOn = yesButton;
                if (YesCallback != null)
                    YesCallback();
                break;

            case "no":
                focusOn = noButton;
                if (NoCallback != null)
                    NoCallback();
                break;
        }

        back();
    }

    void back()
    {
        // AnyCallback runs on every path through back, including the back button, after any yes/no
        // callback.
        if (AnyCallback != null)
            AnyCallback();
        Close();
    }

    /// <summary>
    /// A direct call to Close skips AnyCallback.
    /// </summary>
    public void Close()
    {
        // A closing popup takes no more back presses.
        AndroidInputManager.removeEvent(back);
        // block buttons
        yesButton.GetComponent<Button>().interactable = noButton.GetComponent<Button>().interactable = false;
        // change scale (not focused)
        if (focusOn != yesButton)
            yesButton.DOScale(new Vector2(1, 0), 0.25f);
        if (focusOn != noButton)
            noButton.DOScale(new Vector2(1, 0), 0.25f);

        // blink (focused)
        if (focusOn != null)
        {
            // The focused button flashes between its color and white in three 0.05-second steps,
            // then shrinks after 0.2 seconds.
            Blinking b = focusOn.gameObject.AddComponent<Blinking>();
            Image ima = focusOn.GetComponent<Image>();
            b.colors = new Color[] { ima.color, Color.white, Color.white };
            b.time = 0.05f;
            b.steps = 3;

            focusOn.DOScale(new Vector2(1, 0), 0.25f).SetEase(Ease.OutCirc).SetDelay(0.2f);
        }
        fg.DOScale(Vector3.zero, 0.6f).SetEase(Ease.InCirc);
        bg.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
        titleText.rectTransform.DOScaleY(0, 0.35f).SetDelay(0.1f);

        messageText.GetComponent<CanvasGroup>().DOFade(0, 0.4f);

        // The object is destroyed only when this 0.7-second fade ends, after every other close
        // tween has finished.
        fade.DOFade(0, 0.7f).OnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }

    void OnDestroy()
    {
        if (urgent)
        {
            AndroidInputManager.blockedManager = false;
        }
        else
        {
            AndroidInputManager.removeEvent(back);
        }
    }

    /// <summary>
    /// Single-button variant: both labels are ok, and important is passed as urgent, so it defaults
    /// to not urgent, unlike the full Create.
    /// </summary>
    public static void Create(string title, string message, bool important = false)
    {
        Create(title, message, "ok", "ok", important);
    }
    
    public static void CreateSystem(string title, string message, bool important=false)
    {
        Create(title, message, important);
    }
}
