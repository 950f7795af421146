/*
 * Runs the player along the road and turns its model round the road's axis, by tilt or by holding
 * either half of the screen, with every speed change tweened through ChangeSpeed. Trigger hits
 * decide the run: an obstacle crashes it unless the player is invincible, a crystal adds to the
 * shop, speed doors raise the speed up to a timed unstoppable spell, and the exit door broadcasts
 * success. A crash may offer an ad, whose callbacks revive or end the run.
 */
using DG.Tweening;
using FluffyUnderware.Curvy.Controllers;
using Framework;
using UnityEngine;

/// <summary>
/// The player's run: it rides the road on its SplineController and steers its model round the road's axis.
/// </summary>
public class PlayerController : MonoSingleton<PlayerController>
{
    [HideInInspector]
    public SplineController splineController;
    //转向的模型
    private Transform model;
    private float turnAngle;
    //每次加速增加的速度
    private readonly float speedStep = 20f;
    private readonly float speedStepTime = 0.5f;
    //无敌冲刺持续的时间
    private readonly float unstoppableTime = 6f;
    //冲刺结束前闪烁的时间
    private readonly float unstoppableBlinkTime = 1.8f;
    /// <summary>
    /// The single speed tween in flight; ChangeSpeed kills it before starting another, so two
    /// tweens never drive Speed at once.
    /// </summary>
    private Tweener speedTweener;
    private float pauseSpeed;
    private float runLength;
    private float startPoint;
    private bool isReviveUsed;
    /// <summary>
    /// Set by a crash until revive or game over; it blocks steering, trigger hits and the reset
    /// speed tween.
    /// </summary>
    private bool isCrashed;

    public void OnInit()
    {
        splineController = GetComponent<SplineController>();
        model = transform.Find("Model");
        splineController.Speed = GameData.staySpeed;
    }

    public void OnGameStart()
    {
        SetTurn(0);
        isReviveUsed = false;
        isCrashed = false;
        ChangeSpeed(GameData.startSpeed, GameData.startSpeedTargetTime);
    }

    /// <summary>
    /// Keeps the length of the run laid out from the player's point to the exit door.
    /// </summary>
    public void SetInitPosition(float length)
    {
        runLength = length;
        startPoint = splineController.RelativePosition;
    }

    public float ReturnLevelPercent()
    {
        // Repeat wraps past the loop's end: start 0.9 and position 0.1 give 0.2 covered, and a
        // runLength of 0.4 makes that 0.5.
        float covered = Mathf.Repeat(splineController.RelativePosition - startPoint, 1f);
        return Mathf.Clamp01(covered / runLength);
    }

