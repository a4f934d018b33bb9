/*
 * Plays the game through whole sessions and checks what the player sees and hears: the round
 * start, the bar layout and its twins, dragging, scoring, red segments ending a round, revive,
 * scene reloads, the sound setting, ads and the remove-ads purchase. Each test first calls Launch,
 * which resets saved settings, platform and store state and then starts a fresh controller. Tests
 * drive play with text commands to Host.Run and read the scene back by object name. Pass and
 * EndRound build on Next and Drag, waiting frame by frame until the score or round state changes,
 * and Output captures printed messages for assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Controller of the current run; a scene load replaces the instance, so Launch and Reload must
    /// refresh this field or later asserts read a dead controller.
    /// </summary>
    GameController game;

    // A new run of the game as its start begins it: no saved settings, a store not yet set up.
    void Launch(Action before = null)
    {
        // A Unity object converts to false once destroyed, so this skips both a first launch and
        // an already unloaded instance.
        if (GameController.Instance)
            GameController.Instance.BackToHome();   // the last run lets go of the shared video ad
        Application.platform = RuntimePlatform.Android;
        PlayerPrefs.DeleteAll();
        Store.approves = false;
        // Static store state would otherwise carry a finished purchase into the next test;
        // clearing it makes the store look never initialised.
        typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Runs after the reset but before the launch, so settings or the platform seeded here are
        // what the game reads at start.
        before?.Invoke();
        Host.Launch();
        game = GameController.Instance;
    }

    // What the game and the stand-ins print while it runs.
    static string Output(Action run)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            // Restored in finally so a failing assertion inside run leaves the console working for
            // later tests.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    static void Drag(float dx)
    {
        // Drag(1) sends "drag 100" and moves every bar one world unit; the invariant culture keeps
        // a decimal point whatever the machine locale.
        Host.Run(FormattableString.Invariant($"drag {dx * 100}"));
    }

    // Back home as the game's code does it: the scene loads at the next frame.
    void Reload()
    {
        game.BackToHome();
        Host.Run("wait 1");
        game = GameController.Instance;
    }

    static Vector3 At(string name) => GameObject.Find(name).transform.position;

    static bool Shown(Component c) => c.gameObject.activeInHierarchy;

    GameObject[] Next()
    {
        // The next bar is numbered GameScore + 1; finding none means it was just passed and
        // destroyed while the score still lags a frame.
        if (!GameObject.Find("Bar" + (game.GameScore + 1)))
            Host.Run("wait 1");    // the score counts a passed bar at the next frame
        return new[] { GameObject.Find("Bar" + (game.GameScore + 1)), GameObject.Find("Bar" + (game.GameScore + 1) + "_dup") };
    }

    // Drags the gap between the next bar and its twin under the ball and lets the ball fall past it.
    void Pass()
    {
        int score = game.GameScore;
        // Sorting by centre x puts the left bar first, so the gap runs from b[0].max.x to
        // b[1].min.x. With those at 0.5 and 2.5, the drag is -1.5 and the gap centre lands on x =
        // 0, the ball's column.
        Bounds[] b = Next().Select(g => g.GetComponent<Collider2D>().bounds).OrderBy(x => x.center.x).ToArray();
        Drag(-(b[0].max.x + b[1].min.x) / 2);
        // Capped at 100 frames so a missed gap cannot hang the test.
        for (int i = 0; i < 100 && game.GameScore == score; i++)
            Host.Run("wait 1");
    }

    // Plays down to a bar with a red segment and drags the red under the ball.
    void EndRound()
    {
        for (int i = 0; i < 20 && game.IsGameActive; i++)
        {
            // Skip(1) drops the bar's own collider, the first one returned, leaving only red
            // segments; the one nearest x = 0 needs the smallest drag.
            Transform red = Next().SelectMany(g => g.GetComponentsInChildren<Collider2D>().Skip(1))
                .Select(c => c.transform).OrderBy(t => Mathf.Abs(t.position.x)).FirstOrDefault();
            // Early bars carry no red segment, so they are passed until one with red comes up.
            if (red == null)
            {
                Pass();
                continue;
            }
            Drag(-red.position.x);
            // Gives the ball time to fall onto the red segment.
            Host.Run("wait 60");
        }
        Assert.False(game.IsGameActive);
    }

    [Fact]
    public void RoundStartsAtLaunch()
    {
        Launch();
        GameUI ui = game.GameUI;
        Assert.True(game.IsGameActive);
        Assert.Equal(0, At("Ball").x);
        // The ball starts three units above the origin while the camera sits at 0, which the
        // camera test relies on.
        Assert.Equal(3, At("Ball").y, 1);
        Assert.Equal(1, At("Bar1").x);
        for (int k = 1; k <= game.maxBarCount; k++)
        {
            // Bars are three units apart from y = -2: Bar1 at -2, Bar5 at -14.
            Assert.Equal(-2 - 3 * (k - 1), At("Bar" + k).y, 3);
            Assert.InRange(At("Bar" + k).x, -3, 3);
        }
        Assert.Null(GameObject.Find("Bar6"));
        // With no saved best the display shows 1, the same default the game-over test reads the
        // saved best with.
        Assert.Equal("Best Score: 1", ui.bestScoreText.text);
        Assert.DoesNotContain(new Component[] { ui.gameOverText, ui.reviveText, ui.restartText, ui.rateText, ui.shareText, ui.background }, Shown);
        Assert.True(Shown(ui.adRemoveButton));
        Assert.True(game.backgroundParticles.isPlaying);
    }

    [Fact]
    public void EachBarHasATwinAndFromScoreTwoARedSegmentSizedByTheScore()
    {
        Launch();
        Assert.Equal(1 - 5.625f, At("Bar1_dup").x, 3);    // one screen width away
        Assert.Single(GameObject.Find("Bar1").GetComponentsInChildren<Collider2D>());

        foreach (var (score, min, max) in new[] { (2, 0.1f, 0.2f), (100, 0.4f, 0.5f), (300, 0.7f, 0.8f) })
        {
            // The score is set before the bar is created because its red segment is sized when the
            // bar starts, which PlayerLoop.Step runs.
            typeof(GameController).GetProperty("GameScore").SetValue(game, score);
            GameObject bar = UnityEngine.Object.Instantiate(game.barPrefab, new Vector3(1, -100, 0), Quaternion.identity);
            bar.name = "Tier" + score;
            PlayerLoop.Step();
            foreach (GameObject twin in new[] { bar, GameObject.Find(bar.name + "_dup") })
            {
                Transform red = twin.transform.GetChild(0);
                Bounds white = twin.GetComponent<Collider2D>().bounds, r = red.GetComponent<Collider2D>().bounds;
                Assert.Equal("Enemy", red.gameObject.tag);
                Assert.InRange(r.size.x / white.size.x, min, max);
                // Together with the next check, this keeps the red segment inside the white bar's
                // horizontal bounds.
                Assert.InRange(r.min.x, white.min.x, r.max.x);
                Assert.InRange(r.max.x, r.min.x, white.max.x);
            }
        }
    }

    [Fact]
    public void DraggingMovesEveryBarAndWrapsOnlyDuringARound()
    {
        Launch();
        float x2 = At("Bar2").x;
        Drag(1);
        Assert.Equal(x2 + 1, At("Bar2").x, 3);
        Assert.Equal(2, At("Bar1").x, 3);
        // The twin stays 5.625 to the left here, at -3.625.
        Assert.Equal(2 - 5.625f, At("Bar1_dup").x, 3);
        Assert.False(Shown(game.GameUI.bestScoreText) || Shown(game.GameUI.sfxToggle) || Shown(game.GameUI.adRemoveButton));

        Drag(-5);
        Assert.Equal(-3, At("Bar1").x, 3);
        // Moving Bar1 to -3 would push its twin to -8.625, but it appears at 2.625 instead: the
        // twin jumped to the other side.
        Assert.Equal(-3 + 5.625f, At("Bar1_dup").x, 3);

        EndRound();
        Vector3 before = At("Bar" + (game.GameScore + 1));
        Drag(1);
        // Once the round is over a drag leaves the bars where they are.
        Assert.Equal(before.x, At("Bar" + (game.GameScore + 1)).x);
    }

    [Fact]
    public void PassingABarScoresAndReplacesIt()
    {
        Launch();
        Host.Run("wait 60");
        Assert.Contains("Sound: Scored", Output(Pass));
        Assert.Equal(1, game.GameScore);
        Assert.Equal("1", game.GameUI.scoreText.text);
        Assert.Null(GameObject.Find("Bar1"));
        Assert.Null(GameObject.Find("Bar1_dup"));
        // The replacement bar continues the spacing below the last one: -2 - 3 × 5 = -17.
        Assert.Equal(-17, At("Bar6").y, 3);
    }

    [Fact]
    public void CameraFollowsTheBallDownNeverUp()
    {
        Launch();
        Assert.Equal(0, Camera.main.transform.position.y);
        Host.Run("wait 60");
        // After the fall starts, the camera keeps two units below the ball.
        Assert.Equal(At("Ball").y - 2, Camera.main.transform.position.y, 3);
        Pass();
        Assert.Equal(At("Ball").y - 2, Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void TouchingRedEndsTheRound()
    {
        Launch();
        Assert.Contains("Ad: interstitial", Output(EndRound));
        GameUI ui = game.GameUI;
        GameObject ball = GameObject.Find("Ball");
        Assert.False(ball.GetComponent<Renderer>().enabled);
        Assert.NotEqual(RigidbodyType2D.Dynamic, ball.GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal("New Best!", ui.gameOverText.text);
        // The best is saved as the round's score, read with the same default of 1 that the display
        // uses.
        Assert.Equal(game.GameScore, PlayerPrefs.GetInt("BestScore", 1));
        Assert.True(new Component[] { ui.background, ui.bestScoreText, ui.gameOverText, ui.reviveText, ui.restartText, ui.rateText }.All(Shown));
        Assert.Equal(Color.white, ui.reviveText.color);

        // A second launch in the same test seeds a best of 100, so an ordinary round ends with
        // "Game Over!".
        Launch(() => PlayerPrefs.SetInt("BestScore", 100));
        EndRound();
        Assert.Equal("Game Over!", game.GameUI.gameOverText.text);
        Assert.Equal("Best Score: 100", game.GameUI.bestScoreText.text);
    }

    [Fact]
    public void ReviveBringsTheBallBackOnceAfterTheVideo()
    {
        Launch();
        EndRound();
        GameUI ui = game.GameUI;
        // Captured before the revive so the checks below refer to the bars where the ball died.
        GameObject[] bars = Next();
        Assert.Contains("Ad: rewarded video", Output(() => Host.Run("tap revive")));
        Assert.DoesNotContain(new Component[] { ui.background, ui.gameOverText, ui.reviveText, ui.restartText, ui.rateText }, Shown);
        // The round resumes only after frames have run, not on the tap itself.
        Assert.False(game.IsGameActive);

        Host.Run("wait 60");
        GameObject ball = GameObject.Find("Ball");
        Assert.True(game.IsGameActive);
        Assert.True(ball.GetComponent<Renderer>().enabled);
        Assert.True(ball.GetComponentsInChildren<ParticleSystem>().Single(p => p.name == "Fade").isPlaying);
        // The red segments of those bars are switched off so the revived ball can land without
        // dying again.
        Assert.All(bars, bar => Assert.False(bar.transform.GetChild(0).gameObject.activeSelf));
        Assert.Equal(Color.white, ui.reviveText.color);
        Host.Run("wait 60");
        Assert.InRange(At("Ball").y, bars[0].transform.position.y, bars[0].transform.position.y + 1);

        Assert.Contains("Ad: interstitial", Output(EndRound));
        // The revive is offered only once; the second death hides it.
        Assert.False(Shown(ui.reviveText));
    }

    [Fact]
    public void BackKeyAfterARoundAndRestartReloadTheSceneKeepingTheBest()
    {
        Launch();
        Host.Run("wait 60");
        Pass();
        Host.Run("back");
        // During a round the back key neither reloads nor resets the score.
        Assert.Same(game, GameController.Instance);
        Assert.Equal(1, game.GameScore);

        EndRound();
        int best = game.GameScore;
        Host.Run("back");
        Host.Run("wait 1");    // a scene loads at the next frame
        Assert.NotSame(game, GameController.Instance);
        game = GameController.Instance;
        Assert.Equal(0, game.GameScore);
        Assert.Equal("Best Score: " + best, game.GameUI.bestScoreText.text);
        // After the reload the banner count is 1 again, not 2.
        Assert.Equal(1, BannerView.shown);

        EndRound();
        // Unlike the back key, restart is checked without waiting a frame.
        Host.Run("tap restart");
        Assert.NotSame(game, GameController.Instance);
        Assert.True(GameController.Instance.IsGameActive);
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        Launch();
        EndRound();
        Assert.Contains("OpenURL market://details?id=", Output(() => Host.Run("tap rate")));
    }

    [Fact]
    public void SoundSettingIsShownSavedAndGatesTheScoredSound()
    {
        Launch(() => PlayerPrefs.SetInt("SfxSetting", 0));
        Assert.False(game.GameUI.sfxToggle.isOn);
        Host.Run("wait 60");
        // With the setting off, passing a bar prints no Scored sound.
        Assert.DoesNotContain("Scored", Output(Pass));

        Launch();
        Host.Run("tap sound");
        // One tap saves 0 and a second tap saves 1, so the setting is kept in PlayerPrefs.
        Assert.Equal(0, PlayerPrefs.GetInt("SfxSetting", 1));
        Host.Run("tap sound");
        Assert.True(game.GameUI.sfxToggle.isOn);
        Assert.Equal(1, PlayerPrefs.GetInt("SfxSetting", 0));
    }

    [Fact]
    public void AdsAreRequestedAtStart()
    {
        Launch();
        Assert.Equal(1, BannerView.shown);
        Assert.Equal(Color.white, game.GameUI.reviveText.color);
        Assert.Contains("Ad: interstitial", Output(EndRound));
    }

    [Fact]
    public void RemoveAdsIsDeclinedUnpaidAndOnceApprovedRemovesTheAds()
    {
        Launch();
        GameUI ui = game.GameUI;
        // The store declines while approval is off; the flag stays false and the banner stays.
        Assert.Contains("PaymentDeclined", Output(() => Host.Run("tap removeads")));
        Assert.False(game.IsAdRemovedPaid);
        Assert.Equal(1, BannerView.shown);

        Store.approves = true;
        Host.Run("tap removeads");
        Assert.False(Shown(ui.adRemoveButton));
        Assert.Equal(0, BannerView.shown);
        Assert.Equal(1, PlayerPrefs.GetInt("AdRemovePaid", 0));

        // Owned already while the saved choice is lost: the purchase restores it.
        PlayerPrefs.DeleteAll();
        // Reload, unlike Launch, keeps the store state, so the purchase is still owned after the
        // saved flag is wiped.
        Reload();
        Assert.Equal(1, BannerView.shown);
        Assert.Contains("DuplicateTransaction", Output(() => Host.Run("tap removeads")));
        Assert.True(game.IsAdRemovedPaid);
        Assert.Equal(0, BannerView.shown);

        Reload();
        Assert.False(Shown(game.GameUI.adRemoveButton));
        Assert.Equal(0, BannerView.shown);
        Assert.Equal(Color.white, game.GameUI.reviveText.color);
        // With ads removed, ending a round prints no interstitial.
        Assert.DoesNotContain("Ad: interstitial", Output(EndRound));

        // Saved as paid while the store holds no receipt: the ads come back, the interstitial too.
        Launch(() => PlayerPrefs.SetInt("AdRemovePaid", 1));
        Assert.Equal(1, BannerView.shown);
        Assert.Contains("Ad: interstitial", Output(EndRound));
    }

    [Fact]
    public void RestorePurchasesAsksTheStoreOnlyOnApplePlatforms()
    {
        Launch();
        Assert.Contains("Not supported on this platform. Current = Android", Output(() => Host.Run("tap restore")));

        // The platform is set in the before hook because the game reads it at start.
        Launch(() => Application.platform = RuntimePlatform.IPhonePlayer);
        Assert.Contains("RestorePurchases continuing: True", Output(() => Host.Run("tap restore")));
    }

    [Fact]
    public void ShareIsNeverShown()
    {
        Launch();
        EndRound();
        Assert.False(Shown(game.GameUI.shareText));
        // The host reports the share control as having nothing to tap.
        Assert.Contains("nothing to tap: share", Output(() => Host.Run("tap share")));
    }
}
