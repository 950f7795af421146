/*
 * Builds each level along a Curvy spline whose positions run from 0 to 1 and wrap. Init loads one
 * object pool per obstacle ID, the obstacle, road, door and skybox materials, and starts a skybox
 * timer. TimerToGenerateLevel first plans the whole layout as a list of ObstacleData: alternating
 * runs of plain obstacles and rotating special ones, then a gap closed by the exit door. A 0.2
 * second timer then spawns one planned entry per tick from the pools. ClearLevel returns every
 * spawned obstacle to its pool. UpdateSkyBox swaps skybox materials with an exposure fade.
 */
using DG.Tweening;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using Framework;
using System.Collections.Generic;
using UnityEngine;

public class CreateLevel : MonoSingleton<CreateLevel>
{
    CurvySpline myCurvySpline;
    /// <summary>
    /// 对象池系统
    /// </summary>
    private Dictionary<int, ObjectPool> ObstaclePool = new Dictionary<int, ObjectPool>();
    /// <summary>
    /// 每次创建的障碍物
    /// </summary>
    private List<Obstacle> obstacles = new List<Obstacle>();
    /// <summary>
    /// 加载的材质字典
    /// </summary>
    Dictionary<int, List<Material>> ObstacleMaterial = new Dictionary<int, List<Material>>();
    /// <summary>
    /// SkyBox天空球材质
    /// </summary>
    List<Material> SkyBoxMaterial = new List<Material>();
    MeshRenderer[] RoadMeshs;

    //可用模型ID
    int[] useObstacle;
    //可用的特殊的模型ID
    int[] useSpecial;
    //全局skybox
    Skybox mySkybox;
    readonly float skyboxTime = 20f;
    [HideInInspector]
    /// <summary>
    /// 目前使用天空球的索引
    /// </summary>
    public int materialIndex;
    TimerObject CreateTimer;
    Transform RoadContainer;
    /// <summary>
    /// 障碍物的数据，先在list里面进行数据的排序，最后生成出来
    /// </summary>
    private List<ObstacleData> obstacleDatas = new List<ObstacleData>();
    private List<DoorData> doorData = new List<DoorData>();
    [HideInInspector]
    public Material myRoadMaterialUp;
    SplineController enterDoor;
    SplineController exitDoor;
    [HideInInspector]
    public TimerObject skyBoxTimer;
    /// <summary>
    /// 创建后面大门所需的信息
    /// </summary>
    private struct DoorData
    {
        public float point;
        public float angle;
    }
    private struct ObstacleData
    {
        public int poolID;
        public int materialType;
        public float point;
        public float angle;
    }
    public void InitCreateObstacle()
    {
        myCurvySpline = GameObject.FindGameObjectWithTag(TagConfig.Road).GetComponent<CurvySpline>();
        RoadContainer = GameObject.FindGameObjectWithTag(TagConfig.RoadContainer).transform;
        //创建额外的大门
        for (int i = -2; i < LevelConfig.ObstacleCount; i++)
        {
            // Declared inside the loop, so each factory lambda captures its own path.
            string Path = "Obstacles/Objects/" + i;
            ObjectPool obstaclePool = new ObjectPool(() =>
            {
                var obstacle = GameObject.Instantiate(Resources.Load(Path)) as GameObject;
                return obstacle.GetComponent<Obstacle>();
            }, null, OnObstacleEnabled, OnObstacleDisabled);
            ObstaclePool.Add(i, obstaclePool);
        }
        //加载障碍物材质
        for (int i = 0; i < LevelConfig.ObstacleTypeCount; i++)
        {
            string Path = "Obstacles/MaterialType" + i;
            List<Material> materialsList = new List<Material>();
            for (int j = 0; j < LevelConfig.ObstacleMaterialCount; j++)
            {
                var material = Resources.Load<Material>(Path + "/" + j);
                materialsList.Add(material);
                // These are shared material assets. ColorManager's tweens change them for every
                // obstacle that uses them.
                ColorManager.instance.AddMaterial(material);
            }
            ObstacleMaterial.Add(i, materialsList);
        }
        myRoadMaterialUp = Resources.Load<Material>("Materials/myRoadMaterialUp");
        Material myRoadMaterialDown = Resources.Load<Material>("Materials/myRoadMaterialDown");
        ColorManager.instance.AddMaterial(myRoadMaterialUp);
        RoadMeshs = GameObject.FindGameObjectWithTag(TagConfig.RoadMeshs).GetComponentsInChildren<MeshRenderer>();
        TimerSystem.Start((a) =>
        {
            for (int i = 0; i < RoadMeshs.Length; i++)
            {
                // Down is slot 0 and up is slot 1. Only the up material is registered with
                // ColorManager, so only that slot changes color.
                RoadMeshs[i].materials = new Material[] { myRoadMaterialDown, myRoadMaterialUp };
            }
        }, false, 0.1f);
        for (int i = 0; i < 4; i++)
        {
            string Path = "Materials/skybox" + i;
            SkyBoxMaterial.Add(Resources.Load<Material>(Path));
            // The loaded assets start at zero exposure. UpdateSkyBox fades the chosen one up to 1.
            SkyBoxMaterial[i].SetFloat("_Exposure", 0);
        }
        mySkybox = Camera.main.GetComponent<Skybox>();
        Material DoorMaterial = Resources.Load<Material>("Materials/Door");
        ColorManager.instance.AddMaterial(DoorMaterial);

        enterDoor = RoadContainer.Find(TagConfig.EnterDoor).GetComponent<SplineController>();
        exitDoor = RoadContainer.Find(TagConfig.ExitDoor).GetComponent<SplineController>();
        // UpdateSkyBox is scheduled with skyboxTime for both time arguments and -1 as the last.
        skyBoxTimer = TimerSystem.Start(a =>
        {
            UpdateSkyBox();
        }, false, skyboxTime, skyboxTime, -1);
    }
    void OnObstacleEnabled(object obj)
    {
        (obj as Obstacle).gameObject.SetActive(true);
    }
    void OnObstacleDisabled(object obj)
    {
        var go = (obj as Obstacle).gameObject;
        go.SetActive(false);
        // Resets the position so a reused instance does not start where it was last placed.
        go.transform.position = Vector3.zero;
    }
    public void ClearLevel()
    {
        // Each obstacle goes back to the pool its poolID names, so poolID must still match the
        // pool it came from.
        for (int i = 0; i < obstacles.Count; i++)
        {
            ObstaclePool[obstacles[i].poolID].Remove(obstacles[i]);
        }
        obstacles.Clear();
        // CreateTimer is only assigned in TimerToGenerateLevel, so a level must have been
        // generated before this is called.
        CreateTimer.Stop();
    }

