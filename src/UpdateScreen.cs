/*
 * Runs a one-time walkthrough after an update through a chain of steps on the tutorial screen,
 * with an optional gold reward and an optional DNA reward. Show opens the menu when any flag says
 * something is still owed. Each step either waits on the tutorial screen's action or sets
 * nextAction for the reward window's Next button. The reward and watched flags are stored in
 * PlayerPrefs, so each part is granted only once.
 */
using System;
using AlvoRo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpdateScreen : CommonMenu
{
	public int perks;

    [SerializeField]
    private TutorialScreen tutorialScreen;
    [SerializeField] private Image RewardImage;
    [SerializeField] private Image RewardIcon;
    [SerializeField] private Text RewardText;
    [SerializeField] private Button BackButton;

    [SerializeField] private Sprite dnaIconSprite;
    [SerializeField] private Sprite dnaBoxSprite;

    public static void Show(){
		Debug.Log("needToShowUpdateInfo "+needToShowUpdateInfo);
		Debug.Log("needToRewardDna "+needToRewardDna);
		Debug.Log("needToRewardGold "+needToRewardGold);
		// The menu opens if any of the three flags is still pending; otherwise nothing happens.
		if (needToShowUpdateInfo || needToRewardDna || needToRewardGold){
            UpdateScreen screen = FindObjectOfType<MenuManager>().OpenMenu<UpdateScreen>().GetComponent<UpdateScreen>();
			screen.perks = Mercenaries.fullPerkLevelsCount;
			screen.Init();
			
			SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, 0.05f, true);
			SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0f, false);
		}
	}
	
    /// <summary>
    /// A missing key reads as 0, so all three flags start true on a fresh install.
    /// </summary>
    public static bool needToShowUpdateInfo
    {
        get
        {
            return PlayerPrefs.GetInt("UpdateInfoWatched", 0) != 1;
        }
    }

    /// <summary>
    /// Only owed to profiles with EndlessEnergy.
    /// </summary>
    public static bool needToRewardDna
    {
        get
        {
            return PlayerProfile.EndlessEnergy && PlayerPrefs.GetInt("UpdateDnaRewarded", 0) != 1;
        }
    }

    public static bool needToRewardGold
    {
        get
        {
            return Mercenaries.fullUpgradeGoldReward > 0 && PlayerPrefs.GetInt("UpdateGoldRewarded", 0) != 1;
        }
    }
    
	public void Init(){
		Debug.Log("UpdateScreen Init() "+perks);
        step1();
    }

    /// <summary>
    /// Does nothing while nextAction is null, which is how presses are ignored between reward
    /// steps.
    /// </summary>
    public void Next()
    {
        SoundManager.Instance.ButtonClick();
        if (nextAction != null)
        {
            nextAction();
        }
    }

    private Action nextAction;

    private void step1()
    {
        tutorialScreen.Description.text = Singleton<LocalizationManager>.Instance.Get("upgrade.msg1");
        tutorialScreen.SetAction(step2);
        GetWindow.gameObject.SetActive(false);
        StartSequenceOn(tutorialScreen.transform);
        nextAction = null;
    }

    private void step2()
    {
        tutorialScreen.Description.text = Singleton<LocalizationManager>.Instance.Get("upgrade.msg2");
        tutorialScreen.SetAction(step3);
        nextAction = null;
    }

    /// <summary>
    /// msg3 is shown only when the unlocked mercs' levels add up to more than their count. Levels
    /// 1, 1 and 2 give 4 &gt; 3 and show it; levels 1, 1 and 1 give 3 and skip to step4.
    /// </summary>
    private void step3()
    {
        int mercCount = 0;
        int perkLevels = 0;

        foreach (Mercenarie m in Mercenaries.Instance.GetAll())
        {
            if (m.IsUnlocked)
            {
                mercCount++;
                perkLevels += m.Level;
            }
        }

        if (perkLevels > mercCount)
        {
            tutorialScreen.Description.text = Singleton<LocalizationManager>.Instance.Get("upgrade.msg3");
            tutorialScreen.SetAction(step4);
        }
        else
        {
            step4();
        }
    }

    private void step4()
    {
        if (needToRewardGold)
        {
            tutorialScreen.Description.text = Singleton<LocalizationManager>.Instance.Get("upgrade.msg4");
            // Clears the tutorial action so only the reward window's Next can continue.
            tutorialScreen.SetAction(null);
            showGoldReward();
        }
        else
        {
            step5();
        }
    }

	
    private void showGoldReward()
    {
        GetWindow.gameObject.SetActive(true);
        StartSequenceOn(GetWindow);
        RewardText.text = Mercenaries.fullUpgradeGoldReward.ToString();
        nextAction = GetGold;
    }

    /// <summary>
    /// nextAction is cleared first so a second press cannot add the gold twice. The flag is stored
    /// after crediting, and step5 follows half a second later.
    /// </summary>
    private void GetGold()
    {
        nextAction = null;

        Credits.Instance.Value += Mercenaries.fullUpgradeGoldReward;
        SharedPanel.Instance.setVisibleForMoneyBars(true, true);

        Vector2 screenPos = canvas.worldCamera.WorldToScreenPoint(RewardIcon.GetComponent<RectTransform>().position);
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(),
            screenPos, canvas.worldCamera, out localPoint);

        FlyingObjsManager.Instance.SpawnCredits(localPoint, Vector2.zero);
        PlayerPrefs.SetInt("UpdateGoldRewarded", 1);
        DOVirtual.DelayedCall(0.5f, step5);
    }

    private void step5()
    {
        if (needToRewardDna)
        {
            GetWindow.gameObject.SetActive(true);
            tutorialScreen.Description.text = Singleton<LocalizationManager>.Instance.Get("upgrade.msg5");
            tutorialScreen.SetAction(null);
            tutorialScreen.animateGirl();
            // The DNA reward is a fixed 300; GetDna adds the same amount.
            RewardText.text = "300";
            RewardImage.sprite = dnaBoxSprite;
            RewardImage.SetNativeSize();
            RewardIcon.sprite = dnaIconSprite;
            nextAction = GetDna;
        }
        else
        {
            finish();
        }
    }

    /// <summary>
    /// Same pattern as GetGold: block repeats, add 300 DNA, fly it from the reward icon, store the
    /// flag, then finish after half a second.
    /// </summary>
    private void GetDna()
    {
        nextAction = null;

        DNAs.Instance.setValue(DNAs.Instance.Value + 300,0.3f);
        SharedPanel.Instance.setVisibleForMoneyBars(true, true);

        Vector2 screenPos = canvas.worldCamera.WorldToScreenPoint(RewardIcon.GetComponent<RectTransform>().position);
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(),
            screenPos, canvas.worldCamera, out localPoint);

        FlyingObjsManager.Instance.SpawnDna(localPoint, Vector2.zero, 300);

        PlayerPrefs.SetInt("UpdateDnaRewarded", 1);
        DOVirtual.DelayedCall(0.5f, finish);
    }

    /// <summary>
    /// Marks the walkthrough as watched and saves to the cloud; close runs when the player confirms
    /// msg6.
    /// </summary>
    private void finish()
    {
        GetWindow.gameObject.SetActive(false);
        tutorialScreen.Description.text = Singleton<LocalizationManager>.Instance.Get("upgrade.msg6");
        tutorialScreen.SetAction(close);
        StartSequenceOn(tutorialScreen.transform);
        PlayerPrefs.SetInt("UpdateInfoWatched", 1);
        Singleton<CloudSaver>.Instance.Save();
    }

    private void close()
    {
		SharedPanel.Instance.setVisibleForArsenalButton(false, true);
		SharedPanel.Instance.setVisibleForMoneyBars(true, true);
		
		FindObjectOfType<MenuManager>().CloseMenu<UpdateScreen>();
    }

    private void Start()
    {
    }

    private void Update()
    {
        
    }
}
