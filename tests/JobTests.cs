/*
 * Exercises each player-facing feature end to end by driving the player process through PlayerRun
 * and checking what it prints and saves. Each test seeds PlayerPrefs lines in the constructor. It
 * then either hands a whole script to Run, which closes input and waits for the process to exit,
 * or works step by step with Send, which stops reading at the next "state:" line, and with Pilot,
 * which steers in 0.05 s steps from "ahead" lines until a printed line passes its check. Saved
 * values are read with Pref only after Run or Quit has let the process exit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, each through the stand-in player as a user plays it.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Seeds a saved ControlType of 1, so every test but the first-launch one starts with a control
    /// already chosen and can click Start straight away.
    /// </summary>
    private const string Gravity = PlayerRun.Gravity;
    private const string Start = PlayerRun.ClickStart;

    /// <summary>
    /// Send returns every printed line up to and including the state line, so this picks out the
    /// reply to a show command by its ": active=" text.
    /// </summary>
    private static bool IsShown(string line)
    {
        return line.Contains(": active=");
    }

    [Fact]
    public void FirstLaunchAsksForTheControlAndSavesIt()
    {
        PlayerRun run = new PlayerRun();
        // The first Start click is refused because FirstUsePanel covers the button; clicking Touch
        // hides the panel and saves the choice, so the second click goes through.
        string output = run.Run("wait 1", "show FirstUsePanel", Start, "click FirstUsePanel/Touch", "wait 1", "show FirstUsePanel", Start);
        Assert.Contains("play bgm", output);
        Assert.Contains("FirstUsePanel: active=True", output);
        Assert.Contains("not pressed: StartPanel/StartBtn is covered by FirstUsePanel", output);
        Assert.Contains("FirstUsePanel: active=False", output);
        Assert.Contains("clicked StartPanel/StartBtn", output);
        // Run has closed the input and waited for the exit, so the prefs file already holds the
        // choice, with Touch saved as 2.
        Assert.Equal("2", run.Pref("ControlType"));
    }

    [Fact]
    public void StartingARunLaysTheRoadAndSpeedsUp()
    {
        PlayerRun run = new PlayerRun(Gravity);
        // The player idles at speed 10 on the start panel to 0.99 of the loop, so the road is laid on past its end.
        run.Send("wait 2115", Start, "wait 1");
        string first = run.LastState();
        string width = run.Send("show GamePanel/LevelSlider/value").First(IsShown);
        string[] later = run.Send("wait 2", "ahead", "show GamePanel/LevelSlider/value").ToArray();
        Assert.Contains("isStart=True", first);
        Assert.Contains(later, line => line.StartsWith("ahead: obstacle"));
        // Each "ahead:" line reads like "ahead: obstacle 40 turn 90", so split field 2 is the
        // distance, here 40.
        string[] distances = later.Where(line => line.StartsWith("ahead:")).Select(line => line.Split(' ')[2]).ToArray();
        // Distinct keeps the first order, so the two sequences match only when no two pieces ahead
        // share a distance.
        Assert.Equal(distances.Distinct(), distances);
        Assert.True(PlayerRun.Value(later.Last(), "speed") > PlayerRun.Value(first, "speed"));
        Assert.True(PlayerRun.Value(later.Last(), "distance") > PlayerRun.Value(first, "distance"));
        Assert.True(PlayerRun.Value(later.First(IsShown), "width") > PlayerRun.Value(width, "width"));
    }

    [Fact]
    public void TiltSteersWithTheSavedSensitivity()
    {
        // The saved Sensivity of 2 replaces the default 1.3 that Pilot and the touch rule test
        // assume.
        PlayerRun run = new PlayerRun(Gravity, "float Sensivity 2");
        run.Send("wait 1", Start, "wait 1", "tilt 0.5", "wait 0.1");
        // Six frames at 0.5 x 15 degrees x 2.
        Assert.Equal(90, PlayerRun.Value(run.LastState(), "turn"));
    }

    [Fact]
    public void ACrashOffersTheAdAndBackEndsTheRunSavingTheBest()
    {
        PlayerRun run = new PlayerRun(Gravity);
        run.Send("wait 1", Start);
        // With seek set, Pilot aims at the first obstacle listed instead of away from it, and
        // stops once the collision sound is printed.
        run.Pilot(120, line => line == "play collisionObs", true);
        string shown = run.Send("wait 1", "show AdsPanel").First(IsShown);
        run.Send("click AdsPanel/backBtn", "wait 2", "show BestDistanceText");
        // Quitting ends the process so maxDistance can be read from the prefs file.
        run.Quit();
        Assert.StartsWith("AdsPanel: active=True", shown);
        Assert.Contains("isStart=False", run.LastState());
        float best = float.Parse(run.Pref("maxDistance"), System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(best > 0);
        // The label shows the best cut to a whole number, so a saved 523.7 must appear as
        // "Best:523".
        Assert.Contains(run.Log, line => line.Contains("text=Best:" + (int)best));
    }

    [Fact]
    public void TheAdRevivesTheRunOnce()
    {
        PlayerRun run = new PlayerRun(Gravity);
        run.Send("wait 1", Start);
        run.Pilot(120, line => line == "play collisionObs", true);
        // The ad ends as the panel hides (0.5 s); the run is read just after, before the next obstacle in line.
        string revived = run.Send("wait 1", "click AdsPanel/ads", "wait 0.6").Last();
        run.Pilot(120, line => line == "play collisionObs", true);
        // The offer is not made after the second crash, so the panel shown then is inactive.
        string ended = run.Send("wait 2", "show AdsPanel").First(IsShown);
        Assert.Contains("isStart=True", revived);
        Assert.True(PlayerRun.Value(revived, "speed") > 0);
        Assert.StartsWith("AdsPanel: active=False", ended);
        // This run ends with deathDeal False, whereas a cleared level prints True.
        Assert.Contains("deathDeal: False", run.Log);
    }

    [Fact]
    public void ThreeSpeedDoorsMakeThePlayerUnstoppableForAWhile()
    {
        PlayerRun run = new PlayerRun(Gravity, "int CurrLevel 60", "int maxLevel 60");
        run.Send("wait 1", Start);
        // Steers around obstacles until the sprint sound plays or 300 s pass.
        run.Pilot(300, line => line == "play unstoppable");
        // One more steered second with a check that never passes, so the state read next is taken
        // during the sprint.
        run.Pilot(1, line => false);
        string unstoppable = run.LastState();
        run.Pilot(5.1f, line => false);
        string after = run.LastState();
        // Once the sprint ends the doors count afresh, so only those before it are counted.
        Assert.Equal(3, run.Log.TakeWhile(line => line != "play unstoppable").Count(line => line == "play Speed_Up"));
        Assert.Contains("speedLevel=3 isInvincible=True", unstoppable);
        Assert.Equal(150, PlayerRun.Value(unstoppable, "speed"));
        Assert.Contains("isInvincible=False", after);
        Assert.True(PlayerRun.Value(after, "speedLevel") < 3);
    }

    [Fact]
    public void CrystalsAreCountedAndSaved()
    {
        PlayerRun run = new PlayerRun(Gravity);
        run.Send("wait 1", Start);
        // With no obstacle listed, Pilot turns towards the first crystal, and it stops on the
        // collect sound.
        run.Pilot(120, line => line == "play collect");
        string shown = run.Send("show CollectContainer/addCollect").First(IsShown);
        run.Quit();
        Assert.Contains("text=+1", shown);
        // No CollectCount was seeded, so the single crystal saves as 1.
        Assert.Equal("1", run.Pref("CollectCount"));
    }

    [Fact]
    public void ClearingALevelSavesTheNextAndStartsIt()
    {
        PlayerRun run = new PlayerRun(Gravity);
        run.Send("wait 1", Start);
        // Steers until the level is cleared; two seconds later the next level is running.
        run.Pilot(120, line => line == "play levelChange");
        run.Send("wait 2");
        run.Quit();
        Assert.Contains("deathDeal: True", run.Log);
        Assert.Contains("level=2 isStart=True", run.LastState());
        // Clearing the first level saves 2 as both the current and the highest level.
        Assert.Equal("2", run.Pref("CurrLevel"));
        Assert.Equal("2", run.Pref("maxLevel"));
    }

    [Fact]
    public void PauseContinueAndBackToTheMenu()
    {
        PlayerRun run = new PlayerRun(Gravity);
        string paused = run.Send("wait 1", Start, "wait 1.5", "click GamePanel/PauseBtn", "wait 1").Last();
        string continued = run.Send("click PausePanel/continue", "wait 1.5").Last();
        string back = run.Send("click GamePanel/PauseBtn", "wait 1", "click PausePanel/back", "wait 2", "show StartPanel").Last();
        Assert.Contains("isStart=True isPause=True", paused);
        // A paused run keeps isStart True, but its speed reads 0.
        Assert.Equal(0, PlayerRun.Value(paused, "speed"));
        Assert.Contains("isPause=False", continued);
        Assert.True(PlayerRun.Value(continued, "speed") > 0);
        Assert.Contains("isStart=False", back);
        Assert.Contains(run.Log, line => line.StartsWith("StartPanel: active=True"));
    }

    [Fact]
    public void LevelSelectSetsTheCurrentLevel()
    {
        PlayerRun run = new PlayerRun(Gravity, "int maxLevel 5");
        // The default value 1 sits under a maximum of 5; sliding to 3 and confirming saves it and
        // relabels CurrLevel.
        string output = run.Run("wait 1", "click StartPanel/LevelBtn", "wait 1", "show LevelPanel/LevelSlider",
            "slide LevelPanel/LevelSlider 3", "click LevelPanel/okBtn", "wait 1", "show CurrLevel");
        Assert.Contains("value=1 max=5", output);
        Assert.Contains("CurrLevel: active=True", output);
        Assert.Contains("text=Level:3", output);
        Assert.Equal("3", run.Pref("CurrLevel"));
    }

    [Fact]
    public void SettingsAreSaved()
    {
        PlayerRun run = new PlayerRun(Gravity);
        run.Run("wait 1", "click StartPanel/SetBtn", "wait 1", "slide SetPanel/Slider 2", "click SetPanel/Touch",
            "toggle SetPanel/Music on", "toggle SetPanel/Sound off", "click SetPanel/okBtn");
        Assert.Equal("2", run.Pref("Sensivity"));
        Assert.Equal("2", run.Pref("ControlType"));
        Assert.Equal("0", run.Pref("isOpenMusic"));
        Assert.Equal("0", run.Pref("isOpenSound"));
    }

    [Fact]
    public void TheShopSellsAndEquipsColours()
    {
        // The 150 crystals pay for piece2 only: the count drops to 50, and the later Buy for
        // piece3 is refused.
        PlayerRun run = new PlayerRun(Gravity, "int CollectCount 150");
        const string left = "ShopPanel/leftPanel/";
        string output = run.Run("wait 1", "click StartPanel/ShopBtn", "wait 1", "click ShopPanel/rightPanel/piece2/button", "wait 1",
            "click " + left + "State/Buy", "wait 1", "slide " + left + "ColorS 1", "slide " + left + "ColorH 0.5",
            "click " + left + "State/Unequip", "click ShopPanel/rightPanel/piece3/button", "wait 1", "click " + left + "State/Buy",
            "slide " + left + "SpeedSlider 5", "click " + left + "BtnOK", "wait 1", "show StartPanel");
        Assert.Contains("clicked " + left + "State/Buy", output);
        Assert.Contains("not pressed: " + left + "State/Buy is inactive or not interactable", output);
        Assert.Contains("StartPanel: active=True", output);
        Assert.Equal("50", run.Pref("CollectCount"));
        // Buying piece2 makes three unlocked colours, two of them there from the start.
        Assert.Equal("3", run.Pref("unLockCount"));
        // equip, colorH and colorS hold one "|"-separated entry per colour; index 2 is piece2,
        // retuned to hue 0.5 and saturation 1, then unequipped.
        Assert.Equal("1|1|0", run.Pref("equip"));
        Assert.Equal("0.5", run.Pref("colorH").Split('|')[2]);
        Assert.Equal("1", run.Pref("colorS").Split('|')[2]);
        Assert.Equal("5", run.Pref("colorSpeed"));
    }

    [Fact]
    public void TheColourCyclesToAnEquippedColour()
    {
        // The equipped colours are white and hue 0.45 at saturation 0.8; the first change goes away from white.
        string output = new PlayerRun(Gravity).Run("wait 5.5", "show StartPanel/Logo");
        Assert.Contains("color=" + Color.HSVToRGB(0.45f, 0.8f, 1), output);
    }

    [Fact]
    public void TheSkyboxChangesOnTheStartPanel()
    {
        PlayerRun run = new PlayerRun(Gravity);
        string first = run.Send("wait 1").Last();
        // Twenty-three more seconds cross at least one skybox change, since they come every 20 s.
        string later = run.Send("wait 23").Last();
        Assert.NotEqual(first.Split("skybox=")[1], later.Split("skybox=")[1]);
    }

    [Fact]
    public void TenFinishedRunsOfferTheCrystalAd()
    {
        // Nine finished runs are already counted, so the run finished here is the tenth.
        PlayerRun run = new PlayerRun(Gravity, "int atAddUp 9", "int CurrLevel 3");
        // Before the run the reward button is off screen and refuses the click; after it, the
        // button sits at (-70, 55) and offers 15 crystals.
        string output = run.Run("wait 1", "click StartPanel/AdsRewardBtn", Start, "wait 3", "click GamePanel/PauseBtn", "wait 1",
            "click PausePanel/back", "wait 4", "show StartPanel/AdsRewardBtn", "show StartPanel/AdsRewardBtn/RewardCount",
            "click StartPanel/AdsRewardBtn", "wait 2");
        Assert.Contains("not pressed: StartPanel/AdsRewardBtn is off the screen", output);
        Assert.Contains("pos=(-70, 55)", output);
        Assert.Contains("text=15", output);
        Assert.Contains("ad: reward 1 played", output);
        // No crystals were seeded, so the reward alone makes 15, and the finished-run count resets
        // to 0.
        Assert.Equal("15", run.Pref("CollectCount"));
        Assert.Equal("0", run.Pref("atAddUp"));
    }
}
