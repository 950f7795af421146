/*
 * Runs the shop panel, where the player unlocks, equips and tints road colors, and keeps the
 * collect currency. InitShopManager must run first: it finds the UI, wires the buttons and
 * sliders, loads the saved colors and selects slot 0. Selecting a slot tweens the hue and
 * saturation sliders to that slot's color while isChangePiece mutes their handlers. Once they are
 * unmuted, moving a slider retints the slot and the road emission. Buying spends currency, unlocks
 * the next slot and saves, and the OK button saves everything, passes the equipped colors to
 * ColorManager and closes the shop.
 */
using DG.Tweening;
using Framework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopManager : MonoSingleton<ShopManager>
{
    [HideInInspector]
    public RectTransform shopRectTransform;
    /// <summary>
    /// Pool of AddCollect popups; OnGetCollect takes one from it for each change to the count.
    /// </summary>
    private ObjectPool addCollectPool;
    private Text myCollectCountText;
    private int myCollectCount;
    private Slider colorH;
    /// <summary>
    /// The hue slider's background and handle sit at 0 and 1, and the saturation slider's at 2 and
    /// 3; all four are dimmed together when the sliders are locked.
    /// </summary>
    private Image[] Interactables = new Image[4];
    private Slider colorS;
    private Button btnBuy;
    private Button btnUnequip;
    private Button btnEquip;
    /// <summary>
    /// Filled in the order Buy, Unequip, Equip, so ShowButton's index 0, 1 or 2 picks that state.
    /// </summary>
    private List<Button> allButtons = new List<Button>();
    private Text textPrice;
    private Slider speedSlider;
    /// <summary>
    /// Price by slot index. The first two are free because two slots start unlocked, so with
    /// unLockCount at 2, slot 2 is offered for 100.
    /// </summary>
    private int[] ColorPrice =
    {
        0,
        0,
        100,
        700,
        1800,
        3200,
        5500,
        8000,
        12000,
        25000,
        88888
    };
    class ColorPiece
    {
        public Image color;
        public Image add;
        public Image equip;
        public Button button;
    }
    /// <summary>
    /// Slots 0 to unLockCount-1 are owned, and slot unLockCount is the one offered for sale.
    /// </summary>
    private int unLockCount = 2;
    private int selectIndex;
    private List<ColorPiece> colorPieces = new List<ColorPiece>();
    /// <summary>
    /// First-run defaults; each list has two entries to match the default unLockCount of 2.
    /// </summary>
    private readonly List<float> initColorHs = new List<float> { 0, 0.45f };
    private readonly List<float> initColorSs = new List<float> { 0, 0.8f };
    private readonly List<int> initEquip = new List<int> { 1, 1 };
    /// <summary>
    /// One flag per unlocked slot, set to 1 when that slot is equipped; its length must keep pace
    /// with unLockCount.
    /// </summary>
    private List<int> atEquipData = new List<int>();
    /// <summary>
    /// True while a slider tween runs, so OnColorHChange and OnColorSChange ignore the value
    /// changes the tween makes.
    /// </summary>
    private bool isChangePiece;
    // Slider tweens still running; the last one to complete unmutes the handlers.
    private int changingSliders;
    public void InitShopManager()
    {
        addCollectPool = new ObjectPool(onAddCollectConstruct, null, null, null);

        Transform t = UIManager.instance.UIManagerTransform;
        myCollectCountText = t.Find("CollectData/collectCount").GetComponent<Text>();
        myCollectCount = PlayerPrefs.GetInt("CollectCount", 0);
        myCollectCountText.text = myCollectCount.ToString();
        shopRectTransform = t.Find("ShopPanel").GetComponent<RectTransform>();
        Transform LeftPanel = t.Find("ShopPanel/leftPanel");
        speedSlider = LeftPanel.Find("SpeedSlider").GetComponent<Slider>();
        speedSlider.onValueChanged.AddListener((value) =>
        {
            SoundManager.instance.Play(SoundManager.instance.levelSelect, 0);
        });
        colorH = LeftPanel.Find("ColorH").GetComponent<Slider>();
        Interactables[0] = LeftPanel.Find("ColorH/Background").GetComponent<Image>();
        Interactables[1] = LeftPanel.Find("ColorH/handle/Image").GetComponent<Image>();
        colorH.onValueChanged.AddListener(OnColorHChange);
        colorS = LeftPanel.Find("ColorS").GetComponent<Slider>();
        Interactables[2] = LeftPanel.Find("ColorS/Background").GetComponent<Image>();
        Interactables[3] = LeftPanel.Find("ColorS/handle/Image").GetComponent<Image>();
        colorS.onValueChanged.AddListener(OnColorSChange);
        textPrice = LeftPanel.Find("State/Buy/collectCount").GetComponent<Text>();
        btnBuy = LeftPanel.Find("State/Buy").GetComponent<Button>();
        btnBuy.onClick.AddListener(OnBuy);
        btnUnequip = LeftPanel.Find("State/Unequip").GetComponent<Button>();
        btnUnequip.onClick.AddListener(UnEquip);
        btnEquip = LeftPanel.Find("State/Equip").GetComponent<Button>();
        btnEquip.onClick.AddListener(OnEquip);
        Button btnHideShop = LeftPanel.Find("BtnOK").GetComponent<Button>();
        btnHideShop.onClick.AddListener(SaveDataForColor);
        allButtons.Add(btnBuy);
        allButtons.Add(btnUnequip);
        allButtons.Add(btnEquip);
        Transform RightPanel = t.Find("ShopPanel/rightPanel");
        // Each child of the right panel becomes one slot and starts hidden at scale zero until
        // LoadDataForColor reveals it.
        for (int i = 0; i < RightPanel.childCount; i++)
        {
            ColorPiece colorPiece = new ColorPiece();
            colorPiece.color = RightPanel.GetChild(i).GetComponent<Image>();
            colorPiece.add = RightPanel.GetChild(i).Find("add").GetComponent<Image>();
            colorPiece.equip = RightPanel.GetChild(i).Find("equip").GetComponent<Image>();
            colorPiece.equip.gameObject.SetActive(false);
            colorPiece.button = RightPanel.GetChild(i).Find("button").GetComponent<Button>();
            // All the lambdas share the one loop variable i, so a fresh Index for each iteration
            // gives each button its own slot number.
            Index index = new Index() { index = i };
            colorPiece.button.onClick.AddListener(()=> { OnClickSelectColor(index); });
           
            colorPieces.Add(colorPiece);
            colorPiece.color.transform.localScale = Vector3.zero;
        }
        
        // This must come after the slots are built, because it indexes colorPieces and sets
        // speedSlider.
        LoadDataForColor();
        // selectIndex is still 0 here, so slot 0 is first reset to scale 1 and then grown to 1.2,
        // and the sliders and buttons are set for it.
        OnClickSelectColor(new Index() { index = 0 });
    }
    private object onAddCollectConstruct()
    {
        return GameObject.Instantiate( Resources.Load<GameObject>("addCollect"), GameObject.FindGameObjectWithTag(TagConfig.CollectContainer).transform).GetComponent<AddCollect>();
    }
    /// <summary>
    /// Count can be negative, since OnBuy passes the price it spends. The total is saved at once,
    /// and the popup goes back to the pool when its callback fires.
    /// </summary>
    public void OnGetCollect(int Count)
    {
        myCollectCount += Count;
        myCollectCountText.text = myCollectCount.ToString();
        PlayerPrefs.SetInt("CollectCount", myCollectCount);
        AddCollect addCollect = addCollectPool.Get() as AddCollect;
        addCollect.ShowAddCollect(Count,()=> {
            addCollectPool.Remove(addCollect);
        });
    }
    /// <summary>
    /// A reference wrapper that gives each slot button's listener its own index.
    /// </summary>
    public class Index
    {
        public int index;
    }
    public void OnClickSelectColor(Index index)
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click, 0);

        // The previous selection shrinks back to 1 before the new one grows to 1.2.
        colorPieces[selectIndex].color.rectTransform.DOScale(Vector3.one, 0.3f).SetAutoKill();
        selectIndex = index.index;

        colorPieces[selectIndex].color.rectTransform.DOScale(new Vector3( 1.2f, 1.2f, 1.2f), 0.3f).SetAutoKill();
        // The slot for sale has no color yet, so its sliders are locked and tweened to zero, and
        // the Buy state shows its price.
        if (selectIndex == unLockCount)
        {
            OpenCloseInteractable(false);
            OnSliderChange(colorH, 0);
            OnSliderChange(colorS, 0);
            ShowButton(0, ColorPrice[selectIndex]);
        }
        else
        {
            OpenCloseInteractable(true);
            // Hue and saturation are read back from the slot image's color, so each image holds
            // the live tint of its slot until it is saved.
            Color.RGBToHSV(colorPieces[selectIndex].color.color, out float _h, out float _s, out float _v);
            CreateLevel.instance.myRoadMaterialUp.SetColor("_EmissionColor", Color.HSVToRGB(_h, _s, _v));
            OnSliderChange(colorH, _h);
            OnSliderChange(colorS, _s);

            // An owned slot shows Unequip when it is equipped and Equip when it is not.
            if (atEquipData[selectIndex] == 1)
            {
                ShowButton(1);
            }
            else
            {
                ShowButton(2);
            }
        }
    }
    private void OpenCloseInteractable(bool value)
    {
        for (int i = 0; i < Interactables.Length; i++)
        {
            // Locked sliders are drawn at half alpha.
            Interactables[i].color = value ? Color.white : new Color(1, 1, 1, 0.5f);
        }
        colorH.interactable = value;
        colorS.interactable = value;
    }
    private void OnEquip()
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click, 0);
        colorPieces[selectIndex].equip.gameObject.SetActive(true);
        atEquipData[selectIndex] = 1;
        ShowButton(1);
    }
    private void UnEquip()
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click, 0);
        colorPieces[selectIndex].equip.gameObject.SetActive(false);
        atEquipData[selectIndex] = 0;
        ShowButton(2);
    }
    /// <summary>
    /// Only ShowButton(0), which OnClickSelectColor calls for slot unLockCount, shows the Buy
    /// button, so selectIndex here is the slot being bought.
    /// </summary>
    private void OnBuy()
    {
        AdvertisementHelper.instance.OnSendRecord("解锁颜色");
        SoundManager.instance.Play(SoundManager.instance.Sound_Click, 0);
        // Incrementing first and then appending a flag keeps atEquipData as long as unLockCount,
        // so OnEquip can write atEquipData[selectIndex].
        unLockCount++;
        atEquipData.Add(1);
        colorPieces[selectIndex].add.gameObject.SetActive(false);
        OnEquip();
        // The price is spent as a negative collect; buying slot 3 subtracts 700 and saves the new
        // total.
        OnGetCollect(-ColorPrice[selectIndex]);
        OpenCloseInteractable(true);
        // The slot after the one just bought is revealed at normal scale.
        if (selectIndex + 1 < colorPieces.Count)
        {
            colorPieces[selectIndex + 1].color.transform.DOScale(Vector3.one, 0.3f).SetAutoKill();
        }
        // Saves the same keys as SaveDataForColor, except the speed.
        List<float> allH = new List<float>();
        List<float> allS = new List<float>();
        for (int i = 0; i < unLockCount; i++)
        {
            Color.RGBToHSV(colorPieces[i].color.color, out float _h, out float _s, out float _v);
            allH.Add(_h);
            allS.Add(_s);
        }
        PlayerPrefsX.SetFloatArray("colorH", allH);
        PlayerPrefsX.SetFloatArray("colorS", allS);
        PlayerPrefs.SetInt("unLockCount", unLockCount);
        PlayerPrefsX.SetIntArray("equip", atEquipData);
    }
    /// <summary>
    /// Example: a price of 700 with 500 collected turns the price red and disables Buy, while 500
    /// with 700 collected leaves it white and enabled.
    /// </summary>
    private void ShowButton(int index, int price = 0)
    {
        for (int i = 0; i < allButtons.Count; i++)
        {
            allButtons[i].gameObject.SetActive(false);
        }
        allButtons[index].gameObject.SetActive(true);

        if (price > myCollectCount)
        {
            textPrice.color = Color.red;
            btnBuy.interactable = false;
        }
        else
        {
            textPrice.color = Color.white;
            btnBuy.interactable = true;
        }
        textPrice.text = price.ToString();
    }
    /// <summary>
    /// Keeps the slot's saturation and value and replaces only the hue, then copies the result onto
    /// the road material's emission color.
    /// </summary>
    private void OnColorHChange(float value)
    {
        if (isChangePiece)
        {
            return;
        }
        SoundManager.instance.Play(SoundManager.instance.levelSelect, 0);
        Color.RGBToHSV(colorPieces[selectIndex].color.color, out float _h, out float _s, out float _v);

        colorPieces[selectIndex].color.color = Color.HSVToRGB(value, _s, _v);
        CreateLevel.instance.myRoadMaterialUp.SetColor("_EmissionColor", Color.HSVToRGB(value, _s, _v));
    }
    /// <summary>
    /// Works like OnColorHChange but replaces the saturation.
    /// </summary>
    private void OnColorSChange(float value)
    {
        if (isChangePiece)
        {
            return;
        }
        SoundManager.instance.Play(SoundManager.instance.levelSelect, 0);
        Color.RGBToHSV(colorPieces[selectIndex].color.color, out float _h, out float _s, out float _v);
        colorPieces[selectIndex].color.color = Color.HSVToRGB(_h, value, _v);
        CreateLevel.instance.myRoadMaterialUp.SetColor("_EmissionColor", Color.HSVToRGB(_h, value, _v));
    }
    /// <summary>
    /// Tweens over 0.5 s. The handlers are muted and screen input is blocked through blackImage
    /// until the last running slider tween completes.
    /// </summary>
    private void OnSliderChange(Slider targetSlider, float targetValue)
    {
        // While blackImage catches raycasts, taps on other slots are blocked until the tweens
        // finish.
        UIManager.instance.blackImage.raycastTarget = true;
        isChangePiece = true;
        // Selecting a slot starts two tweens; the first to finish leaves the count at 1, so the
        // handlers stay muted until the second one finishes.
        changingSliders++;
        DOTween.To(() => targetSlider.value, (value) => { targetSlider.value = value; }, targetValue, 0.5f).SetAutoKill().OnComplete(() => { changingSliders--; isChangePiece = changingSliders > 0; UIManager.instance.blackImage.raycastTarget = isChangePiece; });
    }
    private void LoadDataForColor()
    {
        unLockCount = PlayerPrefs.GetInt("unLockCount", 2);
        List<float> allH = PlayerPrefsX.GetFloatArray("colorH", initColorHs);
        List<float> allS = PlayerPrefsX.GetFloatArray("colorS", initColorSs);
        atEquipData = PlayerPrefsX.GetIntArray("equip", initEquip);
        // Each saved list needs at least unLockCount entries, which holds when all three are saved
        // together, as OnBuy and SaveDataForColor do.
        for (int i = 0; i < unLockCount; i++)
        {
            colorPieces[i].add.gameObject.SetActive(false);
            colorPieces[i].equip.gameObject.SetActive(atEquipData[i] == 1);
            colorPieces[i].color.transform.localScale = Vector3.one;
            // Only hue and saturation are stored, so loaded colors are rebuilt at full value (V =
            // 1).
            colorPieces[i].color.color = Color.HSVToRGB(allH[i], allS[i], 1);
        }
        // The next locked slot is shown with its add icon as the one for sale, and any slots after
        // it stay at scale zero.
        if (unLockCount < colorPieces.Count)
        {
            colorPieces[unLockCount].add.gameObject.SetActive(true);
            colorPieces[unLockCount].equip.gameObject.SetActive(false);
            colorPieces[unLockCount].color.transform.localScale = Vector3.one;
        }
        // The speed is 2.5 on the first run.
        speedSlider.value= PlayerPrefs.GetFloat("colorSpeed", 2.5f);

        ApplyColor(allH, allS);
    }
    public void SetColorInRoad()
    {
        ColorManager.instance.SetAllColor(colorPieces[selectIndex].color.color);
    }
    private void ApplyColor(List<float> colorH, List<float> colorS)
    {
        // Both durations fall as the speed rises; at the default speed of 2.5 they are 6 and 2.
        ColorManager.instance.SetTimeAndRestart(15 / speedSlider.value, 5 / speedSlider.value);
        List<float> matchH = new List<float>();
        List<float> matchS = new List<float>();
        // Only equipped colors go into ColorManager's lists.
        for (int i = 0; i < unLockCount; i++)
        {
            if (atEquipData[i] == 1)
            {
                matchH.Add(colorH[i]);
                matchS.Add(colorS[i]);
            }
        }
        // When nothing is equipped, a single zero entry keeps the lists from being empty.
        ColorManager.instance.colorHs = matchH.Count == 0 ? new List<float>() { 0 } : matchH;
        ColorManager.instance.colorSs = matchS.Count == 0 ? new List<float>() { 0 } : matchS;
        SetColorInRoad();
    }

    /// <summary>
    /// Bound to the OK button in InitShopManager.
    /// </summary>
    private void SaveDataForColor()
    {
        SoundManager.instance.Play(SoundManager.instance.Sound_Click, 0);
        List<float> allH = new List<float>();
        List<float> allS = new List<float>();
        for (int i = 0; i < unLockCount; i++)
        {
            // The value component is dropped here and comes back as 1 on load.
            Color.RGBToHSV(colorPieces[i].color.color, out float _h, out float _s, out float _v);
            allH.Add(_h);
            allS.Add(_s);
        }
        PlayerPrefsX.SetFloatArray("colorH", allH);
        PlayerPrefsX.SetFloatArray("colorS", allS);
        PlayerPrefs.SetInt("unLockCount", unLockCount);
        PlayerPrefsX.SetIntArray("equip", atEquipData);
        PlayerPrefs.SetFloat("colorSpeed",  speedSlider.value);
        ApplyColor(allH, allS);
      
        // The start panel is shown once the shop panel has finished hiding.
        UIManager.instance.HideShopPanel(() => { UIManager.instance.ShowStartPanel(); });
    }

}
