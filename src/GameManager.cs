/*
 * Central entry point for the game flow. OnInit loads saved values into GameData, initialises the
 * player, level, UI and shop managers, and registers one handler per EventDefine event. OnUpdate
 * drives the player and UI only while a run is started and not paused. The end-of-run handlers
 * save the distance, reset the run state in GameData and notify the other managers.
 */
using Framework;
using UnityEngine;


public class GameManager : MonoSingleton<GameManager>
{
    public void OnInit()
    {
        // The saved maxDistance and distance default to 0; sensitivity defaults to 1.3 and
        // maxLevel to 1.
        GameData.maxDistance = PlayerPrefs.GetFloat("maxDistance");
        GameData.distance = PlayerPrefs.GetFloat("Distance");
        GameData.sensivity = PlayerPrefs.GetFloat("Sensivity", 1.3f);
        GameData.controlType = PlayerPrefs.GetInt("ControlType");
        GameData.maxLevel = PlayerPrefs.GetInt("maxLevel", 1);

        PlayerController.instance.OnInit();
        LevelManager.instance.OnInit();
        UIManager.instance.Init();
        ShopManager.instance.InitShopManager();
        EventSystem.Register((int)EventDefine.GAME_START, OnGameStart);
        EventSystem.Register((int)EventDefine.GAME_LEVELUP, OnGameLevelUp);
        EventSystem.Register((int)EventDefine.GAME_PAUSE, OnGamePause);
        EventSystem.Register((int)EventDefine.GAME_CONTINUE, OnGameContinue);
        EventSystem.Register((int)EventDefine.GAME_OVER, OnGameOver);
        EventSystem.Register((int)EventDefine.GAME_SUCCESS, OnGameSuccess);
    }

    public void OnUpdate()
    {
        if (!GameData.isPause && GameData.isStart)
        {
            PlayerController.instance.OnUpdate();
            UIManager.instance.OnUpdate();
        }
    }

    void OnGameStart(object msg)
    {
        LevelManager.instance.OnGameStart();
        PlayerController.instance.OnGameStart();
        UIManager.instance.currLevel = LevelManager.instance.CurrLevel;
        CreateLevel.instance.TimerToGenerateLevel(LevelManager.instance.CurrLevel);
        GameData.isStart = true;
        GameData.speedLevel = 0;
        GameData.distance = 0;
    }

    void OnGamePause(object msg)
    {
        PlayerController.instance.OnGamePause();
        GameData.isPause = true;
    }

    void OnGameContinue(object msg)
    {
        PlayerController.instance.OnGameContinue();
        GameData.isPause = false;
    }

    void OnGameLevelUp(object msg)
    {
        GameData.level++;
    }

    void OnGameOver(object msg)
    {
        // Runs before distance is zeroed, because it compares the finished run's distance with the
        // saved best.
        SaveMaxDistance();
        PlayerPrefs.SetFloat("Distance", GameData.distance);
        GameData.distance = 0;
        GameData.isStart = false;
        GameData.isPause = false;
        GameData.speedLevel = 1;
        GameData.maxSpeedTime = 0;
        GameData.speed = 0;
        UIManager.instance.OnGameOver();
        PlayerController.instance.OnGameOver();
        AdvertisementHelper.instance.DeathDeal(false);
    }

    void OnGameSuccess(object msg)
    {
        SaveMaxDistance();
        PlayerPrefs.SetFloat("Distance", GameData.distance);
        GameData.distance = 0;
        GameData.isStart = false;
        GameData.isPause = false;
        GameData.speedLevel = 1;
        GameData.maxSpeedTime = 0;
        GameData.speed = 0;
        PlayerController.instance.OnGameSuccess();
        LevelManager.instance.OnGameSuccess();
        UIManager.instance.OnGameSuccess();
        AdvertisementHelper.instance.DeathDeal(true);
    }

    public void OnDestroy()
    {

    }

    void SaveMaxDistance()
    {
        float savedMaxDistance = PlayerPrefs.GetFloat("maxDistance");
        GameData.maxDistance = GameData.distance;
        if (savedMaxDistance < GameData.maxDistance)
        {
            PlayerPrefs.SetFloat("maxDistance", GameData.distance);
            UIManager.instance.SetMaxDistanceText(GameData.maxDistance);
            UIManager.instance.UpdateBestDistanceAnimation();
            PlayerPrefs.Save();
        }
        GameData.maxDistance = PlayerPrefs.GetFloat("maxDistance");
    }

}
