using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the start joins it: its two scenes and commands, taps at the centre of a
/// recorded button or at the ball's screen point, and frames of the stand-in's clock.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects every engine log line for this test; several tests read fixed indices or skip the
    /// first three lines, which come before any tap.
    /// </summary>
    readonly List<string> log = new List<string>();

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        // A paused earlier test leaves timeScale at 0, which would freeze this test's clock.
        Time.timeScale = 1;
        // Program.Run's wait loop stops early while this flag is set, so a quit left by an earlier
        // test would cut this test's waits short.
        Engine.QuitRequested = false;
        Engine.Log = log.Add;
        Program.Setup();
    }

    static Transform Ball
    {
        get { return GameObject.FindGameObjectWithTag("ball").transform; }
    }

    static GameScript Game
    {
        get { return (GameScript)Camera.main.GetComponents(typeof(GameScript))[0]; }
    }

    static GuiLine Find(string name)
    {
        // Matches a style name, a texture name or the text, and gives the first such line of the
        // last frame only; null when nothing matches, so Tap(name) then throws a
        // NullReferenceException.
        return Engine.Gui.FirstOrDefault(line => (line.Style != null && line.Style.name == name) || (line.Texture != null && line.Texture.name == name) || line.Text == name);
    }

    static string Shown(string prefix)
    {
        // Lines without text count as empty, so a texture line never matches a prefix.
        return Engine.Gui.Select(line => line.Text ?? "").FirstOrDefault(text => text.StartsWith(prefix));
    }

    static void Run(string command)
    {
        Assert.True(Program.Run(command));
    }

    static void Tap(float x, float y)
    {
        // Invariant formatting writes a decimal point, which Program.Run's invariant parse expects
        // in any culture.
        Run(FormattableString.Invariant($"tap {x} {y}"));
    }

    static void Tap(string name)
    {
        Rect rect = Find(name).Rect;
        // GUI coordinates, origin at the top left; Program.Touch flips y for the engine.
        Tap(rect.x + rect.width / 2, rect.y + rect.height / 2);
    }

    static void TapBall()
    {
        Vector3 point = Camera.main.WorldToScreenPoint(Ball.position);
        // WorldToScreenPoint has its origin at the bottom left, so y is flipped into GUI
        // coordinates, and Program.Touch flips it back.
        Tap(point.x, Screen.height - point.y);
    }

    static void Play(int mode)
    {
        // Three seconds gets past the menu's loading screen, which ends between 2.5 s and 2.7 s.
        Run("wait 3");
        Tap("buttonStyles[" + mode + "]");
        Run("wait 0.1");
    }

    static void LoadMenu()
    {
        Application.LoadLevel("MenuScene");
        // 3.2 s gets past the new menu's loading screen, as in Play.
        Run("wait 3.2");
    }

    /// <summary>
    /// Runs frames until the aim meter shows that frame, then taps the ball.
    /// </summary>
    static void ShootAt(int aimCount)
    {
        // Caps the wait at 300 frames; if that meter frame never appears, the ball is tapped
        // anyway.
        for (int i = 0; i < 300 && Find("aimTextures[" + aimCount + "]") == null; i++)
        {
            Engine.Frame(null);
        }
        TapBall();
    }

    [Fact]
    public void MenuLoadsForTwoPointSixSecondsThenShowsItsButtons()
    {
        Run("wait 2.5");
        // Only the background texture and the loading label are drawn at this point.
        Assert.Equal(2, Engine.Gui.Count);
        Assert.NotNull(Find("menuBackTexture"));
        Assert.Equal("Loading...", Engine.Gui[1].Text);
        Run("wait 0.2");
        Assert.NotNull(Find("logoTexture"));
        Assert.Equal(4, Engine.Gui.Count(line => line.Style != null && line.Style.name.StartsWith("buttonStyles")));
        Assert.NotNull(Find("facebookTexture"));
        Assert.NotNull(Find("twitterTexture"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void PlayButtonsStartTheirModeAndPlaceTheBall(int mode)
    {
        Play(mode);
        Assert.Equal(mode, PlayerPrefs.GetInt("game_mode", -1));
        // The first three log lines come before the tap; the click sound plays and the mode is
        // stored next, followed by the hideAds instantiation.
        Assert.Equal(new[] { "Play clickSound", "PlayerPrefs game_mode = " + mode }, log.Skip(3).Take(2));
        Assert.StartsWith("Instantiate hideAds", log[5]);
        Assert.Equal("GameScene", Application.loadedLevelName);
        Assert.Contains(RenderSettings.skybox, Game.skyBoxes);
        Vector3 hoop = Game.ballTarget.position;
        if (mode == 0)
        {
            Assert.Equal(new Vector3(78.5f, 1.195424f, -10), Ball.position);
            Vector3 behind = Ball.position - (hoop - Ball.position).normalized * 1.5f + new Vector3(0, 0.5f, 0);
            Assert.True(Vector3.Distance(behind, Camera.main.transform.position) < 0.001f);
            // The ball is 6 units from the hoop across the floor, and 6 * 12.425 / 11.5833 ≈ 6.436
            // gives the label 6.44 m.
            Assert.Equal("6.44 m", Shown("6."));
        }
        else
        {
            // The reverse of that scale: a 5.00 m label puts the ball 5 / 12.425 * 11.5833 ≈ 4.661
            // units from the hoop across the floor.
            Assert.Equal(5 / 12.425f * 11.5833f, Vector2.Distance(new Vector2(Ball.position.x, Ball.position.z), new Vector2(hoop.x, hoop.z)), 3);
            Assert.Equal("5.00 m", Shown("5."));
        }
    }

    [Fact]
    public void ChosenBallIsTickedStoredAndWornInTheGame()
    {
        Run("wait 3");
        Tap("buttonStyles[2]");
        Run("wait 0.1");
        Assert.Equal(6, Engine.Gui.Count(line => line.Texture != null && line.Texture.name.StartsWith("ballPictures")));
        Assert.Equal(Find("ballPictures[0]").Rect.x, Find("tickTexture").Rect.x);
        float before = Find("ballPictures[4]").Rect.x;
        // A drag from the screen's centre, which must lie inside the ball row's scroll view, moves
        // the row 800 px to the left.
        Run("drag 360 640 -800");
        Assert.Equal(before - 800, Find("ballPictures[4]").Rect.x, 3);
        Tap("ballPictures[4]");
        Run("wait 0.1");
        Assert.Equal(4, PlayerPrefs.GetInt("selected_ball", -1));
        Assert.Equal(Find("ballPictures[4]").Rect.x, Find("tickTexture").Rect.x);
        Tap("menuBackStyle");
        Run("wait 0.1");
        Assert.NotNull(Find("buttonStyles[0]"));
        Tap("buttonStyles[0]");
        Run("wait 0.1");
        Assert.Equal("ballTextures[4]", Game.ballMaterial.mainTexture.name);
    }

    [Fact]
    public void LeaderboardKeepsOneObject()
    {
        Run("wait 3");
        Tap("buttonStyles[3]");
        Tap("buttonStyles[3]");
        // The second tap instantiates again and destroys the first object, so one is left.
        Assert.Equal(2, log.Count(line => line.StartsWith("Instantiate showLdb")));
        Assert.Contains("Destroy showLdb", log);
        Assert.Single(Engine.Objects, gameObject => gameObject.name == "showLdb");
    }

    [Fact]
    public void ShareButtonsOpenTheirUrls()
    {
        Run("wait 3");
        Tap("facebookTexture");
        Tap("twitterTexture");
        Assert.Equal(2, log.Count(line => line.StartsWith("OpenURL")));
        Assert.StartsWith("OpenURL https://www.facebook.com/sharer/sharer.php?u=https://play.google.com/", log[3]);
        Assert.StartsWith("OpenURL http://twitter.com/home?status=https://play.google.com/", log[4]);
    }

    [Fact]
    public void RatePromptShowsOnEveryFourthLoadUntilNeverRate()
    {
        Run("wait 3");
        // Setup's menu counts as load 1, so the loop covers loads 2 through 16.
        for (int load = 2; load <= 16; load++)
        {
            Assert.NotNull(Find("buttonStyles[0]"));
            LoadMenu();
            // The prompt is due at loads 4, 8, 12 and 16, but never_rate set at load 8 hides it at
            // load 12; the buttons show exactly when the prompt does not.
            Assert.Equal(load % 4 == 0 && load != 12, Find("rateStyles[0]") != null);
            Assert.Equal(Find("rateStyles[0]") == null, Find("buttonStyles[0]") != null);
            if (load == 4)
            {
                Tap("rateStyles[2]");
                Assert.Equal(0, PlayerPrefs.GetInt("never_rate", 0));
            }
            else if (load == 8)
            {
                Tap("rateStyles[1]");
                Assert.Equal(1, PlayerPrefs.GetInt("never_rate", 0));
            }
            else if (load == 12)
            {
                // Clearing the flag lets the prompt return at load 16.
                PlayerPrefs.SetInt("never_rate", 0);
            }
            else if (load == 16)
            {
                Tap("rateStyles[0]");
                Assert.Contains("OpenURL market://details?id=com.quavotro.basketball.shoot.mania", log);
                Assert.Equal(1, PlayerPrefs.GetInt("never_rate", 0));
            }
            Run("wait 0.1");
        }
        Assert.NotNull(Find("buttonStyles[0]"));
    }

    [Fact]
    public void MenuAdShowsThreeSecondsIntoEveryThirdLoad()
    {
        // LoadMenu is the second load; the next one is the third and shows the ad.
        LoadMenu();
        Assert.DoesNotContain(log, line => line.StartsWith("Instantiate showAds"));
        Application.LoadLevel("MenuScene");
        Run("wait 2.9");
        Assert.DoesNotContain(log, line => line.StartsWith("Instantiate showAds"));
        Run("wait 0.2");
        Assert.Single(log, line => line.StartsWith("Instantiate showAds"));
    }

    [Fact]
    public void EscapeQuitsFromMenuAndGame()
    {
        Run("key escape");
        Assert.True(Engine.QuitRequested);
        // Cleared before Play, whose waits would otherwise stop at once.
        Engine.QuitRequested = false;
        Play(0);
        Assert.False(Engine.QuitRequested);
        Run("key escape");
        Assert.True(Engine.QuitRequested);
        Assert.Equal(2, log.Count(line => line == "Quit"));
    }

    [Fact]
    public void AimMeterSweepsUpToFiftyAndBackToZero()
    {
        Play(0);
        List<int> counts = new List<int>();
        for (int i = 0; i < 200; i++)
        {
            Engine.Frame(null);
            // The meter is expected to be the first GUI line of each game frame; -1 marks a frame
            // where it is not.
            counts.Add(Array.IndexOf(Game.aimTextures, Engine.Gui[0].Texture));
        }
        Assert.DoesNotContain(-1, counts);
        int top = counts.IndexOf(50);
        int bottom = counts.IndexOf(0, top);
        // The count rises to 50, falls to 0 and then starts rising again.
        Assert.True(top >= 0 && bottom > top && counts.IndexOf(1, bottom) > bottom);
    }

    [Fact]
    public void TapOnTheBallShootsOnceAndModeZeroRespawnsIt()
    {
        Play(0);
        Vector3 place = Ball.position;
        // A tap away from the ball must neither move it nor hide the distance label.
        Tap(100, 300);
        Assert.Equal(place, Ball.position);
        Assert.NotNull(Find("6.44 m"));
        TapBall();
        Vector3 velocity = Ball.rigidbody.velocity;
        // The hoop lies at lower z than the ball, so a shot toward it has negative z velocity.
        Assert.True(Ball.rigidbody.useGravity && velocity.z < -1 && velocity.y > 1 && Ball.rigidbody.angularVelocity.x >= 5);
        Assert.Null(Find("6.44 m"));
        Vector3 camera = Camera.main.transform.position;
        TapBall();
        // A second tap during the flight leaves the velocity unchanged.
        Assert.Equal(velocity.z, Ball.rigidbody.velocity.z);
        Run("wait 0.5");
        Assert.NotEqual(camera, Camera.main.transform.position);
        // About 4 s after the shot, the ball is back at rest on a new spot with gravity off.
        Run("wait 3.5");
        Assert.False(Ball.rigidbody.useGravity);
        Assert.InRange(Ball.position.x, 72, 84);
        Assert.InRange(Ball.position.z, -14.5f, -2);
        Assert.Equal(Vector3.zero, Ball.rigidbody.velocity);
        Assert.NotNull(Engine.Gui.FirstOrDefault(line => line.Kind == "Label" && line.Text.EndsWith(" m")));
    }

    [Fact]
    public void FiveBallsBasketScoresOnceGivesTheBallBackAndMovesTheSpot()
    {
        Play(1);
        ShootAt(25);
        Run("wait 1");
        Assert.Single(log, line => line == "Play basketAudio");
        Assert.Single(log, line => line.StartsWith("Instantiate particles"));
        Assert.Equal("Score: 50", Shown("Score"));
        // The ball count label is x4+1 while the scored ball is returned, and x5 once it is back.
        Assert.Equal("x4+1", Shown("x"));
        Run("wait 3");
        Assert.Equal("x5", Shown("x"));
        // One basket moves the spot 0.5 m farther out.
        Assert.Equal("5.50 m", Shown("5."));
        ShootAt(50);
        Run("wait 4");
        Assert.Single(log, line => line == "Play basketAudio");
        Assert.Equal("x4", Shown("x"));
        // A miss at meter frame 50 costs a ball and leaves the spot where it was.
        Assert.Equal("5.50 m", Shown("5."));
    }

    // A spawn loop that never ends would hang the frames: the timeout makes it a failure.
    [Fact(Timeout = 20000)]
    public async Task FiveBallsSpotStopsAtTheFarthestCircleOnTheCourt()
    {
        Play(1);
        // Runs the loop as a task so that the test's timeout can end a loop that never stops.
        await Task.Run(() =>
        {
            while (Shown("16.00 m") == null)
            {
                ShootAt(25);
                Run("wait 4.1");
            }
            ShootAt(25);
            Run("wait 4.1");
        });
        // From 5.00 m, 22 baskets of 0.5 m each reach 16.00 m, and the extra shot adds a 23rd that
        // leaves the spot there.
        Assert.Equal(23, log.Count(line => line == "Play basketAudio"));
        Assert.Equal("16.00 m", Shown("16."));
    }

    [Fact]
    public void LastMissedBallEndsTheGame()
    {
        // 40 is below the 50 points of the one basket, so the high score must be replaced.
        PlayerPrefs.SetInt("high_score", 40);
        // With the counter preset to 2, the game over shows the ad.
        PlayerPrefs.SetInt("ad_counter", 2);
        Play(1);
        ShootAt(25);
        Run("wait 4");
        // After one basket the player holds five balls, and five misses at meter frame 0 use them
        // all.
        for (int ball = 5; ball > 0; ball--)
        {
            Assert.NotNull(Find("ıı"));
            ShootAt(0);
            Run("wait 4.1");
        }
        Assert.Equal(50, PlayerPrefs.GetInt("high_score", 0));
        // The trailing space keeps the menu's showAds lines out of the match.
        Assert.Single(log, line => line.StartsWith("Instantiate showAd "));
        Assert.Null(Find("ıı"));
        Run("wait 2");
        // The last of the 20 game-over frames shows 2 s after the final miss.
        Assert.NotNull(Find("gameOverTextures[19]"));
        Run("wait 1");
        Assert.Equal("MenuScene", Application.loadedLevelName);
    }

    [Fact]
    public void PauseFreezesTimeAndMusicUntilResumeOrMainMenu()
    {
        Play(0);
        Tap("ıı");
        Texture meter = Engine.Gui[0].Texture;
        TapBall();
        Run("wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("Pause music", log);
        Assert.Null(Find("ıı"));
        // The meter does not move while time is stopped.
        Assert.Equal(meter, Engine.Gui[0].Texture);
        // A tap on the ball while paused does not shoot it.
        Assert.Equal(Vector3.zero, Ball.rigidbody.velocity);
        Tap("resumeStyle");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("Play music", log.Last());
        TapBall();
        Run("wait 0.5");
        Tap("ıı");
        Vector3 flying = Ball.position;
        Run("wait 5");
        // Paused during a flight, the ball holds its position through 5 s of frames.
        Assert.Equal(flying, Ball.position);
        Tap("mainMenuStyle");
        Assert.Equal("MenuScene", Application.loadedLevelName);
        Assert.Equal(1, Time.timeScale);
    }

    [Theory]
    [InlineData(-2, 0f)]
    [InlineData(3, 0.6f)]
    [InlineData(-4, -0.8f)]
    [InlineData(18, 2.3f)]
    [InlineData(-25, -3f)]
    public void AimOffsetFollowsItsBandsAndTheErrorsSign(int error, float offset)
    {
        // The pairs show that an error of -2 gives no offset and that the offset's sign follows
        // the error's; the script is made outside any scene.
        Assert.Equal(offset, new GameScript().ReturnAimOffset(error));
    }
}
