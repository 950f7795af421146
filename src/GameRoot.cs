using Framework;
using UnityEngine;

/// <summary>
/// The script in the scene that starts the game and drives it every frame.
/// </summary>
public class GameRoot : MonoBehaviour
{
    void Start()
    {
        SoundManager.instance.InitSoundManager();
        ColorManager.instance.InitColorManager();
        CreateLevel.instance.InitCreateObstacle();
        GameManager.instance.OnInit();
    }

    void Update()
    {
        TimerSystem.Update(Time.deltaTime);
        GameManager.instance.OnUpdate();
    }
}
