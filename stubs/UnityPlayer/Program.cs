// Stand-in for the Unity player: it builds the scene and the resources the scripts look up (blank art),
// runs the frames, 60 to a second, and takes input commands on standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;
using UnityEngine.UI;

public static class UnityPlayer
{
    const float FrameTime = 1f / 60f;
    // The road is a closed loop this wide, so that a level-1 run lasts about half a minute.
    const float LoopRadius = 3400f;
    const float TubeRadius = 10f;
    // The player and the pieces sit this far from the tube's axis.
    const float WallOffset = 8f;
    const float AheadRange = 300f;
    // A door's trigger: across the whole tube, deep enough that no frame's step jumps it.
    static readonly Vector3 DoorSize = new Vector3(2 * TubeRadius, 2 * TubeRadius, 6);
    static Transform ui;
    static Transform roadContainer;
    static PlayerController player;

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        RegisterResources();
        BuildScene();
        EngineLoop.Frame(FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                break;
            }
        }
        PlayerPrefs.Save();
    }

    static bool Run(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // Whole frames are stepped with the same fixed deltaTime, so "wait 0.5" runs 30
                // frames of 1/60 s each, where a real player's frame time varies from frame to
                // frame.
                int frames = (int)Math.Round(float.Parse(arg) / FrameTime);
                for (int i = 0; i < frames; i++)
                {
                    EngineLoop.Frame(FrameTime);
                }
                break;
            case "click":
                Button button = Find<Button>(arg);
                if (button != null && IsFree(arg))
                {
                    Console.WriteLine(button.Click() ? "clicked " + arg : "not pressed: " + arg + " is inactive or not interactable");
                }
                break;
            case "slide":
                Slider slider = Find<Slider>(arg);
                if (slider != null && IsFree(arg) && IsUsable(slider, arg))
                {
                    slider.value = float.Parse(words[2]);
                    Console.WriteLine(arg + " = " + slider.value);
                }
                break;
            case "toggle":
                Toggle toggle = Find<Toggle>(arg);
                if (toggle != null && IsFree(arg) && IsUsable(toggle, arg))
                {
                    toggle.isOn = words[2] == "on";
                    Console.WriteLine(arg + " is " + (toggle.isOn ? "on" : "off"));
                }
                break;
            case "tilt":
                Input.acceleration = new Vector3(float.Parse(arg), 0, 0);
                break;
            case "touch":
                // Any word but "none" holds button 0, as one touch does under Unity's mouse
                // emulation; with the default 1080 by 1920 screen, "left" puts the pointer at x
                // 270 and anything else at x 810, both at y 960.
                Input.SetMouseButton(0, arg != "none");
                Input.mousePosition = new Vector3(Screen.width * (arg == "left" ? 0.25f : 0.75f), Screen.height / 2f, 0);
                break;
            case "show":
                Show(arg);
                break;
            case "state":
                SplineController controller = player.splineController;
                Console.WriteLine(string.Format("state: level={0} isStart={1} isPause={2} distance={3:f1} maxDistance={4:f1} speedLevel={5} isInvincible={6} crystals={7} speed={8:f1} position={9:f4} turn={10:f0} skybox={11}",
                    LevelManager.instance.CurrLevel, GameData.isStart, GameData.isPause, GameData.distance, GameData.maxDistance, GameData.speedLevel,
                    GameData.isInvincible, ui.Find("CollectData/collectCount").GetComponent<Text>().text, controller.Speed, controller.RelativePosition,
                    player.transform.Find("Model").localEulerAngles.z, Camera.main.GetComponent<Skybox>().material.name));
                break;
            case "ahead":
                Ahead();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static T Find<T>(string path) where T : Component
    {
        Transform target = ui.Find(path);
        T component = target == null ? null : target.GetComponent<T>();
        if (component == null)
        {
            Console.WriteLine("no " + typeof(T).Name + " at " + path);
        }
        return component;
    }

    // A touch lands on the topmost thing under it: an active full-screen graphic that takes raycasts and is drawn
    // later (above PATH, not inside it) covers PATH.
    static bool IsFree(string path)
    {
        Transform target = ui.Find(path);
        Graphic cover = null;
        bool isPassed = false;
        Stack<Transform> nodes = new Stack<Transform>();
        nodes.Push(ui);
        while (nodes.Count > 0)
        {
            Transform node = nodes.Pop();
            if (node == target)
            {
                isPassed = true;
                continue;
            }
            Graphic graphic = node.GetComponent<Graphic>();
            // A graphic counts as a cover only if its sizeDelta equals the whole screen, whereas
            // Unity's GraphicRaycaster tests the touch point against each graphic's rectangle.
            if (isPassed && graphic != null && graphic.raycastTarget && node.gameObject.activeInHierarchy && graphic.rectTransform.sizeDelta == FullScreen())
            {
                cover = graphic;
            }
            for (int i = node.childCount - 1; i >= 0; i--)
            {
                nodes.Push(node.GetChild(i));
            }
        }
        if (cover != null)
        {
            Console.WriteLine("not pressed: " + path + " is covered by " + cover.name);
            return false;
        }
        // Something scaled to nothing has no area on the screen to touch.
        for (Transform node = target; node != null; node = node.parent)
        {
            if (node.localScale == Vector3.zero)
            {
                Console.WriteLine("not pressed: " + path + " has no size on the screen");
                return false;
            }
        }
        // The panels fill the screen, so an element stands at its anchor on the screen plus its anchoredPosition.
        RectTransform rect = (RectTransform)target;
        // Only the anchors' midpoint and anchoredPosition count, not size, pivot or parent
        // offsets: AdsRewardBtn as built, anchored at (1, 0) with position (70, -55), lands at
        // (1150, -55) on a 1080 by 1920 screen and so is off the screen.
        Vector2 point = (rect.anchorMin + rect.anchorMax) * 0.5f;
        point = new Vector2(point.x * Screen.width, point.y * Screen.height) + rect.anchoredPosition;
        if (point.x < 0 || point.x > Screen.width || point.y < 0 || point.y > Screen.height)
        {
            Console.WriteLine("not pressed: " + path + " is off the screen");
            return false;
        }
        return true;
    }

    static Vector2 FullScreen()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    static bool IsUsable(Selectable selectable, string path)
    {
        bool usable = selectable.gameObject.activeInHierarchy && selectable.interactable;
        if (!usable)
        {
            Console.WriteLine("not moved: " + path + " is inactive or not interactable");
        }
        return usable;
    }

    static void Show(string path)
    {
        Transform target = ui.Find(path);
        if (target == null)
        {
            Console.WriteLine("nothing at " + path);
            return;
        }
        string text = path + ": active=" + target.gameObject.activeInHierarchy;
        Graphic graphic = target.GetComponent<Graphic>();
        Text label = target.GetComponent<Text>();
        Slider slider = target.GetComponent<Slider>();
        Toggle toggle = target.GetComponent<Toggle>();
        Selectable selectable = target.GetComponent<Selectable>();
        RectTransform rect = target as RectTransform;
        text += rect != null ? " width=" + rect.sizeDelta.x + " pos=(" + rect.anchoredPosition.x + ", " + rect.anchoredPosition.y + ")" : "";
        text += graphic != null ? " color=" + graphic.color : "";
        text += label != null ? " text=" + label.text : "";
        text += slider != null ? " value=" + slider.value + " max=" + slider.maxValue : "";
        text += toggle != null ? " isOn=" + toggle.isOn : "";
        text += selectable != null ? " interactable=" + selectable.interactable : "";
        Console.WriteLine(text);
    }

    // What the screen would show of the road ahead: each piece's distance and where it stands round the tube.
    static void Ahead()
    {
        SortedList<float, string> pieces = new SortedList<float, string>();
        foreach (Collider collider in roadContainer.GetComponentsInChildren<Collider>())
        {
            Vector3 local = player.transform.InverseTransformPoint(collider.transform.position);
            if (local.z <= 0 || local.z > AheadRange || pieces.ContainsKey(local.z))
            {
                continue;
            }
            string kind = collider.CompareTag(TagConfig.Obstacle) ? "obstacle" : collider.CompareTag(TagConfig.Collect) ? "crystal" : null;
            string where = "";
            if (kind != null)
            {
                // The turn round the tube is read where the piece stands on the road, as the player's is.
                Transform piece = collider.GetComponentInParent<Obstacle>().transform;
                Quaternion roadFrame = Quaternion.LookRotation(piece.forward, player.splineController.Spline.transform.up);
                Vector3 round = Quaternion.Inverse(roadFrame) * (collider.transform.position - piece.position);
                where = " turn " + Mathf.Repeat(Mathf.Atan2(round.x, -round.y) * Mathf.Rad2Deg, 360f).ToString("f0");
            }
            kind = kind ?? (collider.CompareTag(TagConfig.EnterDoor) || collider.CompareTag(TagConfig.ExitDoor) ? collider.tag : "speedDoor");
            pieces.Add(local.z, "ahead: " + kind + " " + local.z.ToString("f0") + where);
        }
        foreach (string piece in pieces.Values)
        {
            Console.WriteLine(piece);
        }
    }

    static GameObject UI(string path, params Type[] components)
    {
        Transform parent = ui;
        foreach (string name in path.Split('/'))
        {
            Transform child = parent.Find(name);
            if (child == null)
            {
                child = new GameObject(name, typeof(RectTransform)).transform;
                child.SetParent(parent, false);
            }
            parent = child;
        }
        foreach (Type component in components)
        {
            parent.gameObject.AddComponent(component);
        }
        return parent.gameObject;
    }

    static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    static Slider UISlider(string path, float min, float max)
    {
        Slider slider = UI(path, typeof(Slider)).GetComponent<Slider>();
        slider.maxValue = max;
        slider.minValue = min;
        return slider;
    }

    static void BuildScene()
    {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.tag = TagConfig.UIManager;
        ui = canvas.transform;
        UI("CurrLevel", typeof(Text), typeof(Animator), typeof(LevelAnimationEvent)).GetComponent<Animator>().SetClip("animation", 1.5f,
            new AnimationEvent { time = 0.5f, functionName = "changeText" }, new AnimationEvent { time = 1.5f, functionName = "changeTextComplete" });
        UI("NewDistanceText/multiple", typeof(Text));
        UI("NewDistanceText", typeof(Text));
        UI("BestDistanceText", typeof(Text));
        for (int i = 0; i < 3; i++)
        {
            UI("MaxSpeed/speed" + i, typeof(Image));
            UI("Unstoppable/image" + i, typeof(Image));
        }
        foreach (string name in new[] { "StartBtn", "LevelBtn", "ShopBtn", "SetBtn" })
        {
            UI("StartPanel/" + name, typeof(Image), typeof(Button));
        }
        UI("StartPanel/Logo", typeof(Image));
        UI("StartPanel/AdsRewardBtn/RewardCount", typeof(Text));
        // In the screen's bottom-right corner, off the screen where the code hides it.
        RectTransform adsReward = UI("StartPanel/AdsRewardBtn", typeof(Button)).GetComponent<RectTransform>();
        adsReward.anchorMin = adsReward.anchorMax = new Vector2(1, 0);
        adsReward.anchoredPosition = new Vector2(70, -55);
        UI("GamePanel/PauseBtn", typeof(Image), typeof(Button));
        UI("GamePanel/LevelSlider/value", typeof(Image));
        UISlider("SetPanel/Slider", 0.5f, 2.5f);
        UI("SetPanel/Gravity", typeof(Image), typeof(Button));
        UI("SetPanel/Touch", typeof(Image), typeof(Button));
        UI("SetPanel/Music", typeof(Toggle));
        UI("SetPanel/Sound", typeof(Toggle));
        UI("SetPanel/okBtn", typeof(Button));
        UI("FirstUsePanel/Gravity", typeof(Button));
        UI("FirstUsePanel/Touch", typeof(Button));
        UI("PausePanel/paused", typeof(Image));
        UI("PausePanel/back", typeof(Text), typeof(Button));
        UI("PausePanel/continue", typeof(Text), typeof(Button));
        UI("AdsPanel/ads", typeof(Image), typeof(Button));
        UI("AdsPanel/backBtn", typeof(Text), typeof(Button));
        UISlider("LevelPanel/LevelSlider", 1, 1).wholeNumbers = true;
        UI("LevelPanel/LevelSlider/maxLevel", typeof(Text));
        UI("LevelPanel/okBtn", typeof(Image), typeof(Button));
        UI("LevelPanel/CurrLevel", typeof(Text));
        UI("CollectData/collectCount", typeof(Text));
        UI("CollectContainer").tag = TagConfig.CollectContainer;
        UISlider("ShopPanel/leftPanel/SpeedSlider", 0.5f, 5f);
        foreach (string name in new[] { "ColorH", "ColorS" })
        {
            UISlider("ShopPanel/leftPanel/" + name, 0, 1);
            UI("ShopPanel/leftPanel/" + name + "/Background", typeof(Image));
            UI("ShopPanel/leftPanel/" + name + "/handle/Image", typeof(Image));
        }
        UI("ShopPanel/leftPanel/State/Buy/collectCount", typeof(Text));
        foreach (string name in new[] { "State/Buy", "State/Unequip", "State/Equip", "BtnOK" })
        {
            UI("ShopPanel/leftPanel/" + name, typeof(Button));
        }
        for (int i = 0; i < 11; i++)
        {
            string piece = "ShopPanel/rightPanel/piece" + i;
            UI(piece, typeof(Image));
            UI(piece + "/add", typeof(Image));
            UI(piece + "/equip", typeof(Image));
            UI(piece + "/button", typeof(Button));
        }
        // Full-screen covers, on top of what comes before them.
        foreach (string cover in new[] { "FirstUsePanel", "AdsPanel", "blackImage" })
        {
            UI(cover, typeof(Image)).GetComponent<RectTransform>().sizeDelta = FullScreen();
        }
        ui.Find("SetPanel").localScale = Vector3.zero;
        ui.Find("ShopPanel").localScale = Vector3.zero;
        foreach (string panel in new[] { "GamePanel", "SetPanel", "FirstUsePanel", "PausePanel", "LevelPanel", "AdsPanel", "ShopPanel" })
        {
            ui.Find(panel).gameObject.SetActive(false);
        }

        GameObject road = new GameObject("Road");
        road.tag = TagConfig.Road;
        CurvySpline spline = road.AddComponent<CurvySpline>();
        spline.Closed = true;
        // The road is a flat circle of 128 control points at 3400 from the origin, about 21,360
        // units round, in place of an authored track.
        Vector3[] points = new Vector3[128];
        for (int i = 0; i < points.Length; i++)
        {
            float a = i * 2 * Mathf.PI / points.Length;
            points[i] = new Vector3(LoopRadius * Mathf.Cos(a), 0, LoopRadius * Mathf.Sin(a));
        }
        spline.SetControlPoints(points);
        GameObject roadMeshs = new GameObject("RoadMeshs");
        roadMeshs.tag = TagConfig.RoadMeshs;
        Child(roadMeshs.transform, "mesh0", Vector3.zero).AddComponent<MeshRenderer>();
        Child(roadMeshs.transform, "mesh1", Vector3.zero).AddComponent<MeshRenderer>();
        GameObject container = new GameObject("RoadContainer");
        container.tag = TagConfig.RoadContainer;
        roadContainer = container.transform;
        foreach (string name in new[] { TagConfig.EnterDoor, TagConfig.ExitDoor })
        {
            GameObject door = Child(roadContainer, name, Vector3.zero);
            door.tag = name;
            door.AddComponent<SplineController>().Spline = spline;
            AddTrigger<BoxCollider>(door).size = DoorSize;
        }
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<Skybox>();

        GameObject playerObject = new GameObject("Player");
        SplineController playerSpline = playerObject.AddComponent<SplineController>();
        playerSpline.Spline = spline;
        playerSpline.RelativePosition = 0;
        playerObject.AddComponent<Rigidbody>().isKinematic = true;
        player = playerObject.AddComponent<PlayerController>();
        GameObject model = Child(playerObject.transform, "Model", Vector3.zero);
        AddTrigger<SphereCollider>(Child(model.transform, "Body", new Vector3(0, -WallOffset, 0))).radius = 1.5f;

        new GameObject("GameRoot").AddComponent<GameRoot>();
    }

    static T AddTrigger<T>(GameObject target) where T : Collider
    {
        T collider = target.AddComponent<T>();
        collider.isTrigger = true;
        return collider;
    }

    static void RegisterResources()
    {
        for (int i = -2; i < LevelConfig.ObstacleCount; i++)
        {
            GameObject prefab = new GameObject("Obstacle" + i);
            prefab.AddComponent<Obstacle>().modelType = i < 0 ? i : i % LevelConfig.ObstacleTypeCount;
            GameObject piece;
            if (i == -2)
            {
                // A speed door across the whole tube.
                piece = Child(prefab.transform, "door", Vector3.zero);
                AddTrigger<BoxCollider>(piece).size = DoorSize;
            }
            else if (i == -1)
            {
                piece = Child(prefab.transform, "crystal", new Vector3(0, -WallOffset, 0));
                piece.tag = TagConfig.Collect;
                AddTrigger<SphereCollider>(piece).radius = 1f;
            }
            else if (i == 0)
            {
                // A yellow marker on the last stretch: nothing to hit.
                piece = Child(prefab.transform, "marker", new Vector3(0, -WallOffset, 0));
            }
            else
            {
                // One blocker on one side of the tube, each model turned its own way.
                prefab.transform.localRotation = Quaternion.AngleAxis(i * 47 % 360, Vector3.forward);
                piece = Child(prefab.transform, "blocker", new Vector3(0, -WallOffset, 0));
                piece.tag = TagConfig.Obstacle;
                AddTrigger<BoxCollider>(piece).size = new Vector3(4, 4, 2);
            }
            piece.AddComponent<MeshRenderer>();
            Resources.Register("Obstacles/Objects/" + i, prefab);
        }
        for (int i = 0; i < LevelConfig.ObstacleTypeCount; i++)
        {
            for (int j = 0; j < LevelConfig.ObstacleMaterialCount; j++)
            {
                Resources.Register("Obstacles/MaterialType" + i + "/" + j, new Material("obstacle" + i + "_" + j));
            }
        }
        foreach (string name in new[] { "myRoadMaterialUp", "myRoadMaterialDown", "skybox0", "skybox1", "skybox2", "skybox3", "Door" })
        {
            Resources.Register("Materials/" + name, new Material(name));
        }
        string[] clips = { "click", "Speed_Up", "collisionObs", "unstoppable", "bgm", "levelSelect", "passDoor", "levelChange", "collect" };
        // Each clip is mono at 44100 samples a second with a fixed length, so bgm's 90 s makes
        // 3,969,000 samples.
        float[] lengths = { 0.2f, 1f, 0.6f, 1.5f, 90f, 0.1f, 0.8f, 1f, 0.3f };
        for (int i = 0; i < clips.Length; i++)
        {
            Resources.Register("Music/" + clips[i], AudioClip.Create(clips[i], (int)(lengths[i] * 44100), 1, 44100, false));
        }
        GameObject addCollect = new GameObject("addCollect", typeof(RectTransform));
        addCollect.AddComponent<Text>();
        addCollect.AddComponent<AddCollect>();
        Resources.Register("addCollect", addCollect);
    }
}