    /// <summary>
    /// 按照难度区分可用障碍物
    /// </summary>
    void UpdateUseObstacle(int currLevel)
    {
        // Levels are grouped in tens: level 23 gives 2 and the third pair of lists. Level 80 and
        // above use the final else. Repeated IDs in an array make those IDs more likely to be
        // drawn.
        int number = currLevel / 10;
        if (number < 1)
        {
            // Normal IDs also index LevelConfig.ObstacleInterval at ID - 1, so they must lie
            // between 1 and 63. Special IDs are only used as pool keys.
            useObstacle = new int[] { 1, 2, 3, 5, 7, 8, 9, 11, 15, 16, 21, 25, 32, 35, 36 };
            useSpecial = new int[] { 3, 5, 7, 9, 12, 24, 26, 21, 36 };
        }
        else if (number < 2)// 10 < 20
        {
            useObstacle = new int[] { 3, 5, 7, 9, 12, 14, 16, 17, 18, 19, 21, 24, 26,33,36 };
            useSpecial = new int[] { 3, 5, 7, 9, 12,14, 16,18,19, 21, 24, 26, 21, 36, 48 };
        }
        else if(number< 3)
        {
            useObstacle = new int[] { 3, 3, 5, 5, 7, 9, 12, 14, 16, 17, 18, 19, 21, 24, 26, 33, 36, 36, 39, 42, 45,49,51, 54, 57,59 };
            useSpecial = new int[] { 7,9,12,14,16,18,19,21,24,26,45,48,51,54};
        }
        else if(number<4)
        {
            useObstacle = new int[] { 4,4,6, 6, 7, 9, 12, 14, 16, 17,18, 19,21, 24, 26, 28,29,30,31,33,37,37, 39,42,45,49, 51, 54 };
            useSpecial = new int[] { 7, 9, 12,14,16,18, 19, 21, 24, 26,33, 42, 45, 48,51,54,57,60 };
        }
        else if(number<5)
        {
            useObstacle = new int[] { 4, 4, 6, 6, 7, 9,10, 12, 14, 16, 17, 18, 19, 21, 24, 26, 27,28,29,30, 31, 33, 37, 37, 39,40, 42,43, 45,46, 48,49, 51,52, 54,55 };
            useSpecial = new int[] { 4,4,6,6, 7, 9, 12, 14, 16, 18, 19, 24, 26, 37, 37, 39, 42, 45, 48, 49,51, 54, 57, 58,60,61 };
        }
        else if(number<6)
        {
            useObstacle = new int[] { 4, 4, 6, 6, 7,10, 12,13, 14, 17, 18, 19,21,22, 24,27, 28, 29, 30, 31,33, 37, 37,39,40,43,46,49,52,55,57,57,60,60};
            useSpecial = new int[] { 4,4, 6, 6, 7, 9,13, 14,17,18, 19,22,24, 27, 33, 37, 37, 40,43,46,49,52 ,55,57,58,60,61 };
        }
        else if(number<7)
        {
            useObstacle = new int[] { 4, 4, 6, 6, 7, 10, 12,13, 14, 17, 18, 19, 21,22, 24, 27, 28, 29, 30, 31,33, 34, 37, 37,40,43,46,49,52,55,57,57,60,60 };
            useSpecial = new int[] { 4,4, 6, 6, 7, 9, 12, 14,17,18, 19,22,24, 27, 33, 37, 37, 40,43,46,49,52,55,57,58,60,61 };
        }
        else if(number<8)
        {
            useObstacle = new int[] { 4,4,4, 6,6,6, 7,7, 10, 12,13, 14,16, 17, 18,18, 19,21, 22, 24,24, 26,27,31, 28, 29,31,34,30, 37, 37, 37, 40,40,43,43,46,46,49,49,52,52,55,57,57,60,60,63};
            useSpecial = new int[] { 3,5, 4,4,4, 6,6,6, 7, 9, 12, 13, 14, 16, 17, 18, 37, 37, 37, 19, 22, 24, 27, 36, 39, 40,40,43,43,45,46,46,49,49,52,52,55,57,58,60,61};
        }
        else
        {
            useObstacle = new int[] { 4,4,4, 6,6,6, 7,7, 10, 12,13, 14,16, 17, 18,18, 19,20,21, 22, 23, 24,24, 26,27,31, 28, 29,31,34,30, 37, 37, 37, 40,40,43,43,46,46,49,49,52,52,55,57,57,60,60,63};
            useSpecial = new int[] { 4,4,4, 6,6,6, 7, 13, 14,17,18,20,22, 24, 27, 34,37, 37, 37, 39, 40,40,43,43,46,46,49,49,52,52,55,57,58,60,61,63};
        }
    }
    /// <summary>
    /// 产生时间节点，间隔创建障碍物，反应时间
    /// </summary>
    /// <param name="level">按照level来情形障碍物</param>
    public void TimerToGenerateLevel(int level)
    {
        obstacleDatas.Clear();
        doorData.Clear();
        //最大的路程
        float maxRoad = 0.08f + level * 0.004f;
        //当前的路程
        float currValue = 0f;
        //入口处门到障碍物的距离
        float DoorLength = 0.005f;
        //出口处门到障碍物的距离
        float SecondDoorLength = 0.02f;
        //第二个门到障碍物的长度
        float SecondDoorValue = 0f;

        float RotatePointSpeed = 0.0005f;
        float playPoint = PlayerController.instance.splineController.RelativePosition;
        // The player keeps the whole layout length, this run plus both door gaps, for its progress.
        PlayerController.instance.SetInitPosition(maxRoad + DoorLength + SecondDoorLength);
        UpdateUseObstacle(level);
        int SpecialType = useSpecial[Random.Range(0, useSpecial.Length)];
        int ObstacleIndex = useObstacle[Random.Range(0, useObstacle.Length)];
        int MaterialType = Random.Range(0, LevelConfig.ObstacleMaterialCount);

        //记录所有的角度
        float RotateValue = 0;

        int randomCount = Random.Range(2, 6);
        float specialLength = 0f;
        float specialMaxLength = Random.Range(LevelConfig.minSpecialLength, LevelConfig.maxSpecialLength);
        float specialTime = 0;
        float changeTimeValue = specialMaxLength / randomCount;

        float normalLength = 0f;
        float normalMaxLength = Random.Range(LevelConfig.minNormalLength, LevelConfig.maxNormalLength);

        // The first planned entry sits DoorLength ahead of the player's current spline position.
        // This offset is not counted in currValue.
        float atPointValue = playPoint + DoorLength;
        // Random.Range with ints excludes the upper bound, so this draws 1 or 2, giving an even
        // chance of turning either way.
        int RotateRandom = Random.Range(1, 3) == 1 ? 1 : -1;
        bool isNormalRunDone = false;
        bool isSpecialRun = false;

        

        // Capped at 3. Level 10 gives 1.25, and level 80 or higher gives 3.
        float forwordSpeed = 1f + level * 0.025f > 3f ? 3f : 1f + level * 0.025f;
        // The limit is checked only at the top, so the last step may carry currValue a little past
        // maxRoad.
        while (currValue < maxRoad)
        {
            if (isSpecialRun)
            {
                // Level clamped to 15..40: level 10 turns 15 per entry, level 60 turns 40. The
                // turn accumulates in RotateValue, so the special pieces form a twisting sequence.
                float turnStep = level < 15 ? 15 : level > 40 ? 40 : level;
                RotateValue += turnStep * RotateRandom;

                ObstacleData obstacleData = new ObstacleData();
                obstacleData.poolID = SpecialType;
                obstacleData.point = atPointValue;
                obstacleData.angle = RotateValue;
                //不随机
                obstacleData.materialType = MaterialType;
                obstacleDatas.Add(obstacleData);
                //下一个障碍的出现点
                float specialStep = RotatePointSpeed * 2.6f;
                atPointValue += specialStep;
                atPointValue = atPointValue > 1f ? atPointValue - 1f : atPointValue;
                specialLength += specialStep;
                currValue += specialStep;
                specialTime += specialStep;
                // The turn direction flips every changeTimeValue. With specialMaxLength 0.035 and
                // randomCount 3, the limit is about 0.0117, crossed on the 9th step (0.0117).
                if (specialTime > changeTimeValue)
                {
                    specialTime = 0f;
                    RotateRandom *= -1;
                }
                if (specialLength > specialMaxLength)
                {
                    specialLength = 0f;
                    randomCount = Random.Range(2, 6);
                    specialMaxLength = Random.Range(LevelConfig.minSpecialLength, LevelConfig.maxSpecialLength);
                    changeTimeValue = specialMaxLength / randomCount;
                    //获取随机的障碍物种类
                    SpecialType = useSpecial[Random.Range(0, useSpecial.Length)];
                    isSpecialRun = false;
                }
            }
            else
            {
                // The gap depends on the obstacle and shrinks with speed. An interval of 0.01 at
                // level 10 gives 0.01 / 1.25 × 0.3 = 0.0024.
                float value = LevelConfig.ObstacleInterval[ObstacleIndex - 1] / forwordSpeed * 0.3f;
                var obstacle = new ObstacleData();
                obstacle.poolID = ObstacleIndex;
                obstacle.point = atPointValue;
                //小障碍正常摆放，无角度
                obstacle.angle = -1;
                //生成门相关
                obstacle.poolID = Random.Range(1, 11) == 1 ? -2 : obstacle.poolID;
                obstacleDatas.Add(obstacle);
                atPointValue += value;
                atPointValue = atPointValue > 1f ? atPointValue - 1f : atPointValue;
                normalLength += value;
                currValue += value;
                // When a normal run is long enough, the obstacle type, material and next run
                // length are redrawn before choosing what follows.
                if (normalLength > normalMaxLength)
                {
                    MaterialType = Random.Range(0, LevelConfig.ObstacleMaterialCount);
                    //获取随机的障碍物种类
                    ObstacleIndex = useObstacle[Random.Range(0, useObstacle.Length)];

                    normalMaxLength = Random.Range(LevelConfig.minNormalLength, LevelConfig.maxNormalLength);
                    normalLength = 0f;
                    // Random.Range(0, 1) always returns 0, so every second normal run is followed by
                    // a special run.
                    if (isNormalRunDone || Random.Range(0, 1) == 1)
                    {
                        isSpecialRun = true;
                        isNormalRunDone = false;
                    }
                    else
                    {
                        isSpecialRun = false;
                        isNormalRunDone = true;
                    }
                }


            }


        }
        //最后的大门生成的位置
        enterDoor.RelativePosition = atPointValue;
        //创建第2个时候前面的间隙生成
        float collectAngle = 0f;
        int stepCount = 0;
        // The gap advances 0.0005 per step up to 0.02, so about 40 steps. Each step adds a pool-0
        // piece at the last special angle. Every even step also adds, at the same point and just
        // before it, a pool -1 piece at angle 0.
        while (SecondDoorValue < SecondDoorLength)
        {
            SecondDoorValue += RotatePointSpeed;
            atPointValue += RotatePointSpeed;
            atPointValue = atPointValue > 1f ? atPointValue - 1f : atPointValue;
            var finaldoor = new ObstacleData();
            finaldoor.poolID = 0;
            finaldoor.point = atPointValue;
            finaldoor.angle = RotateValue;

            if (stepCount % 2 == 0)
            {
                obstacleDatas.Add(new ObstacleData { poolID = -1, point = atPointValue, angle = collectAngle });
            }
            stepCount++;
            obstacleDatas.Add(finaldoor);
        }
        // Placed just past the last gap piece. Unlike the other positions, this sum is not
        // wrapped.
        exitDoor.RelativePosition = atPointValue + 0.001f;
        int spawnIndex = 0;
        // The plan always holds entries, because both loops run at least once. Each tick spawns
        // the entry at spawnIndex, which the lambda captures, and the timer stops after the last
        // entry.
        CreateTimer = TimerSystem.Start(a =>
        {
            CreateObstacle(obstacleDatas[spawnIndex].poolID, obstacleDatas[spawnIndex].materialType, obstacleDatas[spawnIndex].point, obstacleDatas[spawnIndex].angle);
            spawnIndex++;
            if (spawnIndex == obstacleDatas.Count)
            {
                CreateTimer.Stop();
            }
        }, false, 0f, 0.2f);
    }
    void CreateObstacle(int poolID, int materialType, float point, float angle = -1f)
    {
        Obstacle obstacle = ObstaclePool[poolID].Get() as Obstacle;
        // The branch follows the prefab's modelType, not the pool ID. A non-negative modelType
        // selects an obstacle material list, so it must be below LevelConfig.ObstacleTypeCount.
        if (obstacle.modelType >= 0)
        {
            obstacle.InitObstacle(myCurvySpline, ObstacleMaterial[obstacle.modelType][materialType], point, poolID, RoadContainer, angle);
        }
        else
        {
            obstacle.InitDoorOrCollect(myCurvySpline, point, poolID, RoadContainer, angle);
        }
        obstacles.Add(obstacle);
    }
    /// <summary>
    /// 更新天空球材质
    /// </summary>
    /// <param name="isFade"></param>
    public void UpdateSkyBox(bool isFade = true)
    {
        // Same no-repeat pick as the color palette. With 4 skyboxes and materialIndex 3, a draw of
        // 3 becomes 4 and wraps to 0. Since materialIndex starts at 0, the first pick avoids
        // skybox 0.
        int tempRandom = Random.Range(0, SkyBoxMaterial.Count);
        tempRandom = tempRandom == materialIndex ? ++tempRandom : tempRandom;
        materialIndex = tempRandom == SkyBoxMaterial.Count ? 0 : tempRandom;
        if (isFade)
        {
            // Fades the current material to exposure 0 over 2 seconds, swaps materials, then fades
            // the new one to 1 over 2 seconds. The old asset is left at 0, ready to be faded in
            // again later.
            var tween = DOTween.To(() => { return mySkybox.material.GetFloat("_Exposure"); }, (value) => { mySkybox.material.SetFloat("_Exposure", value); }, 0, 2).SetAutoKill();
            tween.OnComplete(() =>
            {
                mySkybox.material = SkyBoxMaterial[materialIndex];
                DOTween.To(() => { return mySkybox.material.GetFloat("_Exposure"); }, (value) => { mySkybox.material.SetFloat("_Exposure", value); }, 1, 2).SetAutoKill();
            });
        }
        else
        {
            mySkybox.material = SkyBoxMaterial[materialIndex];
            mySkybox.material.SetFloat("_Exposure", 1);
        }
    }
}
