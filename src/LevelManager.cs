/*
 * Tracks the current level in PlayerPrefs and caps it at maxLevel. OnInit sets the cap to 100 and
 * shows a skybox without fading. OnGameSuccess advances the level and records a new highest level
 * in both GameData and PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;

/// <summary>
/// 管理器类，获取 当前地图信息
/// </summary>
public class LevelManager : MonoSingleton<LevelManager>
{
    /// <summary>
    /// 当前关卡
    /// </summary>
    int currLevel;
    /// <summary>
    /// 最大关卡
    /// </summary>
    [HideInInspector]
    public int maxLevel;

    private List<Transform> roadList;

    public int level;
    public int CurrLevel
    {
        get
        {
            // Re-read from PlayerPrefs on every get, defaulting to 1, so the saved value decides
            // the result.
            currLevel = PlayerPrefs.GetInt("CurrLevel", 1);
            return currLevel;
        }
        set
        {
            // Clamps to maxLevel, which is 0 until OnInit runs. Example: 101 is stored as 100.
            if (value >= maxLevel)
            {
                value = maxLevel;
            }
            currLevel = value;
            PlayerPrefs.SetInt("CurrLevel", currLevel);
        }
    }

    public void OnInit()
    {
        maxLevel = 100;
        // Needs CreateLevel's skybox materials to be loaded already.
        CreateLevel.instance.UpdateSkyBox(false);
    }

    public void OnGameStart()
    {

    }


    public void OnGameSuccess()
    {
        // Reads the saved level, adds one and writes it back through the clamp. At level 100 it
        // stays 100.
        CurrLevel += 1;
        if (CurrLevel > GameData.maxLevel)
        {
            GameData.maxLevel = CurrLevel;
            PlayerPrefs.SetInt("maxLevel", CurrLevel);
        }
    }

    CurvySpline GetCurrRoad()
    {
        return roadList[CurrLevel].Find("Road").GetComponent<CurvySpline>();
    }
}
