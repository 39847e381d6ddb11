/*
 * Drives the two scenes that Program builds through the stub player loop and checks fades, scene
 * loads, scores, hearts and printed sounds as a player would see them. The constructor sends
 * Console output to a StringWriter, so assertions on sound and log lines read that buffer, and it
 * rebuilds the scene list. Each test then starts a scene with Player.Start, whose load clears
 * objects, timers and coroutines. The helpers press Space or click a button and then run one frame
 * so the input is handled. Tests share the static player state and Console, which is why parallel
 * runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using SlimeEngine.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's scenes through the stand-in's player loop, as a player would.
public class GameTests
{
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // xUnit makes a new instance for each test, so each test reads only its own output.
        Console.SetOut(output);
        Program.Build();
    }

    private static void Press()
    {
        // Press only queues the key; the next frame moves it into Input.down, where GetKeyDown
        // sees it for that frame alone.
        Player.Press(KeyCode.Space);
        Player.Run(Player.FrameTime);
    }

    private static void Click(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        Player.Run(Player.FrameTime);
    }

    private static CoinFlip StartCoinFlip(int seed)
    {
        // A fixed seed makes the flips repeat: with seed 3 the tests expect heads first, and with
        // seed 6 five tails in a row.
        UnityEngine.Random.InitState(seed);
        Player.Start(1);
        // One frame runs so that every behaviour's Start has run before the test reads the coin.
        Player.Run(Player.FrameTime);
        return GameObject.Find("Coin").GetComponent<CoinFlip>();
    }

    private static void Flip()
    {
        Press();
        Press();
        // Two presses, as a player starts a spin and then a flip, then 7.25 s for the flip to
        // settle before the test reads it.
        Player.Run(7.25f);
    }

    [Fact]
    public void MainMenuFadesFromBlackAndHidesTheFadeAfterOneSecond()
    {
        Player.Start(0);
        Player.Run(0.25f);
        // 0.25 s is 16 frames, and the expected 0.5 equals 1 minus the fadeSpeed of 2 times 0.25.
        Assert.Equal(0.5f, BlackFade.instance.GetComponent<Image>().color.a, 0.01f);
        Player.Run(0.7f);
        // After 16 + 45 = 61 frames, about 0.95 s, the fade still shows; Run(0.1f) then adds 7
        // frames, reaching about 1.06 s.
        Assert.True(BlackFade.instance.gameObject.activeSelf);
        Player.Run(0.1f);
        Assert.False(BlackFade.instance.gameObject.activeSelf);
    }

    [Fact]
    public void PlayFadesToBlackAndLoadsTheCoinFlipAfterOneAndAHalfSeconds()
    {
        Player.Start(0);
        Player.Run(1.1f);
        Click("Play");
        // The click's own frame plus 90 frames make about 1.42 s, still before the load; 7 more
        // frames reach about 1.53 s, and a load takes effect at the end of a frame.
        Player.Run(1.4f);
        Assert.Equal(1f, BlackFade.instance.GetComponent<Image>().color.a);
        Assert.Equal(0, Player.LoadedScene);
        Player.Run(0.1f);
        Assert.Equal(1, Player.LoadedScene);
        Assert.NotNull(GameObject.Find("Coin"));
    }

    [Fact]
    public void ExitQuitsTheGame()
    {
        Player.Start(0);
        Click("Exit");
        // Exit quits inside the click, so Run, which checks HasQuit, runs no frame after it.
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void SpaceSpinsThenFlipsAndResetsAfterSpinDuration()
    {
        CoinFlip coin = StartCoinFlip(3);
        Press();
        Assert.True(coin.anim.GetBool("Spin"));
        Assert.True(coin.blurBackground.activeSelf);
        Click("Flip");
        Assert.True(coin.anim.GetBool("StartFlipping"));
        Assert.Contains("AudioSource plays CoinFlip", output.ToString());
        Player.Run(coin.spinDuration);
        Assert.False(coin.anim.GetBool("Spin") || coin.anim.GetBool("StartFlipping") || coin.blurBackground.activeSelf);
    }

    [Fact]
    public void SpaceDoesNothingWhileAFlipIsUnderWay()
    {
        CoinFlip coin = StartCoinFlip(3);
        Press();
        Press();
        // Three seconds in, the flip is still under way, so the third Space must not start a spin.
        Player.Run(3f);
        Press();
        Assert.False(coin.anim.GetBool("Spin"));
    }

    [Fact]
    public void HeadsRewardsFoodAndComboThenTailsTakesTenPercentRoundedUp()
    {
        CoinFlip coin = StartCoinFlip(3);
        Flip();
        Assert.Equal("Points: 1300", coin.ScoreText.text);
        Assert.Equal("Combo: 1", coin.ComboText.text);
        Assert.Equal("Cake", coin.foodSpriteRenderer.sprite.name);
        Assert.Equal(coin.head, coin.spr.sprite);
        Assert.Contains("AudioSource plays ChestOpen", output.ToString());
        // Tails takes 10% rounded up: 100.5 rounds up to 101, and 1005 − 101 = 904.
        coin.score = 1005;
        Flip();
        Assert.Equal("Points: 904", coin.ScoreText.text);
        Assert.Equal("Combo: 0", coin.ComboText.text);
        Assert.Equal(1, coin.GetMaxCombo());
        Assert.Equal(coin.tail, coin.spr.sprite);
    }

    [Fact]
    public void EachTailsTakesAHeartUntilGameOverStopsFlipping()
    {
        CoinFlip coin = StartCoinFlip(6);
        // With seed 6, each of the five flips is tails, taking the hearts from 5 down to 0.
        for (int lives = 4; lives >= 0; lives--)
        {
            Flip();
            Assert.Equal(lives, coin.heartObjects.Count(heart => heart.activeSelf));
        }
        Assert.True(coin.gameOverScreen.activeSelf);
        Press();
        Assert.False(coin.anim.GetBool("Spin"));
    }

    [Fact]
    public void ChanceCostsFiveHundredAndStopsAtOneHundredPercent()
    {
        CoinFlip coin = StartCoinFlip(0);
        Click("Chance");
        Assert.Equal("Points: 500", coin.ScoreText.text);
        // 2500 pays for five more upgrades at 500 each; the last printed line must end in 100%.
        coin.score = 2500;
        for (int i = 0; i < 5; i++)
        {
            Click("Chance");
        }
        Assert.EndsWith(" 100%", output.ToString().TrimEnd());
    }

    [Fact]
    public void BonusCostsFiveHundredAndMultipliesTheReward()
    {
        CoinFlip coin = StartCoinFlip(3);
        Click("Bonus");
        Assert.Equal("Points: 500", coin.ScoreText.text);
        Flip();
        Assert.Equal("Points: 950", coin.ScoreText.text);
    }

    [Fact]
    public void UpgradeWithTooFewPointsFlashesTheButtonRedAndFadesBack()
    {
        CoinFlip coin = StartCoinFlip(0);
        // One point below the 500 cost, so both clicks fail and the buttons flash red.
        coin.score = 499;
        Image chance = coin.IncreaseChanceButton.GetComponent<Image>();
        Color original = chance.color;
        Click("Chance");
        Click("Bonus");
        Assert.Equal(Color.red, chance.color);
        Assert.Equal(Color.red, coin.IncreaseScoreButton.GetComponent<Image>().color);
        // Half a second, 32 frames, restores the original color, and the score is unchanged.
        Player.Run(0.5f);
        Assert.Equal(original, chance.color);
        Assert.Equal(499, coin.score);
    }

    [Fact]
    public void PauseStopsGameTimeAndResumeGoesOn()
    {
        StartCoinFlip(0);
        Click("Pause");
        // Stub time advances by FrameTime times timeScale, so a pause that zeroes timeScale keeps
        // the fade on screen however many frames run.
        Player.Run(2f);
        Assert.True(BlackFade.instance.gameObject.activeSelf);
        Click("Resume");
        Player.Run(1f);
        Assert.False(BlackFade.instance.gameObject.activeSelf);
    }

    [Fact]
    public void MenuFadesToBlackAndLoadsTheMainMenuEvenWhenPaused()
    {
        StartCoinFlip(0);
        Player.Run(1f);
        Click("Pause");
        Click("Menu");
        Assert.True(BlackFade.instance.gameObject.activeSelf);
        Player.Run(1.4f);
        // The click's frame plus 90 frames, about 1.42 s, leave scene 1 loaded; 7 more frames,
        // about 1.53 s, bring the main menu.
        Assert.Equal(1, Player.LoadedScene);
        Player.Run(0.1f);
        Assert.Equal(0, Player.LoadedScene);
    }

    [Fact]
    public void SpriteAnimationLoopsThroughItsSprites()
    {
        Player.Start(0);
        SpriteRenderer slime = GameObject.Find("Slime").GetComponent<SpriteRenderer>();
        string shown = "";
        // 64 frames make one second; shown gains a name each time the displayed sprite changes.
        for (int frame = 0; frame < 64; frame++)
        {
            Player.Run(Player.FrameTime);
            // A null sprite reads as the empty string, which every string ends with, so nothing is
            // added.
            if (!shown.EndsWith(slime.sprite?.name ?? ""))
            {
                shown += slime.sprite.name;
            }
        }
        Assert.StartsWith("Slime1Slime2Slime3Slime1Slime2", shown);
    }

    [Fact]
    public void SpriteAnimationThatDoesNotLoopEndsAndDisablesItself()
    {
        Player.Start(0);
        // Though made after Player.Start, the object still joins the scene, since the GameObject
        // constructor adds itself to the player's list.
        GameObject slime = new GameObject("Jump");
        slime.AddComponent<SpriteRenderer>();
        SpriteAnimation animation = slime.AddComponent<SpriteAnimation>();
        int starts = 0, ends = 0;
        UnityEvent onAnimStart = new UnityEvent(), onAnimEnd = new UnityEvent();
        onAnimStart.AddListener(() => starts++);
        onAnimEnd.AddListener(() => ends++);
        Program.SetField(animation, "loop", false);
        Program.SetField(animation, "sprites", new[] { new Sprite { name = "Up" }, new Sprite { name = "Down" } });
        Program.SetField(animation, "onAnimStart", onAnimStart);
        Program.SetField(animation, "onAnimEnd", onAnimEnd);
        Player.Run(1f);
        Assert.Equal((2, 1), (starts, ends));
        Assert.False(animation.enabled);
        Assert.Equal("Down", slime.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void AudioManagerPlaysTheNamedSoundOnly()
    {
        StartCoinFlip(0);
        AudioManager.instance.PlaySFX("ChestOpen");
        AudioManager.instance.PlaySFX("Drum");
        // Trim drops the final newline; these two lines must be the whole output, so the unknown
        // name plays nothing.
        Assert.Equal("AudioSource plays ChestOpen\nAudioManager: no sound named Drum", output.ToString().Trim());
    }
}
