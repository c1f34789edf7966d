/*
 * Boots the game once per test through Program.Start and drives it with the same text commands a
 * player types, reading back only what each command prints to the console. Engine state is static
 * (GameManager.instance, BuffyBoomPlayer, SecuredPlayerPrefs, the access token), so the
 * constructor resets the prefs file and login before every start. Tests then change GameManager
 * fields such as lifetime and spawn chances to shape what appears, and move time forward with
 * "wait" commands.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as the start does and drives it with the start's commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Receives all console output; Do empties it before each command.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Saved prefs go to a temp file, which is deleted so every test starts with music, sound
        // and high score unset.
        string prefs = Path.Combine(Path.GetTempPath(), "buffyboom-test-prefs.txt");
        Environment.SetEnvironmentVariable("BUFFYBOOM_PREFS", prefs);
        File.Delete(prefs);
        // No token means the leaderboard asks for a login rather than reusing one.
        AccessToken.CurrentAccessToken = null;
        // Must come before Start, so the start's own printout is captured too.
        Console.SetOut(output);
        Program.Start();
    }

    static GameManager Game
    {
        get { return GameManager.instance; }
    }

    /// <summary>
    /// Returns only the text printed by this one command, because the buffer is emptied first.
    /// </summary>
    string Do(string command)
    {
        output.GetStringBuilder().Clear();
        Program.Command(command);
        return output.ToString();
    }

    // Taps (or clicks) the first creature of that kind at the position the start printed.
    string Pop(string kind, string how = "tap")
    {
        // A zero wait prints the creatures; the first "Buffy at 1.2 -3.4" line would become "tap
        // 1.2 -3.4".
        Match at = Regex.Match(Do("wait 0"), kind + " at (\\S+) (\\S+)");
        Assert.True(at.Success, "no " + kind + " to pop");
        return Do(how + " " + at.Groups[1] + " " + at.Groups[2]);
    }

    // Long lives and only plain creatures, unless a test asks for others.
    static void Calm()
    {
        Game.globalLifeTime = 20;
        // A chance of -100 rules out green and blue spawns whatever the roll, and a lifetime of 20
        // keeps creatures from escaping during the waits.
        Game.greenChance = Game.blueChance = -100;
    }

    [Fact]
    public void MenuMusicAndSoundButtonsFlipTheirSettingsAndPlayStartsAFreshGame()
    {
        // With fresh prefs the music starts off.
        Assert.DoesNotContain("MenuMusic starts", output.ToString());
        Assert.Contains("music MenuMusic starts", Do("music"));
        Assert.Contains("music MenuMusic stops", Do("music"));
        // Two presses turn music on and then off again.
        Assert.Equal(0, SecuredPlayerPrefs.GetInt("music"));
        Do("sound");
        Assert.Equal(1, SecuredPlayerPrefs.GetInt("sound"));
        // With sound on, any button press plays the click.
        Assert.Contains("sound SE/click.wav", Do("music"));

        output.GetStringBuilder().Clear();
        Program.Start();
        Assert.Contains("music MenuMusic starts", output.ToString());

        BuffyBoomPlayer.score = 500;
        BuffyBoomPlayer.lives = 0;
        BuffyBoomPlayer.level = 4;
        // Play resets score, lives and level to 0, 3 and 1, whatever the last game left.
        Assert.Contains("scene Game", Do("play"));
        Assert.Equal(new[] { 0, 3, 1 }, new[] { BuffyBoomPlayer.score, BuffyBoomPlayer.lives, BuffyBoomPlayer.level });
    }

    [Fact]
    public void CreaturesSpawnApartAndTheirTimesShrinkToTheFloor()
    {
        Do("play");
        Calm();
        Do("wait 5.1");
        var places = Game.popHolder.Cast<Transform>().Select(t => t.position).ToList();
        Assert.True(places.Count >= 5);
        // Every pair of distinct creatures is at least 0.8 units apart.
        Assert.All(places, a => Assert.All(places, b => Assert.True(a == b || Vector3.Distance(a, b) >= 0.8f)));
        // Over 5.1 seconds the lifetime shrinks from 20 to 19.95.
        Assert.Equal(19.95f, Game.globalLifeTime, 3);

        Game.greenChance = 100;
        Do("wait 1");
        Assert.Equal(1, Game.popHolder.Cast<Transform>().Count(t => t.gameObject.tag == "Boom"));
        Game.greenChance = 0;
        Game.blueChance = 100;
        Do("wait 1");
        Assert.Equal(3, Game.popHolder.Cast<Transform>().Count(t => t.gameObject.tag == "Blue"));

        // 0.605 sits just above the floor, so shrinking stops at 0.6 and the spawn interval stops
        // at 0.35.
        Game.globalLifeTime = 0.605f;
        Do("wait 2.5");
        Assert.Equal(0.6f, Game.globalLifeTime);
        Assert.Equal(0.35f, Game.globalSpawnInterval);
    }

    [Fact]
    public void TouchAndMousePopsAddPointsAndTheHalfBarSwooshFiresOnceALevel()
    {
        Do("sound");
        Do("play");
        Calm();
        // With a level score of 70, the swoosh plays on the pop that crosses half of it and does
        // not play on the next pop.
        Game.levelScores[0] = 70;
        Do("wait 5.1");
        Pop("Buffy");
        Assert.Contains("Score: 23", Pop("Buffy", "click"));
        Do("wait 0.5");
        Assert.DoesNotContain("Swoosh", Pop("Buffy"));
        Do("wait 0.5");
        Assert.Contains("sound SE/Swoosh.mp3", Pop("Buffy"));
        Do("wait 0.5");
        string last = Pop("Buffy");
        Assert.Contains("Score: 65", last);
        Assert.DoesNotContain("Swoosh", last);
    }

    [Fact]
    public void PassingTheLevelScoreRaisesTheLevelAndSwapsTheBackground()
    {
        Do("play");
        Calm();
        // A level score of 11 is passed by the second pop.
        Game.levelScores[0] = 11;
        Do("wait 2.1");
        Assert.DoesNotContain("Background [", Pop("Buffy"));
        Assert.Equal(1, BuffyBoomPlayer.level);
        Assert.Contains("Background [Background2]", Pop("Buffy"));
        Assert.Equal(2, BuffyBoomPlayer.level);

        Game.bgScript.ChangeBackground(4);
        // An index past the sprite list falls back to the first background.
        Assert.Equal(Game.bgScript.bgSprites[0], Game.bgScript.GetComponent<Image>().sprite);
    }

    [Fact]
    public void EscapesCostLivesInOrderAndTheThirdEndsTheGame()
    {
        Do("play");
        // The lifetime is left at its default so creatures escape: one life is gone by 4.5
        // seconds, and all three by 6.7.
        Game.greenChance = Game.blueChance = -100;
        string first = Do("wait 4.5");
        Assert.Contains("Life1Lost", first);
        Assert.DoesNotContain("Life2Lost", first);
        Assert.False(Game.gameIsOver);
        Do("wait 2.2");
        Assert.Equal(0, BuffyBoomPlayer.lives);
        Assert.True(Game.gameIsOver);
    }

    [Fact]
    public void ThreeBluesGiveTheComboWhichPausesSpawningAndAnEscapeResetsTheCount()
    {
        Do("play");
        Calm();
        Game.blueChance = 100;
        Do("wait 1.1");
        Pop("Blue");
        Pop("Blue");
        Pop("Blue");
        Assert.Equal(66, BuffyBoomPlayer.score);
        int creatures = Game.popHolder.childCount;
        // "\r" is stripped so the line match works with Windows line ends.
        Assert.Contains("\nCombo\n", Do("wait 1").Replace("\r", ""));
        // The creature count stays the same for that second because spawning is paused during the
        // combo.
        Assert.Equal(creatures, Game.popHolder.childCount);
        Do("wait 1.5");
        Assert.False(Game.comboIsActive);

        Game.globalLifeTime = 1;
        Game.blueChance = 100;
        Do("wait 1");
        Pop("Blue");
        // blueCount drops by one for each blue popped, and an escape sets it back to 3.
        Assert.Equal(2, Game.blueCount);
        Do("wait 2.2");
        Assert.Equal(3, Game.blueCount);
    }

    [Fact]
    public void ABombLeftAloneAddsItsPoints()
    {
        Do("play");
        Game.greenChance = 100;
        Game.blueChance = -100;
        Do("wait 1.1");
        Game.greenChance = -100;
        // A green left alone explodes for 11 points and costs no life.
        Do("wait 3.3");
        Assert.Equal(11, BuffyBoomPlayer.score);
        Assert.Equal(3, BuffyBoomPlayer.lives);
    }

    [Fact]
    public void TappingABombEndsTheGameWithTheNewHighScoreTheAdAndTheMenu()
    {
        // A stored high score of 10 is beaten by the 11 points of one Buffy.
        SecuredPlayerPrefs.SetInt("high_score", 10);
        Do("play");
        Calm();
        Do("wait 1.1");
        Pop("Buffy");
        Game.greenChance = 100;
        Do("wait 1");
        Pop("Boom");
        Assert.True(Game.gameIsOver);
        // Ending the game clears every creature from the board.
        Assert.Equal(0, Game.popHolder.childCount);
        string over = Do("wait 1");
        Assert.Contains("GameOverScreen", over);
        Assert.Contains("NewHighScore: 11", over);
        Assert.Equal(11, SecuredPlayerPrefs.GetInt("high_score"));
        string back = Do("wait 2");
        Assert.Contains("ad interstitial shows", back);
        Assert.Contains("scene Main", back);
    }

    [Fact]
    public void EffectsPlayOnlyWithSoundOn()
    {
        Do("play");
        Calm();
        // With sound unset, neither waiting nor popping prints a sound.
        Assert.DoesNotContain("sound ", Do("wait 2.1") + Pop("Buffy"));
        SecuredPlayerPrefs.SetInt("sound", 1);
        Assert.Contains("sound SE/BuffyPop.wav", Pop("Buffy"));
    }

    [Fact]
    public void LeaderBoardAsksForLoginThenShowsRankedTabsAndCloses()
    {
        // A high score of 77 shows with no rank ("-") on the global tab and rank 2 with 800 on the
        // friends tab.
        SecuredPlayerPrefs.SetInt("high_score", 77);
        Assert.Contains("FacebookLoginPanel", Do("leaderboard"));
        string global = Do("login");
        Assert.DoesNotContain("FacebookLoginPanel", global);
        Assert.DoesNotContain("LoadingScreen", global);
        Assert.Contains("row 1. Lou 125000", global);
        Assert.Contains("HighScore: -   77", global);
        string friends = Do("friends");
        Assert.Equal(3, Regex.Matches(friends, "row ").Count);
        Assert.Contains("row 1. Ben 1250", friends);
        Assert.Contains("HighScore: 2.   800", friends);
        Assert.DoesNotContain("row ", Do("close"));
    }

    [Fact]
    public void ScoreCallBackBuildsARowPerFriend()
    {
        // Calls the score request directly, so the callback fills the grid with one row per
        // friend, in the order the reply lists them.
        FB.API("app/scores?fields=score,user", HttpMethod.GET, LeaderBoard.instance.getScoreCallBack);
        var rows = LeaderBoard.instance.grid.Cast<Transform>().ToList();
        Assert.Equal(new[] { "Ana 420", "Ben 1250", "You 800" }, rows.Select(r => r.Find("NameText").GetComponent<Text>().text + " " + r.Find("ScoreText").GetComponent<Text>().text));
        Assert.All(rows, r => Assert.NotNull(r.Find("ProfilePic").GetComponent<Image>().sprite.texture));

        // After a failed request, the loading screen that was shown is hidden again.
        MainMenu.instance.ShowLoadingScreen();
        FB.API("app/failed", HttpMethod.GET, LeaderBoard.instance.getScoreCallBack);
        Assert.False(MainMenu.instance.loadingScreen.activeInHierarchy);
    }
}
