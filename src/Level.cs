/*
 * Holds an empty Level behaviour, a behaviour that forwards two calls to UIManager, and
 * LevelConfig. LevelConfig holds fixed counts and ranges read by CreateLevel. Its lengths are in
 * spline relative units, from 0 to 1.
 */
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;

public class Level : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
public class LevelAnimationEvent : MonoBehaviour
{
    /// <summary>
    /// Forwards to UIManager to change the level text.
    /// </summary>
    public void changeText()
    {
        UIManager.instance.LevelTextChange();
    }
    public void changeTextComplete()
    {
        UIManager.instance.LevelChangeComplete();
    }
}
public class LevelConfig
{
    //障碍物材质数量
    public static readonly int ObstacleMaterialCount = 3;//障碍物1材质的数量
    //可用障碍物种类
    public static readonly int ObstacleTypeCount = 3;
    //障碍物模型的数量
    public static readonly int ObstacleCount = 64;
    //障碍物模型之间的间隔
    public static float[] ObstacleInterval = new float[] { 0.01f, 0.01f, 0.01f, 0.015f, 0.01f, 0.015f, 0.018f, 0.01f, 0.01f, 0.015f, 0.01f, 0.01f, 0.015f, 0.018f, 0.01f, 0.01f, 0.015f, 0.018f, 0.01f, 0.015f, 0.01f, 0.018f, 0.018f, 0.01f, 0.01f, 0.01f, 0.015f, 0.01f, 0.01f, 0.015f, 0.01f, 0.01f, 0.01f, 0.015f, 0.01f, 0.015f, 0.018f, 0.01f, 0.015f, 0.018f, 0.01f, 0.015f, 0.018f, 0.01f, 0.015f, 0.018f, 0.01f, 0.015f, 0.018f, 0.01f, 0.015f, 0.018f, 0.01f, 0.015f, 0.02f, 0.02f, 0.02f, 0.05f, 0.02f, 0.018f, 0.05f, 0.02f, 0.03f };
    //简单序列出现长度
    public static float minNormalLength = 0.02f;
    public static float maxNormalLength = 0.03f;
    //特殊障碍出现长度
    public static float minSpecialLength = 0.03f;
    public static float maxSpecialLength = 0.04f;
}