    public void OnUpdate()
    {
        if (isCrashed)
        {
            return;
        }
        // 1:重力感应     2:触碰左右
        if (GameData.controlType == 1)
        {
            // Tilt adds to the current angle on each frame, so a held tilt keeps the model
            // turning.
            SetTurn(turnAngle + Input.acceleration.x * GameData.PhoneAngleSpeed * GameData.sensivity);
        }
        else if (GameData.controlType == 2)
        {
            bool isHeld = Input.GetMouseButton(0);
            // A hold on the left half steers left (-1), a hold anywhere else steers right (+1),
            // and no hold gives 0.
            GameData.isLeft = isHeld && Input.mousePosition.x < Screen.width / 2f;
            GameData.isRight = isHeld && !GameData.isLeft;
            float direction = (GameData.isRight ? 1 : 0) - (GameData.isLeft ? 1 : 0);
            SetTurn(turnAngle + direction * GameData.PcAngleSpeed * GameData.sensivity);
        }
        if (GameData.isMaxSpeed)
        {
            float blinkAt = unstoppableTime - unstoppableBlinkTime;
            // This is read before this frame's time is added, so the blink starts once, on the
            // frame that crosses 4.2 s (6 - 1.8).
            bool isBeforeBlink = GameData.maxSpeedTime < blinkAt;
            GameData.maxSpeedTime += Time.deltaTime;
            if (isBeforeBlink && GameData.maxSpeedTime >= blinkAt)
            {
                UIManager.instance.OnFadeUnstoppableImages();
            }
            if (GameData.maxSpeedTime >= unstoppableTime)
            {
                UIManager.instance.HideUnstoppable();
                UIManager.instance.HideMaxSpeedUI();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!GameData.isStart || isCrashed)
        {
            return;
        }
        // The collider may sit on a child of the piece, so the Obstacle is sought up the parent
        // chain, giving null when there is none.
        Obstacle obstacle = other.GetComponentInParent<Obstacle>();
        if (other.CompareTag(TagConfig.Obstacle))
        {
            SoundManager.instance.Play(SoundManager.instance.Collision_Obs);
            if (GameData.isInvincible)
            {
                obstacle.gameObject.SetActive(false);
                return;
            }
            isCrashed = true;
            StopSpeed();
            UIManager.instance.Shine();
            // The ad is offered only when one is cached and this run has not revived yet;
            // otherwise the run fails at once.
            if (AdvertisementHelper.instance.isCache && !isReviveUsed)
            {
                UIManager.instance.ShowAdsPanel();
            }
            else
            {
                FailDealWith();
            }
        }
        else if (other.CompareTag(TagConfig.Collect))
        {
            ShopManager.instance.OnGetCollect(1);
            SoundManager.instance.Play(SoundManager.instance.collect);
            obstacle.gameObject.SetActive(false);
        }
        else if (obstacle != null && obstacle.poolID == -2)
        {
            // Speed doors are known by poolID -2 rather than by a tag; at the top level, further
            // doors change nothing.
            if (GameData.speedLevel >= GameData.maxSpeedLevel)
            {
                return;
            }
            GameData.speedLevel++;
            // With startSpeed 30 at level 2, this tweens to 30 + 2 × 20 = 70 over 0.5 s.
            ChangeSpeed(RunSpeed(), speedStepTime);
            UIManager.instance.ShowMaxSpeedUI();
            if (GameData.speedLevel == GameData.maxSpeedLevel)
            {
                // Reaching the top level starts the unstoppable spell with its clock at 0, which
                // OnUpdate counts up to 6 s.
                GameData.isMaxSpeed = true;
                GameData.isInvincible = true;
                GameData.maxSpeedTime = 0;
                SoundManager.instance.Play(SoundManager.instance.unstoppable);
            }
        }
        else if (other.CompareTag(TagConfig.EnterDoor))
        {
            SoundManager.instance.Play(SoundManager.instance.passDoor);
        }
        else if (other.CompareTag(TagConfig.ExitDoor))
        {
            EventSystem.Broadcast((int)EventDefine.GAME_SUCCESS, null);
        }
    }

    public void ResetSpeedValue()
    {
        GameData.speedLevel = 0;
        GameData.isMaxSpeed = false;
        GameData.isInvincible = false;
        GameData.maxSpeedTime = 0;
        if (GameData.isStart && !isCrashed)
        {
            ChangeSpeed(GameData.startSpeed, speedStepTime);
        }
    }

    public void OnGamePause()
    {
        pauseSpeed = splineController.Speed;
        StopSpeed();
        UIManager.instance.HideMaxSpeedUI(true);
    }

    public void OnGameContinue()
    {
        // Speed is put back first so the tween to run speed starts from the paused speed, not from
        // 0.
        splineController.Speed = pauseSpeed;
        if (!isCrashed)
        {
            ChangeSpeed(RunSpeed(), speedStepTime);
        }
        UIManager.instance.OnContinueUI();
    }

    public void SlowSpeedChange(float speed, float time, System.Action complete)
    {
        // complete runs when this tween ends, but not if a later ChangeSpeed or StopSpeed kills it
        // first.
        ChangeSpeed(speed, time).OnComplete(() => complete());
    }

    /// <summary>
    /// Each game panel hands the ad's answers to the run: a watched ad revives, a failed one ends it.
    /// </summary>
    public void GameStateAdsCallBack()
    {
        AdvertisementHelper.instance.successRewardCallBack = Revive;
        AdvertisementHelper.instance.failRewardCallBack = FailDealWith;
    }

    public void FailDealWith()
    {
        CreateLevel.instance.ClearLevel();
        EventSystem.Broadcast((int)EventDefine.GAME_OVER, null);
    }

    public void OnGameOver()
    {
        isCrashed = false;
        SetTurn(0);
        ChangeSpeed(GameData.staySpeed, GameData.staySpeedTargetTime);
    }

    public void OnGameSuccess()
    {
        CreateLevel.instance.ClearLevel();
        ChangeSpeed(GameData.staySpeed, GameData.staySpeedTargetTime);
    }

    void Revive()
    {
        isReviveUsed = true;
        isCrashed = false;
        splineController.Speed = RunSpeed();
    }

    /// <summary>
    /// The run's speed: the start speed and a step for each speed door passed.
    /// </summary>
    float RunSpeed()
    {
        return GameData.startSpeed + GameData.speedLevel * speedStep;
    }

    void SetTurn(float angle)
    {
        // Repeat keeps the angle in 0 to 360: -10 becomes 350 and 370 becomes 10.
        turnAngle = Mathf.Repeat(angle, 360f);
        model.localRotation = Quaternion.AngleAxis(turnAngle, Vector3.forward);
    }

    Tweener ChangeSpeed(float speed, float time)
    {
        // Kills the old tween but keeps the current Speed, so the new tween starts from wherever
        // the old one stopped.
        StopSpeed(false);
        speedTweener = DOTween.To(() => splineController.Speed, (value) => { splineController.Speed = value; }, speed, time).SetAutoKill(true);
        return speedTweener;
    }

    void StopSpeed(bool isStop = true)
    {
        if (speedTweener != null)
        {
            speedTweener.Kill();
        }
        if (isStop)
        {
            splineController.Speed = 0;
        }
    }
}
