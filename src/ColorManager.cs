/*
 * Recolours registered materials, images and texts. A repeating timer picks a new palette entry,
 * an HSV pair from colorHs and colorSs at full value. It kills the last cycle's tweens, then
 * starts DOTween tweens that move each material's emission color and each image's color to that
 * target over changeTime seconds. SetAllColor instead writes one color at once to all three lists.
 */
using DG.Tweening;
using Framework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ColorManager : MonoSingleton<ColorManager>
{
    int atColorIndex;
    /// <summary>
    /// Parallel with colorSs: one index selects a hue and saturation pair, so colorSs needs at
    /// least as many entries as colorHs.
    /// </summary>
    [HideInInspector]
    public List<float> colorHs;
    [HideInInspector]
    public List<float> colorSs;
    //改变材料
    private List<Material> MaterialChange = new List<Material>();
    //改变图片
    private List<Image> ImageChange = new List<Image>();
    private List<Text> TextChange = new List<Text>();
    //改变颜色的时间间隔
    float changeIntervalTime = 15f;
    //改变颜色的时间
    float changeTime = 5f;
    [HideInInspector]
    public TimerObject changeTimer;
    List<Tweener> myTweeners = new List<Tweener>();
    public void InitColorManager()
    {
        // The handle is kept so SetTimeAndRestart can restart the same timer with a new interval.
        changeTimer = TimerSystem.Start(TimerToChangeColor, false, 3f, changeIntervalTime);
    }
    /// <summary>
    /// 杀死颜色改变的Tween动画
    /// </summary>
    public void OnTweenrKill()
    {
        for (int j = 0; j < myTweeners.Count; j++)
        {
            myTweeners[j].Kill();
        }
        myTweeners.Clear();
    }
    /// <summary>
    /// 设置改变颜色的时间间隔
    /// </summary>
    /// <param name="interval"></param>
    public void SetTimeAndRestart(float interval, float change)
    {
        atColorIndex = 0;
        changeIntervalTime = interval;
        changeTime = change;
        // Only tweens created after this use the new changeTime; running tweens keep their old
        // duration.
        changeTimer.Restart(-1f, changeIntervalTime);
    }
    /// <summary>
    /// 创建改变材料颜色的Twwen 动画
    /// </summary>
    /// <param name="material"></param>
    void OnChangeMaterialColor(Material material)
    {
        // The getter reads the current _EmissionColor, so each tween starts from wherever the
        // previous one stopped.
        myTweeners.Add(DOTween.To(() => material.GetColor("_EmissionColor"), (value) => { material.SetColor("_EmissionColor", value); }, Color.HSVToRGB(colorHs[atColorIndex], colorSs[atColorIndex], 1f), changeTime).SetAutoKill(true));
    }
    /// <summary>
    /// 创建改变Image的Twewn 动画
    /// </summary>
    /// <param name="image"></param>
    void OnChangeImageColor(Image image)
    {
        myTweeners.Add(DOTween.To(() => image.color, (value) => { image.color = value; }, Color.HSVToRGB(colorHs[atColorIndex], colorSs[atColorIndex], 1f), changeTime).SetAutoKill(true));
    }
    /// <summary>
    /// Texts are written only here, never tweened. Running tweens keep writing their targets, so
    /// call OnTweenrKill first if this color must stick.
    /// </summary>
    public void SetAllColor(Color color)
    {
        for (int i = 0; i < MaterialChange.Count; i++)
        {
            MaterialChange[i].SetColor("_EmissionColor", color);
        }
        for (int i = 0; i < ImageChange.Count; i++)
        {
            ImageChange[i].color = color;
        }
        for (int i = 0; i < TextChange.Count; i++)
        {
            TextChange[i].color = color;
        }
    }
    void TimerToChangeColor(object obj)
    {
        // A draw equal to the current index is bumped by one and wrapped. With 4 colors and
        // atColorIndex 3, a draw of 3 becomes 4, then 0; a draw of 1 stays 1.
        int RandomNumber = UnityEngine.Random.Range(0, colorHs.Count);
        atColorIndex = RandomNumber == atColorIndex ? ++RandomNumber : RandomNumber;
        atColorIndex = atColorIndex == colorHs.Count ? 0 : atColorIndex;
        // Drops the last cycle's tweens, so the list does not grow and no two tweens write one target.
        OnTweenrKill();

        for (int i = 0; i < MaterialChange.Count; i++)
        {
            OnChangeMaterialColor(MaterialChange[i]);
        }
        for (int i = 0; i < ImageChange.Count; i++)
        {
            OnChangeImageColor(ImageChange[i]);
        }


    }
    public void AddMaterial(Material material)
    {
        MaterialChange.Add(material);
    }
    public void AddImage(Image image)
    {
        ImageChange.Add(image);
    }
    public void AddText(Text text)
    {
        TextChange.Add(text);
    }

}
