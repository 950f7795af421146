/*
 * Plays sound effects and music from clips loaded once into a dictionary keyed by the name fields,
 * using pooled SoundObject components parented under the manager. Play returns early when the
 * sound's category is switched off; otherwise it takes an object from the pool, and a timer stops
 * a non-looping clip after its length. The pool callbacks attach OnSoundStop to each object's stop
 * event, which returns the object to the pool. The static callbacks reach the pool through
 * SoundManager.instance.
 */
using Framework;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoSingleton<SoundManager>
{
    private ObjectPool m_SoundPool = new ObjectPool(OnSoundConstruct, OnSoundDestroy, OnSoundEnabled, OnSoundDisabled);
    private Dictionary<string, AudioClip> AllAudioClips = new Dictionary<string, AudioClip>();

    //声音名称
    public readonly string Sound_Click = "click";
    /// <summary>
    /// Each name is a key into AllAudioClips; the dictionary indexer in Play throws
    /// KeyNotFoundException for a name that was never added.
    /// </summary>
    public readonly string levelSelect = "levelSelect";
    public readonly string Speed_Up = "Speed_Up";
    public readonly string Collision_Obs = "collisionObs";
    public readonly string unstoppable = "unstoppable";
    public readonly string passDoor = "passDoor";
    public readonly string levelChange = "levelChange";
    public readonly string collect = "collect";
    public readonly string BGM = "bgm";
    private SoundObject bgmSoundObject;
    public bool isOpenMusic;
    public bool isOpenSound;
    public void InitSoundManager()
    {
        AllAudioClips.Add(Sound_Click, Resources.Load<AudioClip>("Music/click"));
        AllAudioClips.Add(Speed_Up, Resources.Load<AudioClip>("Music/Speed_Up"));
        AllAudioClips.Add(Collision_Obs, Resources.Load<AudioClip>("Music/collisionObs"));
        AllAudioClips.Add(unstoppable, Resources.Load<AudioClip>("Music/unstoppable"));
        AllAudioClips.Add(BGM, Resources.Load<AudioClip>("Music/bgm"));
        AllAudioClips.Add(levelSelect, Resources.Load<AudioClip>("Music/levelSelect"));
        AllAudioClips.Add(passDoor, Resources.Load<AudioClip>("Music/passDoor"));
        AllAudioClips.Add(levelChange, Resources.Load<AudioClip>("Music/levelChange"));
        AllAudioClips.Add(collect, Resources.Load<AudioClip>("Music/collect"));

        // Both flags are on by default, and with music off the BGM is not started.
        isOpenSound = PlayerPrefs.GetInt("isOpenSound", 1) == 1;
        isOpenMusic = PlayerPrefs.GetInt("isOpenMusic", 1) == 1;
        if (isOpenMusic)
        {
            Play(BGM, 1, 0.5f, true);
        }
    }
    /// <summary>
    /// 播放音乐的方法
    /// </summary>
    /// <param name="name">音乐的名字</param>
    /// <param name="type">是音效0，还是音乐1</param>
    /// <param name="loop">是否循环</param>
    public void Play(string name, int type = 0, float volume = 1, bool loop = false)
    {
        //如果是游戏音 且 游戏音没开，退出
        if (type==0&&!isOpenSound)
        {
            return;
        }
        //如果是音乐 且 音乐没开，退出
        if (type == 1 && !isOpenMusic)
        {
            return;
        }


        SoundObject soundObject = SoundManager.instance.m_SoundPool.Get() as SoundObject;
        // Kept so that StopBGM can later stop the looping music.
        if (name==BGM)
        {
            bgmSoundObject = soundObject;
        }
        soundObject.Play(AllAudioClips[name], volume, loop);
        //如果不是循环，计时归回
        if (!loop)
        {
            // Declared before it is assigned so that the callback can stop its own timer after
            // stopping the sound; the delay is the clip's length in seconds.
            TimerObject timerObject = null;
            timerObject = TimerSystem.Start((object obj) => 
            {
                soundObject.Stop(false);
                timerObject.Stop(false);
            }, false, AllAudioClips[name].length);
        }
      
    }
    
    public void StopBGM()
    {
        // Stops the object that Play recorded for the BGM.
        bgmSoundObject.Stop(false);
    }

    private static object OnSoundConstruct()
    {
        // Each pooled sound gets a new empty object under the manager, with a SoundObject added to
        // it.
        GameObject gameObject = new GameObject();

        gameObject.transform.SetParent(SoundManager.instance.transform, false);
        SoundObject soundObject = gameObject.AddComponent<SoundObject>() ;
        return soundObject;
    }

    private static void OnSoundDestroy(object obj)
    {
        SoundObject soundObject = obj as SoundObject;
        soundObject.Stop(true);
    }
    private static void OnSoundEnabled(object obj)
    {
        SoundObject soundObject = obj as SoundObject;
        // Paired with OnSoundDisabled, so a pooled object carries the stop handler only between
        // these two callbacks.
        soundObject.onStopEvent += OnSoundStop;
    }

    private static void OnSoundDisabled(object obj)
    {
        SoundObject soundObject = obj as SoundObject;
        soundObject.onStopEvent -= OnSoundStop;
    }
     private static void OnSoundStop(SoundObject soundObject)
    {
      
        // The finished object goes back to the pool for reuse.
        SoundManager.instance.m_SoundPool.Remove(soundObject);
    }
}
