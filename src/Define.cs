/*
 * Declares the game's event IDs and a static GameData class holding flags and values shared by
 * every manager. EventDefine values are cast to int and used as EventSystem keys. GameManager
 * resets and persists several GameData fields between runs.
 */
using UnityEngine;

public enum EventDefine
{
    GAME_START,
    GAME_PAUSE,
    GAME_CONTINUE,
    GAME_LEVELUP,
    GAME_OVER,
    GAME_SUCCESS,
}

public static class GameData
{
    public static bool isStart = false;
    public static bool isPause = false;
    public static bool isRefreshTrig = false;
    public static bool isMaxSpeed = false;
    public static bool isRefreshRoad = false;
    public static bool isInvincible = false;
    public static bool isLeft = false;
    public static bool isRight = false;

    public static float distance;

    public static float startSpeed = 90f;
    public static float startSpeedTargetTime = 9f;
    public static float staySpeed = 10f;
    public static float staySpeedTargetTime = 0.5f;
    /// <summary>
    /// Starts equal to startSpeed; GameManager sets it to 0 when a run ends.
    /// </summary>
    public static float speed = startSpeed;
    public static float sensivity;
    public static float PcAngleSpeed = 2f;
    public static float PhoneAngleSpeed = 15f;
    public static float playerStartPosValue = 0f;

    public static int level = 1;
    public static float maxDistance = 0f;

    /// <summary>
    /// Set to 0 when a run starts and to 1 when a run ends.
    /// </summary>
    public static int speedLevel = 0;
    public static float maxSpeedTime = 0f;
    public static int maxSpeedLevel = 3;
    public static int refreshTrigCount = 1;
    public static int controlType;
    public static int maxLevel = 0;
}
