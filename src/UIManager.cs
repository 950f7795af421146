/*
 * Runs every screen of the game's UI. Init finds each panel and widget under the tagged UI root by
 * path and wires their listeners. It then calls LoadPlayerPrefs, which restores saved settings and
 * opens either the start panel or the first-use control chooser. Screens change through paired
 * Show/Hide methods: each tweens fades, positions or scales over uiShowTime and then runs an
 * optional callback, so a move such as start-to-settings passes the Show call as the Hide
 * callback. blackImage.raycastTarget is the shared input lock: most Hide methods set it, and every
 * Show method clears it when its tween ends. During play, OnUpdate adds to the distance using the
 * speed-stage state (speedIndex, atMultiple), and finished runs count toward a crystal reward
 * shown on the start panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Framework;
using System.Text;

/// <summary>
/// Every widget field stays null until Init has run, so Init must be called before any other member
/// is used.
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
    /// <summary>
    /// This class only reads currLevel. OnUpdate uses it to add 1% distance per level, and
    /// OnGameSuccess compares it with the last level.
    /// </summary>
    public int currLevel { get; set; }
    [HideInInspector]
    public Transform UIManagerTransform;
    [HideInInspector]
    public Image blackImage;

    /// <summary>
    /// Default tween length. The shop and settings scale tweens, and the pause panel tweens, run at
    /// half of it (0.25s).
    /// </summary>
    private readonly float uiShowTime = 0.5f;

    private Text tCurrLevel;
    private Animator currLevelAnimator;

    private GameObject StartPanel;
    private Text tNewDistance;          
    private Text tMultiple;               // 冲刺状态的倍数文本
    private RectTransform unstoppableRect;    // 冲刺状态文本的父节点
    private Image[] unstoppableImages;      // 冲刺状态文本的父节点下的image组件
    private Text tBestDistance;        // 历史最高距离文字
    /// <summary>
    /// Init replaces this three-slot array with the Image children found under MaxSpeed, in
    /// hierarchy order. Each entry is paired by index with maxSpeedOffestX.
    /// </summary>
    private Image[] maxSpeed = new Image[3];    // 最高速度时的image组件
    /// <summary>
    /// Shown x position of each speed marker. HideMaxSpeedUI slides each one 100 further left, for
    /// example -540 to -640.
    /// </summary>
    private float[] maxSpeedOffestX = new float[]{ -540f, -460f, -395f };   // 最高速度时的image组件的x坐标数组
    /// <summary>
    /// -1 means no speed stage has been reached. ShowMaxSpeedUI increments it before use, so the
    /// first call reveals marker 0, and reaching 2 turns on the unstoppable state.
    /// </summary>
    private int speedIndex = -1;                // 当前最高速度索引
    /// <summary>
    /// Created on the first best-distance animation and restarted after that, so only one hide
    /// timer ever exists.
    /// </summary>
    private TimerObject tBestDisTimer;       // 计时
    private Image iStartBtn;
    private Image iLevelSelect;
    private Image iSetBtn;
    private Image iShopBtn;
    private Image Logo;
    private RectTransform AdsRewardRect;                     // 水晶奖励广告按钮
    private Text RewardCount;                                // 广告奖励的水晶数量
    [HideInInspector]
    public int atAddUp = 0;                              // 记录游戏结束的累计次数，达到总数后可通过广告领取额外水晶。

    private readonly int totalAddUp = 10;                // 游戏失败后增减水晶额外奖励的次数总数
    private readonly int rewardMul = 5;                  // 奖励额外水晶的倍数
    
    private GameObject GamePanel;
    private Image iPauseBtn;
    private RectTransform iLevelValue;
    private RectTransform rLevelSlider;
    /// <summary>
    /// Despite the comments, these two bounds are used as the width (sizeDelta.x) of the progress
    /// fill, spanning 70 to 670, a range of 600.
    /// </summary>
    private float maxLevelValue = 670f;              // 进度条的最大x坐标
    private float minLevelValue = 70f;               // 进度条最小x坐标

    private GameObject SetPanel;
    private Slider sensivitySlider;
    private Image iGravity;           // 重力感应按键选项
    private Image iTouch;             // 触碰左右拉伸选项

    private GameObject FirstUsePanel;
    private GameObject PausePanel;
    private Image ipaused;
    private Text iback;
    private Text icontinue;

    private GameObject LevelPanel;
    private Image[] allLevelImage;
    private Text selectText;                  // 关卡选择文本
    private Text maxLevelText;                // 最高关卡数量
    private Image btnOkImage;                 // 关卡选择按钮
    private Slider selectLevelSlider;
    private RectTransform selectLevelRect;

    private GameObject AdsPanel;
    private Image ads;
    private Text backText;
    private Button adsbtn;                    // 广告按钮

    /// <summary>
    /// Multiplies distance gain in OnUpdate. It is 1 normally and 1.5 once speedIndex reaches 2.
    /// HideMaxSpeedUI resets it, except when called with isPause, and LoadPlayerPrefs resets it
    /// too.
    /// </summary>
    private float atMultiple { get; set; }    // 记录冲刺速度倍率
    
    /// <summary>
    /// Both builders are reused by setting Length to 0 before each rebuild.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();        // 设置最高距离拼装字符串
    private StringBuilder levelStringBuilder = new StringBuilder();   // 选择关卡界面的选中关卡字符串
    
    /// <summary>
    /// Each lookup uses Find with a fixed child path, so renaming a child makes Find return null
    /// and the GetComponent call after it throw. LoadPlayerPrefs runs last because it needs the
    /// settings widgets and FirstUsePanel already assigned.
    /// </summary>
    public void Init()
    {
        UIManagerTransform = GameObject.FindGameObjectWithTag(TagConfig.UIManager).transform;
        blackImage = UIManagerTransform.Find("blackImage").GetComponent<Image>();
        tCurrLevel = UIManagerTransform.Find("CurrLevel").GetComponent<Text>();
        currLevelAnimator = tCurrLevel.GetComponent<Animator>();
        tNewDistance = UIManagerTransform.Find("NewDistanceText").GetComponent<Text>();   // 最新的距离
        tMultiple = UIManagerTransform.Find("NewDistanceText/multiple").GetComponent<Text>();
        // The marker array comes from the children of MaxSpeed, so their hierarchy order decides
        // which marker each speed stage reveals.
        maxSpeed = UIManagerTransform.Find("MaxSpeed").GetComponentsInChildren<Image>();

        // 开始面板部分
        StartPanel = UIManagerTransform.Find("StartPanel").gameObject;
        tBestDistance = UIManagerTransform.Find("BestDistanceText").GetComponent<Text>();  // 最高距离
        iStartBtn = UIManagerTransform.Find("StartPanel/StartBtn").GetComponent<Image>();
        Button startBtn = iStartBtn.GetComponent<Button>();
        startBtn.onClick.AddListener(OnStartClick);

        iLevelSelect = UIManagerTransform.Find("StartPanel/LevelBtn").GetComponent<Image>();
        Button levelBtn = iLevelSelect.GetComponent<Button>();
        // Prepares the level-select panel before it fades in. The label shows the current level,
        // turning light red (1, 0.5, 0.5) when that is LevelManager's last level.
        levelBtn.onClick.AddListener(() => {
            SoundManager.instance.Play(SoundManager.instance.Sound_Click);
            selectText.text = "Level:" + LevelManager.instance.CurrLevel;
            if (LevelManager.instance.CurrLevel == LevelManager.instance.maxLevel)
            {
                selectText.color = new Color(1, 0.5f, 0.5f);
            }
            else
            {
                selectText.color = Color.white;
            }
            
            // maxValue is set before value so the current level is not clamped to the previous
            // maximum. Assigning value fires OnSelectLevelValueChange if the value changes, which
            // plays the select sound and rewrites selectText again.
            selectLevelSlider.maxValue = GameData.maxLevel;
            selectLevelSlider.value = LevelManager.instance.CurrLevel;
            maxLevelText.text = "Level:" + GameData.maxLevel;
            if (GameData.maxLevel == LevelManager.instance.maxLevel)
            {
                maxLevelText.color = new Color(1, 0.5f, 0.5f);
            }
            else
            {
                maxLevelText.color = Color.white;
            }
            HideStartPanel(() =>
            {
                ShowLevelPanel();
            });
        });

        unstoppableRect = UIManagerTransform.Find("Unstoppable").GetComponent<RectTransform>();   // 冲刺状态父节点
        unstoppableImages = UIManagerTransform.Find("Unstoppable").GetComponentsInChildren<Image>();   // 冲刺状态三个子节点

        iShopBtn = UIManagerTransform.Find("StartPanel/ShopBtn").GetComponentInChildren<Image>();
        Button shopBtn = iShopBtn.GetComponent<Button>();
        // HideStartPanel only starts a tween. The colour-timer pause, tween kill and road colour
        // update below all run at once, not after the panel has faded.
        shopBtn.onClick.AddListener(() =>
        {
            SoundManager.instance.Play(SoundManager.instance.Sound_Click);
            HideStartPanel(() =>
            {
                ShowShopPanel();
            });
            ColorManager.instance.changeTimer.Pause();
            ColorManager.instance.OnTweenrKill();
            ShopManager.instance.SetColorInRoad();
        });

        iSetBtn = UIManagerTransform.Find("StartPanel/SetBtn").GetComponent<Image>();
        Button setBtn = iSetBtn.GetComponent<Button>();
        setBtn.onClick.AddListener(() =>
        {
            SoundManager.instance.Play(SoundManager.instance.Sound_Click);
            HideStartPanel(() =>
            {
                ShowSetPanel();
            });
        });

        Logo = UIManagerTransform.Find("StartPanel/Logo").GetComponent<Image>();
        ColorManager.instance.AddImage(Logo);
        AdsRewardRect = UIManagerTransform.Find("StartPanel/AdsRewardBtn").GetComponent<RectTransform>();
        Button AdsRewardBtn = UIManagerTransform.Find("StartPanel/AdsRewardBtn").GetComponent<Button>();
        // Requests a rewarded ad and logs a record, then slides the button off screen right away
        // whatever the ad result. Any crystals come from successRewardCallBack, which
        // ShowStartPanel sets.
        AdsRewardBtn.onClick.AddListener(() =>
        {
            AdvertisementHelper.instance.OnSendRewardAdvertisement("1");
            AdvertisementHelper.instance.OnSendRecord("水晶奖励广告");
            AdsRewardRect.DOAnchorPos(new Vector2(70, -55), uiShowTime).SetAutoKill(true);
        });
        RewardCount = UIManagerTransform.Find("StartPanel/AdsRewardBtn/RewardCount").GetComponent<Text>();

        // 游戏界面部分
        GamePanel = UIManagerTransform.Find("GamePanel").gameObject;
        iPauseBtn = UIManagerTransform.Find("GamePanel/PauseBtn").GetComponent<Image>();   // 暂停按钮
        Button pauseBtn = iPauseBtn.GetComponent<Button>();
        pauseBtn.onClick.AddListener(OnPauseClick);
        
        iLevelValue = UIManagerTransform.Find("GamePanel/LevelSlider/value").GetComponent<RectTransform>();   // 关卡进度条的value图片
        ColorManager.instance.AddImage(iLevelValue.GetComponent<Image>());
        rLevelSlider = UIManagerTransform.Find("GamePanel/LevelSlider").GetComponent<RectTransform>();   // 关卡进度条

        // 设置界面部分
        SetPanel = UIManagerTransform.Find("SetPanel").gameObject;
        sensivitySlider = UIManagerTransform.Find("SetPanel/Slider").GetComponent<Slider>();    // 灵敏度滑动块
        // Moving the slider only plays a sound. The sensitivity is stored only when OnSetOKClick
        // runs.
        sensivitySlider.onValueChanged.AddListener((float a) =>
        {
            SoundManager.instance.Play(SoundManager.instance.levelSelect);
        });
        iGravity = UIManagerTransform.Find("SetPanel/Gravity").GetComponent<Image>();
        Button iGraBtn = iGravity.GetComponent<Button>();
        iGraBtn.onClick.AddListener(() =>
        {
            OnSetControlChoseClick(1);
        });
        iTouch = UIManagerTransform.Find("SetPanel/Touch").GetComponent<Image>();
        Button iTouchBtn = iTouch.GetComponent<Button>();
        iTouchBtn.onClick.AddListener(() =>
        {
            OnSetControlChoseClick(2);
        });
        Toggle musicState = UIManagerTransform.Find("SetPanel/Music").GetComponent<Toggle>();
        // The music toggle is inverted: isOn means music off. The default stored value of 1 shows
        // the toggle off, and OnMusicChange writes the inverse back. The sound toggle below maps
        // directly.
        musicState.isOn = PlayerPrefs.GetInt("isOpenMusic", 1) != 1;
        musicState.onValueChanged.AddListener(OnMusicChange);
        Toggle soundState = UIManagerTransform.Find("SetPanel/Sound").GetComponent<Toggle>();
        soundState.isOn = PlayerPrefs.GetInt("isOpenSound", 1) == 1;
        soundState.onValueChanged.AddListener(OnSoundChange);
        Button iOKBtn = UIManagerTransform.Find("SetPanel/okBtn").GetComponent<Button>();
        iOKBtn.onClick.AddListener(OnSetOKClick);

        // 游戏第一次开启界面部分
        FirstUsePanel = UIManagerTransform.Find("FirstUsePanel").gameObject;
        // Both first-use buttons pass a control type (1 or 2) to OnControlChoseClick and log which
        // one was picked.
        Button iGravityControl = UIManagerTransform.Find("FirstUsePanel/Gravity").GetComponent<Button>();
        iGravityControl.onClick.AddListener(() =>
        {
            OnControlChoseClick(1);
            AdvertisementHelper.instance.OnSendRecord("重力感应");
        });
        Button iTouchControl = UIManagerTransform.Find("FirstUsePanel/Touch").GetComponent<Button>();
        iTouchControl.onClick.AddListener(() =>
        {
            OnControlChoseClick(2);
            AdvertisementHelper.instance.OnSendRecord("左右触碰");
        });

        // 暂停界面部分
        PausePanel = UIManagerTransform.Find("PausePanel").gameObject;
        ipaused = UIManagerTransform.Find("PausePanel/paused").GetComponent<Image>();
        iback = UIManagerTransform.Find("PausePanel/back").GetComponent<Text>();
        Button backBtn = UIManagerTransform.Find("PausePanel/back").GetComponent<Button>();
        backBtn.onClick.AddListener(OnBackClick);
        icontinue = UIManagerTransform.Find("PausePanel/continue").GetComponent<Text>();
        Button continueBtn = UIManagerTransform.Find("PausePanel/continue").GetComponent<Button>();
        continueBtn.onClick.AddListener(OnContinueClick);

        // 广告回复界面部分
        AdsPanel = UIManagerTransform.Find("AdsPanel").gameObject;
        ads = UIManagerTransform.Find("AdsPanel/ads").GetComponent<Image>();
        adsbtn = UIManagerTransform.Find("AdsPanel/ads").GetComponent<Button>();
        // The ad request is sent only after the ads panel has finished fading out.
        adsbtn.onClick.AddListener(() => {
            HideAdsPanel(() =>
            {
                AdvertisementHelper.instance.OnSendRewardAdvertisement("1");
                AdvertisementHelper.instance.OnSendRecord("复活奖励广告");
            });
        });
        backText = UIManagerTransform.Find("AdsPanel/backBtn").GetComponent<Text>();
        Button adsBackBtn = UIManagerTransform.Find("AdsPanel/backBtn").GetComponent<Button>();
        adsBackBtn.onClick.AddListener(() =>
        {
            // The ad button is disabled first so it cannot be pressed while the panel fades. The
            // game panel returns and FailDealWith runs only after the fade completes.
            adsbtn.interactable = false;
            HideAdsPanel(() =>
            {
                ShowGamePanel();
                PlayerController.instance.FailDealWith();
            });
        });


        // 选择关卡界面中
        LevelPanel = UIManagerTransform.Find("LevelPanel").gameObject;
        // Collects every Image under the level slider so they can fade in and out as a group.
        allLevelImage = UIManagerTransform.Find("LevelPanel/LevelSlider").GetComponentsInChildren<Image>();
        btnOkImage = UIManagerTransform.Find("LevelPanel/okBtn").GetComponent<Image>();
        Button btnOk = UIManagerTransform.Find("LevelPanel/okBtn").GetComponent<Button>();
        btnOk.onClick.AddListener(OnSelectLevelOK);
        selectLevelSlider = UIManagerTransform.Find("LevelPanel/LevelSlider").GetComponent<Slider>();
        // This listener is attached before any code assigns selectLevelSlider.value, so every
        // later assignment that changes the value also updates selectText.
        selectLevelSlider.onValueChanged.AddListener(OnSelectLevelValueChange);
        selectLevelRect = UIManagerTransform.Find("LevelPanel/LevelSlider").GetComponent<RectTransform>();
        selectText = UIManagerTransform.Find("LevelPanel/CurrLevel").GetComponent<Text>();
        maxLevelText = UIManagerTransform.Find("LevelPanel/LevelSlider/maxLevel").GetComponent<Text>();

        LoadPlayerPrefs();
    }

    /// <summary>
    /// If the chosen level differs, it waits 0.1s, applies it and relabels the level text, then
    /// waits another 0.1s before showing the start panel. Each timer stops itself once. An
    /// unchanged choice returns to the start panel straight away.
    /// </summary>
    private void OnSelectLevelOK()
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click);
        HideLevelPanel(() => { 
            if (selectLevelSlider.value != LevelManager.instance.CurrLevel)
            {
                // The variable is declared as null before the call so the callback can refer to
                // the timer it is being assigned to, and stop it.
                TimerObject timerObject = null;
                timerObject = TimerSystem.Start(a =>
                {
                    // The slider value is a float and is truncated to an int level here and in the
                    // label.
                    LevelManager.instance.CurrLevel = (int)selectLevelSlider.value;
                    tCurrLevel.text = "Level:" + (int)selectLevelSlider.value;
                    if (LevelManager.instance.CurrLevel == LevelManager.instance.maxLevel)
                    {
                        tCurrLevel.color = new Color(1, 0.5f, 0.5f);
                    }
                    else
                    {
                        tCurrLevel.color = Color.white;
                    }
                    timerObject.Stop(false);
                    TimerObject timerObject1 = null;
                    timerObject1 = TimerSystem.Start(b =>
                    {
                        timerObject1.Stop(false);
                        ShowStartPanel();
                    }, false, 0.1f);
                }, false, 0.1f);
            }
            else
            {
                ShowStartPanel();
            }
        });
    }
    /// <summary>
    /// 设置最高距离
    /// </summary>
    /// <param name="value"></param>
    public void SetMaxDistanceText(float value)
    {
        // The value is truncated, not rounded: 123.9 gives "Best:123".
        stringBuilder.Length = 0;
        stringBuilder.Append("Best:");
        stringBuilder.Append(((int)value).ToString());
        tBestDistance.text = stringBuilder.ToString();
    }

    /// <summary>
    /// 游戏中断按键 
    /// </summary>
    public void OnPauseClick()
    {
        // Clicks before the game has started are ignored. Only the unstoppable banner is hidden,
        // while speedIndex and atMultiple stay as they are.
        if (!GameData.isStart) return;

        SoundManager.instance.Play(SoundManager.instance.Sound_Click);
        HideGamePanel();
        ShowPausePanel();
        HideUnstoppable();
        EventSystem.Broadcast((int)EventDefine.GAME_PAUSE, null); 
    }
    /// <summary>
    /// 继续游戏
    /// </summary>
    private void OnContinueClick()
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click);
        // GAME_CONTINUE is broadcast only after the pause panel has faded out (0.25s) and the game
        // panel has faded in (0.5s), so play resumes with the UI already in place.
        HidePausePanel(() => {

            ShowGamePanel(() => {
                EventSystem.Broadcast((int)EventDefine.GAME_CONTINUE, null);
            }); 
        });
    }
    /// <summary>
    /// 返回开始界面
    /// </summary>
    private void OnBackClick()
    {
        // The level is cleared at once. GAME_OVER is broadcast only after the player has slowed to
        // staySpeed over staySpeedTargetTime.
        SoundManager.instance.Play(SoundManager.instance.Sound_Click);
        HidePausePanel();
        CreateLevel.instance.ClearLevel();

        PlayerController.instance.SlowSpeedChange(GameData.staySpeed, GameData.staySpeedTargetTime, () => {
            EventSystem.Broadcast((int)EventDefine.GAME_OVER, null);
        });
    }

    /// <summary>
    /// Counts the run toward the reward threshold and saves the count, refreshes the Best text, and
    /// swaps the game panel for the start panel. HideMaxSpeedUI without isPause also resets the
    /// player's speed stage.
    /// </summary>
    public void OnGameOver()
    {
        atAddUp++;
        PlayerPrefs.SetInt("atAddUp", atAddUp);
        SetMaxDistanceText(GameData.maxDistance);
        HideGamePanel(() => { 
            ShowStartPanel();
        });
        HideMaxSpeedUI();
        HideUnstoppable();
    }

    /// <summary>
    /// Unlike game over, the game panel stays active: only the distance text and pause button fade
    /// out. The progress fill snaps back to its minimum width of 70.
    /// </summary>
    public void OnGameSuccess()
    {
        atAddUp++;
        PlayerPrefs.SetInt("atAddUp", atAddUp);
        tNewDistance.DOFade(0, uiShowTime).SetAutoKill(true);
        tNewDistance.rectTransform.DOAnchorPos(new Vector2(-400, 150), uiShowTime).SetAutoKill(true);
        iPauseBtn.DOFade(0, uiShowTime).SetAutoKill(true);
        iPauseBtn.rectTransform.DOAnchorPos(new Vector2(25, 25), uiShowTime).SetAutoKill(true);
        HideMaxSpeedUI();
        HideUnstoppable();
        // Below the last level the level label's Animator trigger is fired; at the last level the
        // start panel is shown instead.
        if (currLevel != LevelManager.instance.maxLevel)
        {
            currLevelAnimator.SetTrigger("animation");
        }
        else
        {
            ShowStartPanel();
        }
        iLevelValue.sizeDelta = new Vector2(minLevelValue, iLevelValue.sizeDelta.y);
    }

    /// <summary>
    /// Mirrors the level-button setup: the label follows the slider, and turns light red when the
    /// value equals LevelManager's last level.
    /// </summary>
    private void OnSelectLevelValueChange(float value)
    {
        SoundManager.instance.Play(SoundManager.instance.levelSelect); 
        levelStringBuilder.Length = 0;
        levelStringBuilder.Append("Level:");
        levelStringBuilder.Append(value);
        selectText.text = levelStringBuilder.ToString();

        if (value == LevelManager.instance.maxLevel)
        {
            selectText.color = new Color(1, 0.5f, 0.5f);
        }
        else
        {
            selectText.color = Color.white;
        }
    }

    /// <summary>
    /// Example: Speed 20 at level 10 in the unstoppable state adds 20 × 0.01 × 1.1 × 1.5 = 0.33 per
    /// call. The text shows the total with no decimals.
    /// </summary>
    public void OnUpdate()
    {
        GameData.distance += PlayerController.instance.splineController.Speed * 0.01f * (1 + currLevel * 0.01f) * atMultiple;
        tNewDistance.text = GameData.distance.ToString("f0");
        // The fill width is 70 plus the level percent times 600, so a percent of 0.5 gives 370.
        iLevelValue.sizeDelta = new Vector2(minLevelValue + PlayerController.instance.ReturnLevelPercent() * (maxLevelValue - minLevelValue), iLevelValue.sizeDelta.y);
    }

    /// <summary>
    /// Slides the banner to x 40 and fades each of its images in. HideUnstoppable slides it to -270
    /// and fades them out.
    /// </summary>
    public void ShowUnstoppable()
    {
        unstoppableRect.DOAnchorPosX(40f, uiShowTime).SetAutoKill(true);   // 改变冲刺文本父节点位置
        for (int i = 0; i < unstoppableImages.Length; i++)
        {
            unstoppableImages[i].DOFade(1, uiShowTime).SetAutoKill(true);    // 冲刺文本的fade出现
        }
    }

    public void HideUnstoppable()
    {
        unstoppableRect.DOAnchorPosX(-270f, uiShowTime).SetAutoKill(true);   // 改变冲刺文本父节点位置
        for (int i = 0; i < unstoppableImages.Length; i++)
        {
            unstoppableImages[i].DOFade(0, uiShowTime).SetAutoKill(true);    // 冲刺文本的fade消失
        }
    }

    /// <summary>
    /// Six yoyo loops of 0.3s make a 1.8s blink. With an even loop count, the images end at the
    /// alpha they started from.
    /// </summary>
    public void OnFadeUnstoppableImages()
    {
        for (int i = 0; i < unstoppableImages.Length; i++)
        {
            unstoppableImages[i].DOFade(0, 0.3f).SetLoops(6, LoopType.Yoyo).SetAutoKill(true);
        }
    }

    /// <summary>
    /// The shop root is activated before it scales up to 1. HideShopPanel deactivates it only after
    /// scaling to 0 finishes.
    /// </summary>
    private void ShowShopPanel(System.Action completeAction = null)
    {
        ShopManager.instance.shopRectTransform.gameObject.SetActive(true);
        Tweener tweener = ShopManager.instance.shopRectTransform.DOScale(1, uiShowTime * 0.5f).SetAutoKill(true);
        tweener.OnComplete(() => { 
            blackImage.raycastTarget = false;
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    public void HideShopPanel(System.Action completeAction = null)
    {
        blackImage.raycastTarget = true;
        Tweener tweener = ShopManager.instance.shopRectTransform.DOScale(0, uiShowTime * 0.5f).SetAutoKill(true);
        tweener.OnComplete(() => {
            ShopManager.instance.shopRectTransform.gameObject.SetActive(false);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// All the tweens share one duration, so only selectText's tween is used to detect completion
    /// and unlock input.
    /// </summary>
    private void ShowLevelPanel(System.Action completeAction = null)
    {
        LevelPanel.SetActive(true);
        Tweener tweener = selectText.DOFade(1, uiShowTime).SetAutoKill(true);
        selectText.rectTransform.DOAnchorPosY(130, uiShowTime).SetAutoKill(true);
        btnOkImage.DOFade(1, uiShowTime).SetAutoKill(true);
        btnOkImage.rectTransform.DOAnchorPosY(-177, uiShowTime).SetAutoKill(true);
        maxLevelText.DOFade(1, uiShowTime).SetAutoKill(true);
        for (int i = 0; i < allLevelImage.Length; i++)
        {
            allLevelImage[i].DOFade(1, uiShowTime).SetAutoKill(true);
        }
        selectLevelRect.DOAnchorPosY(0, uiShowTime).SetAutoKill(true);

        tweener.OnComplete(() => {
            blackImage.raycastTarget = false;
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// These targets mirror ShowLevelPanel: the label moves to y 250, the OK button to -250 and the
    /// slider to -100. The panel is deactivated once the fade ends.
    /// </summary>
    private void HideLevelPanel(System.Action completeAction = null)
    {
        blackImage.raycastTarget = true;
        Tweener tweener = selectText.DOFade(0, uiShowTime).SetAutoKill(true);
        selectText.rectTransform.DOAnchorPosY(250, uiShowTime).SetAutoKill(true);
        btnOkImage.DOFade(0, uiShowTime).SetAutoKill(true);
        btnOkImage.rectTransform.DOAnchorPosY(-250, uiShowTime).SetAutoKill(true);
        maxLevelText.DOFade(0, uiShowTime).SetAutoKill(true);
        for (int i = 0; i < allLevelImage.Length; i++)
        {
            allLevelImage[i].DOFade(0, uiShowTime).SetAutoKill(true);
        }
        selectLevelRect.DOAnchorPosY(-100, uiShowTime).SetAutoKill(true);

        tweener.OnComplete(() => {
            LevelPanel.SetActive(false);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// Each call moves one stage up and reveals that marker. On the third stage (index 2) it also
    /// shows the unstoppable banner, sets the 1.5 multiplier and slides the multiplier text to y
    /// -210.
    /// </summary>
    public void ShowMaxSpeedUI()
    {
        SoundManager.instance.Play(SoundManager.instance.Speed_Up);
        speedIndex++;
        maxSpeed[speedIndex].DOFade(1, uiShowTime).SetAutoKill(true);
        maxSpeed[speedIndex].rectTransform.DOAnchorPosX(maxSpeedOffestX[speedIndex], uiShowTime).SetAutoKill(true);
        if (speedIndex == 2)
        {
            ShowUnstoppable();
            atMultiple = 1.5f;
            tMultiple.DOFade(1, uiShowTime).SetAutoKill(true);
            tMultiple.rectTransform.DOAnchorPosY(-210, uiShowTime).SetAutoKill(true);
        }
    }

    /// <summary>
    /// Rebuilds the markers for stages 0 to speedIndex after a resume. With speedIndex at -1 the
    /// loop does nothing, and the unstoppable state is reapplied only at stage 2.
    /// </summary>
    public void OnContinueUI()
    {
        for (int i = 0; i < speedIndex + 1; i++)
        {
            maxSpeed[i].DOFade(1, uiShowTime).SetAutoKill(true);
            maxSpeed[i].rectTransform.DOAnchorPosX(maxSpeedOffestX[i], uiShowTime).SetAutoKill(true);
        }
        if (speedIndex == 2)
        {
            ShowUnstoppable();
            atMultiple = 1.5f;
            tMultiple.DOFade(1, uiShowTime).SetAutoKill(true);
            tMultiple.rectTransform.DOAnchorPosY(-210, uiShowTime).SetAutoKill(true);
        }
    }

    /// <summary>
    /// With isPause true, speedIndex and atMultiple are kept so the display can be rebuilt later.
    /// Otherwise the player's speed is reset and the multiplier returns to 1. In both cases every
    /// marker and the multiplier text are hidden.
    /// </summary>
    public void HideMaxSpeedUI(bool isPause = false)
    {
        if (!isPause)
        {
            // 重置玩家速度
            PlayerController.instance.ResetSpeedValue();
            speedIndex = -1;
            atMultiple = 1;
        }
        tMultiple.DOFade(0, uiShowTime).SetAutoKill(true);
        tMultiple.rectTransform.DOAnchorPosY(-300, uiShowTime).SetAutoKill(true);
        for (int i = 0; i < maxSpeed.Length; i++)
        {
            maxSpeed[i].DOFade(0, uiShowTime).SetAutoKill(true);
            maxSpeed[i].rectTransform.DOAnchorPosX(maxSpeedOffestX[i] - 100, uiShowTime).SetAutoKill(true);
        }
    }

    /// <summary>
    /// Shows the Best text and hides it 3s later. A repeat call restarts the timer instead of
    /// adding another, so the text stays 3s after the latest call.
    /// </summary>
    public void UpdateBestDistanceAnimation()
    {
        tBestDistance.DOFade(1, uiShowTime).SetAutoKill(true);
        tBestDistance.rectTransform.DOAnchorPosX(-215, uiShowTime).SetAutoKill(true);
        if (tBestDisTimer == null)
        {
            tBestDisTimer = TimerSystem.Start(a => {
                tBestDistance.DOFade(0, uiShowTime).SetAutoKill(true);
                tBestDistance.rectTransform.DOAnchorPosX(-150, uiShowTime).SetAutoKill(true);
            }, false, 3);

        }
        else
        {
            tBestDisTimer.Restart();
        }
    }

    /// <summary>
    /// The ad callbacks are replaced on each show. On success the count resets to 0, and 1s later
    /// crystals equal to the current level × 5 are granted, so level 4 grants 20. The level is read
    /// when the timer fires, not when the button is shown.
    /// </summary>
    public void ShowStartPanel(System.Action completeAction = null)
    {
        AdvertisementHelper.instance.successRewardCallBack = () => {
            atAddUp = 0;
            PlayerPrefs.SetInt("atAddUp", atAddUp);

            TimerSystem.Start(a =>
            {
                ShopManager.instance.OnGetCollect(LevelManager.instance.CurrLevel * rewardMul);
            }, false, 1);
        };
        AdvertisementHelper.instance.failRewardCallBack = null;
        // The skybox timer runs while the start panel is up; ShowGamePanel pauses it.
        CreateLevel.instance.skyBoxTimer.Restart();
        StartPanel.SetActive(true);
        Tweener tweener = tCurrLevel.DOFade(1, uiShowTime).SetAutoKill(true);
        tNewDistance.DOFade(1, uiShowTime).SetAutoKill(true);
        tNewDistance.rectTransform.DOAnchorPos(new Vector2(-480, 90), uiShowTime).SetAutoKill(true);
        tBestDistance.DOFade(1, uiShowTime).SetAutoKill(true);
        tBestDistance.rectTransform.DOAnchorPosX(-215, uiShowTime).SetAutoKill(true);
        iStartBtn.DOFade(1, uiShowTime).SetAutoKill(true);
        iStartBtn.rectTransform.DOAnchorPosY(-55, uiShowTime).SetAutoKill(true);
        iLevelSelect.DOFade(1, uiShowTime).SetAutoKill(true);
        iLevelSelect.rectTransform.DOAnchorPosX(-200, uiShowTime).SetAutoKill(true);
        iSetBtn.DOFade(1, uiShowTime).SetAutoKill(true);
        iSetBtn.rectTransform.DOAnchorPosX(200, uiShowTime).SetAutoKill(true);
        Logo.DOFade(1, uiShowTime).SetAutoKill(true);
        Logo.rectTransform.DOAnchorPos(new Vector2(0, 120), uiShowTime).SetAutoKill(true);
        iShopBtn.DOFade(1, uiShowTime).SetAutoKill(true);
        iShopBtn.rectTransform.DOAnchorPos(new Vector2(55, 55), uiShowTime).SetAutoKill(true);
        // The reward button slides in only after at least 10 finished runs and only if an ad is
        // cached. Otherwise it stays where HideStartPanel last left it.
        if (atAddUp >= totalAddUp && AdvertisementHelper.instance.isCache)
        {
            RewardCount.text = (LevelManager.instance.CurrLevel * rewardMul).ToString();
            AdsRewardRect.DOAnchorPos(new Vector2(-70, 55), uiShowTime).SetAutoKill(true);
        }
        tweener.OnComplete(() => { 
            blackImage.raycastTarget = false;
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }
    /// <summary>
    /// Input is locked before the tweens start. The reward button is always slid off, whether or
    /// not it was showing.
    /// </summary>
    private void HideStartPanel(System.Action completeAction = null)
    {
        blackImage.raycastTarget = true;
        Tweener tweener = tCurrLevel.DOFade(0, uiShowTime).SetAutoKill(true);
        tNewDistance.DOFade(0, uiShowTime).SetAutoKill(true);
        tNewDistance.rectTransform.DOAnchorPos(new Vector2(-400, 150), uiShowTime).SetAutoKill(true);
        tBestDistance.DOFade(0, uiShowTime).SetAutoKill(true);
        tBestDistance.rectTransform.DOAnchorPosX(-150, uiShowTime).SetAutoKill(true);
        iStartBtn.DOFade(0, uiShowTime).SetAutoKill(true);
        iStartBtn.rectTransform.DOAnchorPosY(30, uiShowTime).SetAutoKill(true);
        iLevelSelect.DOFade(0, uiShowTime).SetAutoKill(true);
        iLevelSelect.rectTransform.DOAnchorPosX(-250, uiShowTime).SetAutoKill(true);
        iSetBtn.DOFade(0, uiShowTime).SetAutoKill(true);
        iSetBtn.rectTransform.DOAnchorPosX(250, uiShowTime).SetAutoKill(true);
        Logo.DOFade(0, uiShowTime).SetAutoKill(true);
        Logo.rectTransform.DOAnchorPos(new Vector2(-130, 260), uiShowTime).SetAutoKill(true);
        iShopBtn.DOFade(0, uiShowTime).SetAutoKill(true);
        iShopBtn.rectTransform.DOAnchorPos(new Vector2(-55, -55), uiShowTime).SetAutoKill(true);
        AdsRewardRect.DOAnchorPos(new Vector2(70, -55), uiShowTime).SetAutoKill(true);
        tweener.OnComplete(() => { 
            StartPanel.SetActive(false);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// Re-enables the ad button, which the back button disables. HideAdsPanel does not touch
    /// blackImage.
    /// </summary>
    public void ShowAdsPanel(System.Action completeAction = null)
    {
        AdsPanel.SetActive(true);
        adsbtn.interactable = true;
        Tweener tweener = ads.DOFade(1, uiShowTime).SetAutoKill(true);
        ads.rectTransform.DOAnchorPosY(0, uiShowTime).SetAutoKill(true);
        backText.DOFade(1, uiShowTime).SetAutoKill(true);
        backText.rectTransform.DOAnchorPosY(-135, uiShowTime).SetAutoKill(true);
        tweener.OnComplete(() =>
        {
            blackImage.raycastTarget = false;
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    public void HideAdsPanel(System.Action completeAction = null)
    {
        Tweener tweener = ads.DOFade(0, uiShowTime).SetAutoKill(true);
        ads.rectTransform.DOAnchorPosY(-150, uiShowTime).SetAutoKill(true);
        backText.DOFade(0, uiShowTime).SetAutoKill(true);
        backText.rectTransform.DOAnchorPosY(-285, uiShowTime).SetAutoKill(true);
        tweener.OnComplete(() => {
            AdsPanel.SetActive(false);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// Besides the tweens, this notifies PlayerController and pauses the skybox timer that
    /// ShowStartPanel restarts. The level slider drops to y -45; HideGamePanel moves it back to 45.
    /// </summary>
    private void ShowGamePanel(System.Action completeAction = null)
    {
        PlayerController.instance.GameStateAdsCallBack();
        CreateLevel.instance.skyBoxTimer.Pause();
        GamePanel.SetActive(true);
        Tweener tweener = iPauseBtn.DOFade(1, uiShowTime).SetAutoKill(true);
        iPauseBtn.rectTransform.DOAnchorPos(new Vector2(-65, -65), uiShowTime).SetAutoKill(true);
        tCurrLevel.DOFade(1, uiShowTime).SetAutoKill(true);
        tNewDistance.DOFade(1, uiShowTime).SetAutoKill(true);
        tNewDistance.rectTransform.DOAnchorPos(new Vector2(-480, 90), uiShowTime).SetAutoKill(true);
        rLevelSlider.DOAnchorPosY(-45, uiShowTime).SetAutoKill(true);

        tweener.OnComplete(() => {
            blackImage.raycastTarget = false;
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }
    private void HideGamePanel(System.Action completeAction = null)
    {
        blackImage.raycastTarget = true;
        Tweener tweener = iPauseBtn.DOFade(0, uiShowTime).SetAutoKill(true);
        iPauseBtn.rectTransform.DOAnchorPos(new Vector2(25, 25), uiShowTime).SetAutoKill(true);
        tNewDistance.DOFade(0, uiShowTime).SetAutoKill(true);
        tNewDistance.rectTransform.DOAnchorPos(new Vector2(-400, 150), uiShowTime).SetAutoKill(true);
        tCurrLevel.DOFade(0, uiShowTime).SetAutoKill(true);
        rLevelSlider.DOAnchorPosY(45, uiShowTime).SetAutoKill(true);

        tweener.OnComplete(() => {
            GamePanel.SetActive(false);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// The settings panel is activated before it scales up to one. HideSetPanel deactivates it
    /// after scaling to zero.
    /// </summary>
    private void ShowSetPanel(System.Action completeAction = null)
    {
        SetPanel.SetActive(true);
        Tweener tweener = SetPanel.transform.DOScale(Vector3.one, uiShowTime * 0.5f).SetAutoKill(true);
        tweener.OnComplete(() => { 
            blackImage.raycastTarget = false;
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    private void HideSetPanel(System.Action completeAction = null)
    {
        blackImage.raycastTarget = true;
        Tweener tweener = SetPanel.transform.DOScale(Vector3.zero, uiShowTime * 0.5f).SetAutoKill(true);
        tweener.OnComplete(() => { 
            SetPanel.SetActive(false);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// Also hides the Best text and pauses its timer so it cannot fire while the game is paused.
    /// Completion follows the 0.25s 'paused' tween, not the 0.5s Best-text tween.
    /// </summary>
    private void ShowPausePanel(System.Action completeAction = null)
    {
        PausePanel.SetActive(true);
        Tweener tweener = ipaused.DOFade(1, uiShowTime * 0.5f).SetAutoKill(true);
        ipaused.rectTransform.DOAnchorPosY(100, uiShowTime * 0.5f).SetAutoKill(true);
        iback.DOFade(1, uiShowTime * 0.5f).SetAutoKill(true);
        iback.GetComponent<RectTransform>().DOAnchorPosX(-300, uiShowTime * 0.5f).SetAutoKill(true);
        icontinue.DOFade(1, uiShowTime * 0.5f).SetAutoKill(true);
        icontinue.GetComponent<RectTransform>().DOAnchorPosX(300, uiShowTime * 0.5f).SetAutoKill(true);
        tBestDistance.DOFade(0, uiShowTime).SetAutoKill(true);
        tBestDistance.rectTransform.DOAnchorPosX(-150, uiShowTime).SetAutoKill(true);
        if (tBestDisTimer != null)
        {
            tBestDisTimer.Pause();
        }
        tweener.OnComplete(() => { 
            blackImage.raycastTarget = false;
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// Slides the pause widgets further out than their shown positions (y 200 and x ±400) before
    /// deactivating the panel.
    /// </summary>
    private void HidePausePanel(System.Action completeAction = null)
    {
        blackImage.raycastTarget = true;
        Tweener tweener = ipaused.DOFade(0, uiShowTime * 0.5f).SetAutoKill(true);
        ipaused.rectTransform.DOAnchorPosY(200, uiShowTime * 0.5f).SetAutoKill(true);
        iback.DOFade(0, uiShowTime * 0.5f).SetAutoKill(true);
        iback.GetComponent<RectTransform>().DOAnchorPosX(-400, uiShowTime * 0.5f).SetAutoKill(true);
        icontinue.DOFade(0, uiShowTime * 0.5f).SetAutoKill(true);
        icontinue.GetComponent<RectTransform>().DOAnchorPosX(400, uiShowTime * 0.5f).SetAutoKill(true);
        tweener.OnComplete(() => {
            PausePanel.SetActive(false);
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    /// <summary>
    /// Restores the saved reward count, resets the multiplier, labels the level and distances,
    /// highlights the saved control option and sets the sensitivity slider (1.3 if never saved).
    /// </summary>
    private void LoadPlayerPrefs()
    {
        atAddUp = PlayerPrefs.GetInt("atAddUp", 0);
        atMultiple = 1;
        tCurrLevel.text = "Level:" + LevelManager.instance.CurrLevel;
        if (LevelManager.instance.CurrLevel == LevelManager.instance.maxLevel)
        {
            tCurrLevel.color = new Color(1, 0.5f, 0.5f);
        }
        else
        {
            tCurrLevel.color = Color.white;
        }
        SetMaxDistanceText(GameData.maxDistance);
        tNewDistance.text = GameData.distance.ToString("f0");

        // GetInt without a default returns 0 for a missing key. That means first run: neither
        // option is highlighted, the first-use panel opens, and the start panel is not shown.
        if (PlayerPrefs.GetInt("ControlType") == 1)
        {
            // The chosen option is enlarged to 1.2 and white; the other shrinks to 0.8 and turns
            // gray.
            iGravity.transform.localScale = Vector3.one * 1.2f;
            iGravity.color = Color.white;
            iTouch.transform.localScale = Vector3.one * 0.8f;
            iTouch.color = Color.gray;
        } else if (PlayerPrefs.GetInt("ControlType") == 2)
        {
            iGravity.transform.localScale = Vector3.one * 0.8f;
            iGravity.color = Color.gray;
            iTouch.transform.localScale = Vector3.one * 1.2f;
            iTouch.color = Color.white;
        }
        sensivitySlider.value = PlayerPrefs.GetFloat("Sensivity", 1.3f);
        if (PlayerPrefs.GetInt("ControlType") != 0)
        {
            ShowStartPanel();
        }
        else
        {
            blackImage.raycastTarget = false;
            FirstUsePanel.SetActive(true);
        }
    }

    /// <summary>
    /// 游戏第一次启动时，选择控制的回调
    /// </summary>
    /// <param name="type"></param>
    private void OnControlChoseClick(int type)
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click);
        // 0:两个输入方式都没有选择    1:重力感应     2:触碰左右拉伸
        PlayerPrefs.SetInt("ControlType", type);
        GameData.controlType = type;
        ShowStartPanel();
        FirstUsePanel.SetActive(false);
    }

    /// <summary>
    /// A record is sent only when the choice differs from the current one. The choice is saved
    /// immediately, not on OK.
    /// </summary>
    private void OnSetControlChoseClick(int type)
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click);

        if (type == 1)
        {
            if (GameData.controlType != type)
            {
                AdvertisementHelper.instance.OnSendRecord("重力感应");
            }
            iGravity.transform.localScale = Vector3.one * 1.2f;
            iGravity.color = Color.white;
            iTouch.transform.localScale = Vector3.one * 0.8f;
            iTouch.color = Color.gray;
        }
        else if (type == 2)
        {
            if (GameData.controlType != type)
            {
                AdvertisementHelper.instance.OnSendRecord("左右触碰");
            }
            iGravity.transform.localScale = Vector3.one * 0.8f;
            iGravity.color = Color.gray;
            iTouch.transform.localScale = Vector3.one * 1.2f;
            iTouch.color = Color.white;
        }
        // 0:两个输入方式都没有选择    1:重力感应     2:触碰左右拉伸
        PlayerPrefs.SetInt("ControlType", type);
        GameData.controlType = type;
    }

    /// <summary>
    /// Because the toggle is inverted, value true mutes: it stores 0 and stops the music, while
    /// false stores 1 and plays BGM again.
    /// </summary>
    private void OnMusicChange(bool value)
    { 
        SoundManager.instance.isOpenMusic = !value;
        PlayerPrefs.SetInt("isOpenMusic", value ? 0 : 1);
        if (!value)
        {
            SoundManager.instance.Play(SoundManager.instance.BGM, 1, 0.5f, true);
        }
        else
        {
            SoundManager.instance.StopBGM();
        }
    }
    
    private void OnSoundChange(bool value)
    {
        SoundManager.instance.isOpenSound = value;
        PlayerPrefs.SetInt("isOpenSound", value ? 1 : 0);
    }
    
    /// <summary>
    /// The only place where the slider's sensitivity is committed to GameData and PlayerPrefs,
    /// before returning to the start panel.
    /// </summary>
    private void OnSetOKClick()
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click);

        GameData.sensivity = sensivitySlider.value;
        PlayerPrefs.SetFloat("Sensivity", GameData.sensivity);
        HideSetPanel(() => {
            ShowStartPanel();
        });
    }

    /// <summary>
    /// 关卡文本信息变化
    /// </summary>
    public void LevelTextChange()
    {
        SoundManager.instance.Play(SoundManager.instance.levelChange);
        tCurrLevel.text = "Level:" + LevelManager.instance.CurrLevel;
        if (LevelManager.instance.CurrLevel == LevelManager.instance.maxLevel)
        {
            tCurrLevel.color = new Color(1, 0.5f, 0.5f);
        }
        else
        {
            tCurrLevel.color = Color.white;
        }
    }

    /// <summary>
    /// Reverses the fades from OnGameSuccess: the distance text returns to (-480, 90) and the pause
    /// button to (-65, -65). GAME_START is broadcast before the tweens begin.
    /// </summary>
    public void LevelChangeComplete()
    {
        tNewDistance.text = GameData.distance.ToString("f0");
        EventSystem.Broadcast((int)EventDefine.GAME_START, null);
        tNewDistance.DOFade(1, uiShowTime).SetAutoKill(true);
        tNewDistance.rectTransform.DOAnchorPos(new Vector2(-480, 90), uiShowTime).SetAutoKill(true);
        iPauseBtn.DOFade(1, uiShowTime).SetAutoKill(true);
        iPauseBtn.rectTransform.DOAnchorPos(new Vector2(-65, -65), uiShowTime).SetAutoKill(true);
    }

    /// <summary>
    /// Locks input and pulses the overlay to half alpha and back over 0.2s. This method never
    /// clears raycastTarget itself.
    /// </summary>
    public void Shine()
    {
        blackImage.raycastTarget = true;
        blackImage.DOFade(0.5f, 0.1f).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// The distance label is refreshed before anything fades in. GAME_START is broadcast only after
    /// the start panel has finished hiding, once the game panel has started showing.
    /// </summary>
    private void OnStartClick()
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click);
        tNewDistance.text = GameData.distance.ToString("f0");
        HideStartPanel(() =>
        {
            ShowGamePanel();
            EventSystem.Broadcast((int)EventDefine.GAME_START, null);
        });
    }
}
