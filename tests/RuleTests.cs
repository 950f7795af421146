/*
 * Checks the rules the features depend on, in two ways. RuleTests drives the player process
 * through PlayerRun, as the job tests do, covering the last level, the laid length of a level, the
 * kept best distance, the unlock order, non-repeating colours and skyboxes, touch steering and the
 * audio switches. FrameworkRuleTests calls LevelManager, GameData, TimerSystem and ObjectPool
 * inside the test process. It steps time by hand and points PLAYERPREFS at a temporary file so
 * that saves land there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, through the stand-in player.
/// </summary>
public class RuleTests
{
    private const string Gravity = PlayerRun.Gravity;
    private const string Start = PlayerRun.ClickStart;

    [Fact]
    public void TheLastLevelReturnsToTheStartPanel()
    {
        PlayerRun run = new PlayerRun(Gravity, "int CurrLevel 100", "int maxLevel 100");
        run.Send("wait 1", Start);
        // Steers until the level is finished, which prints deathDeal True.
        run.Pilot(300, line => line == "deathDeal: True");
        run.Send("wait 2");
        run.Quit();
        Assert.DoesNotContain("play levelChange", run.Log);
        // With no next level, the run stays on 100 and returns to the start panel.
        Assert.Contains("level=100 isStart=False", run.LastState());
        Assert.Equal("100", run.Pref("CurrLevel"));
    }

    [Fact]
    public void TheRunIsLaidToItsLengthWithTheDoorsAtTheEnd()
    {
        PlayerRun run = new PlayerRun(Gravity, "int CurrLevel 10", "int maxLevel 10");
        // Send returns the state line last, so this is the loop position as the run starts.
        float start = PlayerRun.Value(run.Send("wait 1", Start).Last(), "position");
        run.Pilot(120, line => line == "play passDoor");
        float enterDoor = PlayerRun.Value(run.LastState(), "position");
        run.Pilot(60, line => line == "deathDeal: True");
        float exitDoor = PlayerRun.Value(run.LastState(), "position");
        // Level 10 lays 0.08 + 10 x 0.004 of the loop after a 0.005 gap, then 0.02 to the exit door.
        Assert.InRange(enterDoor - start, 0.125f - 0.001f, 0.125f + 0.016f);
        Assert.InRange(exitDoor - enterDoor, 0.021f - 0.001f, 0.021f + 0.001f);
    }

    [Fact]
    public void TheBestDistanceIsKeptWhenNotBeaten()
    {
        // The seeded best is far beyond this short run, so it must stay untouched while the run's
        // own Distance is still saved.
        PlayerRun run = new PlayerRun(Gravity, "float maxDistance 100000");
        run.Run("wait 1", Start, "wait 2", "click GamePanel/PauseBtn", "wait 1", "click PausePanel/back", "wait 2");
        Assert.Equal("100000", run.Pref("maxDistance"));
        Assert.True(float.Parse(run.Pref("Distance"), System.Globalization.CultureInfo.InvariantCulture) > 0);
    }

    [Fact]
    public void ColoursAreUnlockedInOrder()
    {
        PlayerRun run = new PlayerRun(Gravity, "int CollectCount 100000");
        const string pieces = "ShopPanel/rightPanel/";
        const string buy = "click ShopPanel/leftPanel/State/Buy";
        // piece3 and piece4 are refused while the colours before them are locked; once piece2 is
        // bought, piece3 can be chosen and shows its 700 price.
        string output = run.Run("wait 1", "click StartPanel/ShopBtn", "wait 1", "click " + pieces + "piece3/button", "click " + pieces + "piece2/button",
            "wait 1", buy, "wait 1", "click " + pieces + "piece4/button", "click " + pieces + "piece3/button", "wait 1",
            "show ShopPanel/leftPanel/State/Buy/collectCount", buy, "wait 1", "click " + pieces + "piece4/button");
        Assert.Contains("not pressed: " + pieces + "piece3/button has no size on the screen", output);
        Assert.Contains("not pressed: " + pieces + "piece4/button has no size on the screen", output);
        Assert.Contains("text=700", output);
        Assert.Contains("clicked " + pieces + "piece4/button", output);
        Assert.Equal("4", run.Pref("unLockCount"));
        // 100000 - 99200 = 800, which is the 700 for piece3 plus 100 for piece2, matching the drop
        // from 150 to 50 in the shop job test.
        Assert.Equal("99200", run.Pref("CollectCount"));
    }

    [Fact]
    public void TheColourAndTheSkyboxNeverRepeatTheCurrentOne()
    {
        PlayerRun run = new PlayerRun(Gravity);
        List<string> colours = new List<string>();
        List<string> skyboxes = new List<string>();
        // The 5.5 s wait takes the colour past its first change before sampling begins.
        run.Send("wait 5.5");
        for (int i = 0; i < 40; i++)
        {
            List<string> lines = run.Send("show StartPanel/Logo", "wait 6");
            colours.Add(lines[1].Split("color=")[1]);
            skyboxes.Add(lines.Last().Split("skybox=")[1]);
        }
        // The skybox changes every 20 s, twelve times in these 240 s.
        List<string> changes = skyboxes.Where((skybox, i) => i == 0 || skybox != skyboxes[i - 1]).ToList();
        // Skip(1) shifts the list, so its element i is colours[i + 1], compared with colours[i],
        // the sample before it.
        Assert.All(colours.Skip(1), (colour, i) => Assert.NotEqual(colours[i], colour));
        // This is the first sample plus twelve changes.
        Assert.Equal(13, changes.Count);
    }

    [Fact]
    public void TouchSteersTowardsTheHeldHalf()
    {
        PlayerRun run = new PlayerRun("int ControlType 2");
        string right = run.Send("wait 1", Start, "wait 1", "touch right", "wait 0.1").Last();
        string left = run.Send("touch left", "wait 0.2").Last();
        // Six frames at 2 degrees x the default sensitivity 1.3, then twelve the other way.
        Assert.Equal(16, PlayerRun.Value(right, "turn"));
        // 6 x 2 x 1.3 = 15.6, printed as 16; twelve frames back give 15.6 - 31.2 = -15.6, which
        // wraps to 344.4 and prints as 344.
        Assert.Equal(344, PlayerRun.Value(left, "turn"));
    }

    [Fact]
    public void SoundOffAndMusicOffSilenceTheirOwn()
    {
        // Each run gets its own fresh prefs file; opening settings plays the click sound, so each
        // switch shows which kind still plays.
        string soundOff = new PlayerRun(Gravity, "int isOpenSound 0").Run("wait 1", "click StartPanel/SetBtn");
        string musicOff = new PlayerRun(Gravity, "int isOpenMusic 0").Run("wait 1", "click StartPanel/SetBtn");
        Assert.Contains("play bgm", soundOff);
        Assert.DoesNotContain("play click", soundOff);
        Assert.DoesNotContain("play bgm", musicOff);
        Assert.Contains("play click", musicOff);
    }
}

/// <summary>
/// Rules of the game's own parts, in this process; kept in one class, so they never run side by side.
/// </summary>
public class FrameworkRuleTests
{
    [Fact]
    public void TheLevelStopsAtTheLastAndTheBestLevelOnlyRises()
    {
        // This is the same variable PlayerRun sets, here pointed at a fresh file for this process.
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.GetTempFileName());
        LevelManager levels = LevelManager.instance;
        levels.maxLevel = 100;
        GameData.maxLevel = 10;
        // 120 is above maxLevel 100, so it is held at 100.
        levels.CurrLevel = 120;
        Assert.Equal(100, levels.CurrLevel);
        levels.CurrLevel = 5;
        // Clearing 5 moves to 6; the saved best of 10 is higher, so it stays.
        levels.OnGameSuccess();
        Assert.Equal(6, levels.CurrLevel);
        Assert.Equal(10, GameData.maxLevel);
        levels.CurrLevel = 10;
        // Clearing 10 passes the best, which rises to 11 and is saved.
        levels.OnGameSuccess();
        Assert.Equal(11, PlayerPrefs.GetInt("maxLevel"));
        levels.CurrLevel = 100;
        levels.OnGameSuccess();
        Assert.Equal(100, levels.CurrLevel);
    }

    [Fact]
    public void TimersFireOnceRepeatPauseAndRestart()
    {
        List<string> fired = new List<string>();
        TimerObject once = TimerSystem.Start(a => fired.Add("once"), false, 0.5f);
        TimerObject three = TimerSystem.Start(a => fired.Add("three"), false, 0f, 0.2f, 3);
        TimerObject paused = TimerSystem.Start(a => fired.Add("paused"), false, 0.1f, 0.1f);
        TimerObject self = null;
        self = TimerSystem.Start(a => { fired.Add("self"); self.Stop(); }, false, 0.1f, 0.1f);
        paused.Pause();
        // Sixty 1/60 s steps make one second. three fires at 0, 0.2 and 0.4 s, then stops after
        // its count of 3; self fires at 0.1 s and stops itself inside its callback; paused never
        // fires; once fires at 0.5 s.
        for (int i = 0; i < 60; i++)
        {
            TimerSystem.Update(1f / 60);
        }
        Assert.Equal(new[] { "three", "self", "three", "three", "once" }, fired);
        fired.Clear();
        once.Restart();
        paused.Restart(-1f, 0.3f);
        // These 45 steps make 0.75 s: paused fires at 0.1, 0.4 and 0.7 s, and the restarted once
        // fires at 0.5 s.
        for (int i = 0; i < 45; i++)
        {
            TimerSystem.Update(1f / 60);
        }
        paused.Stop(false);
        // The restarted timer keeps its 0.1 s delay and takes the new 0.3 s interval.
        Assert.Equal(new[] { "paused", "paused", "once", "paused" }, fired);
    }

    [Fact]
    public void APoolHandsOutEachObjectOnce()
    {
        int made = 0;
        List<object> disabled = new List<object>();
        // The factory counts the objects made, and disabled collects each object the fourth
        // callback receives.
        ObjectPool pool = new ObjectPool(() => ++made, null, null, disabled.Add);
        object first = pool.Get();
        object second = pool.Get();
        pool.Remove(first);
        // The second removal of the same object has no effect, so disabled holds a single entry.
        pool.Remove(first);
        // The boxed int comes back by reference; the next Get finds the pool empty and makes a
        // third object.
        Assert.Same(first, pool.Get());
        Assert.NotSame(first, pool.Get());
        Assert.Equal(3, made);
        Assert.Single(disabled);
    }
}
