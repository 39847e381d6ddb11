// The start: does the Unity player's part. It builds the main menu (scene 0) and the coin flip
// (scene 1) in code, as their scene files would, loads scene 0 and plays typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SlimeEngine.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Build();
        Player.Start(0);
        Console.WriteLine(Screen());
        string line;
        // The loop ends on quit or when standard input closes, since ReadLine then returns null.
        while (!Player.HasQuit && (line = Console.ReadLine()) != null)
        {
            // Split with a count of 2 keeps everything after the first space as one argument, so
            // "click Play" gives the command "click" and the argument "Play".
            string[] words = line.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            // Every accepted command runs at least one frame: seconds keeps FrameTime unless a
            // wait command parses a number into it.
            float seconds = Player.FrameTime;
            if (words[0] == "space")
            {
                Player.Press(KeyCode.Space);
            }
            else if (words[0] == "click" && GameObject.Find(argument)?.GetComponent<Button>() is Button button)
            {
                // A name that matches no active object, or an object without a Button, fails the
                // pattern above and falls through to the last test, which reports it as unknown.
                button.onClick.Invoke();
            }
            else if (words[0] != "wait" || !float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                // Reached for any other word, for wait with no number, or for a number written
                // with a decimal comma, since parsing uses the invariant culture; no frame runs
                // then.
                Console.WriteLine($"unknown command: {line}");
                continue;
            }
            // Run rounds up to whole frames, so "wait 0.1" runs 7 frames of 1/64 s, because 0.1 ×
            // 64 = 6.4.
            Player.Run(seconds);
            Console.WriteLine(Player.HasQuit ? "the game has quit" : Screen());
        }
    }

    // What the screen shows, in one line.
    public static string Screen()
    {
        // The fade is read through BlackFade.instance rather than by name, and is reported only
        // while its object is active; alpha prints with two decimals.
        string fade = BlackFade.instance.gameObject.activeSelf ? $"fade {BlackFade.instance.GetComponent<Image>().color.a:0.00}" : "no fade";
        // Any scene other than 0 is read as the coin flip, so this part needs the Coin object that
        // BuildCoinFlip makes.
        if (Player.LoadedScene == 0)
        {
            // The sprite is null until something assigns one, and then an empty name prints.
            return $"main menu | {fade} | slime {GameObject.Find("Slime").GetComponent<SpriteRenderer>().sprite?.name}";
        }
        CoinFlip coin = GameObject.Find("Coin").GetComponent<CoinFlip>();
        return $"coin flip | {fade} | {coin.ScoreText.text} | {coin.ComboText.text} | coin {coin.spr.sprite?.name ?? "-"}"
            + $" | hearts {coin.heartObjects.Count(heart => heart.activeSelf)} | game over {(coin.gameOverScreen.activeSelf ? "shown" : "hidden")}"
            + (Time.timeScale == 0 ? " | paused" : "");
    }

    /// <summary>
    /// The list index is the scene number that Player.Start and LoadScene take, so the order must
    /// stay menu then coin flip; clearing first lets each test call Build again without adding
    /// duplicates.
    /// </summary>
    public static void Build()
    {
        Player.Scenes.Clear();
        Player.Scenes.Add(BuildMainMenu);
        Player.Scenes.Add(BuildCoinFlip);
    }

    // Sets a serialized private field, as Unity's scene loading does.
    public static void SetField(object target, string field, object value)
    {
        // Only instance fields that are not public are found; a wrong name makes GetField return
        // null, and SetValue then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static void BuildMainMenu()
    {
        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        menu.blackFade = BuildFade();
        // Click commands and tests look these buttons up by name with GameObject.Find.
        BuildButton("Play").onClick.AddListener(() => menu.LoadScene(1));
        BuildButton("Exit").onClick.AddListener(menu.ExitGame);
        GameObject slime = new GameObject("Slime");
        slime.AddComponent<SpriteRenderer>();
        SpriteAnimation animation = slime.AddComponent<SpriteAnimation>();
        // These fields are set after AddComponent has already run Awake, but before the first
        // frame runs Start.
        SetField(animation, "sprites", new[] { Blank("Slime1"), Blank("Slime2"), Blank("Slime3") });
        SetField(animation, "onAnimStart", new UnityEvent());
        SetField(animation, "onAnimEnd", new UnityEvent());
    }

    private static void BuildCoinFlip()
    {
        BlackFade blackFade = BuildFade();
        GameObject audio = new GameObject("Audio");
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        // The source is assigned after AddComponent has called Awake, so it is in place by the
        // time PlaySFX reads it.
        audioManager.audioSource = audio.AddComponent<AudioSource>();
        // Tests expect these names to be printed, for example "AudioSource plays ChestOpen" after
        // a heads flip.
        audioManager.sounds = new[] { "CoinFlip", "ChestOpen" }.Select(name => new Sound { name = name, clip = new AudioClip { name = name } }).ToArray();

        GameObject coinObject = new GameObject("Coin");
        CoinFlip coin = coinObject.AddComponent<CoinFlip>();
        coin.spr = coinObject.AddComponent<SpriteRenderer>();
        coin.anim = coinObject.AddComponent<Animator>();
        // CoinFlipClip fetches CoinFlip and Animator through GetComponent in each Update, so both
        // must sit on this same object.
        coinObject.AddComponent<CoinFlipClip>();
        coin.blackFade = blackFade;
        coin.head = Blank("head");
        coin.tail = Blank("tail");
        coin.foodSpriteRenderer = new GameObject("Food").AddComponent<SpriteRenderer>();
        coin.foodRewards = new[] { ("Apple", 100), ("Cheese", 200), ("Cake", 300) }
            .Select(food => new CoinFlip.FoodReward { foodName = food.Item1, foodSprite = Blank(food.Item1), scoreValue = food.Item2 }).ToArray();
        coin.chestAnim = new GameObject("Chest").AddComponent<Animator>();
        coin.chestTwoAnim = new GameObject("ChestTwo").AddComponent<Animator>();
        coin.foodAnim = new GameObject("FoodReward").AddComponent<Animator>();
        coin.foodTwoAnim = new GameObject("FoodTwoReward").AddComponent<Animator>();
        coin.blurBackground = new GameObject("Blur");
        // The blur starts hidden; a test expects it to show once Space starts a spin.
        coin.blurBackground.SetActive(false);
        coin.ScoreText = new GameObject("Score").AddComponent<TextMeshProUGUI>();
        coin.ComboText = new GameObject("Combo").AddComponent<TextMeshProUGUI>();
        coin.useLives = true;
        coin.heartObjects = Enumerable.Range(1, 5).Select(i => new GameObject($"Heart{i}")).ToArray();
        coin.gameOverScreen = new GameObject("GameOver");
        // These two buttons are only handed to the coin; no listener is added to them here.
        coin.IncreaseChanceButton = BuildButton("Chance");
        coin.IncreaseScoreButton = BuildButton("Bonus");
        BuildButton("Flip").onClick.AddListener(coin.StartFlippingCoin);
        BuildButton("Pause").onClick.AddListener(coin.PauseGame);
        BuildButton("Resume").onClick.AddListener(coin.ResumeGame);
        BuildButton("Menu").onClick.AddListener(() => coin.LoadScene(0));
    }

    private static BlackFade BuildFade()
    {
        GameObject fade = new GameObject("Fade");
        Image image = fade.AddComponent<Image>();
        // Opaque black, so each scene opens fully covered.
        image.color = new Color(0, 0, 0, 1);
        BlackFade blackFade = fade.AddComponent<BlackFade>();
        // fadeScreen is private and is set by reflection, while fadeSpeed is public.
        SetField(blackFade, "fadeScreen", image);
        blackFade.fadeSpeed = 2;
        return blackFade;
    }

    private static Button BuildButton(string name)
    {
        GameObject button = new GameObject(name);
        // The Image gives each button a color, which tests read from IncreaseChanceButton.
        button.AddComponent<Image>();
        return button.AddComponent<Button>();
    }

    private static Sprite Blank(string name)
    {
        // Sprites carry only a name; tests compare them by reference or by that name.
        return new Sprite { name = name };
    }
}

// Stands in for the coin's flip clip, whose animation events call FlipCoin and then SetCoinSprite.
public class CoinFlipClip : MonoBehaviour
{
    /// <summary>
    /// Holds the StartFlipping value from the last frame.
    /// </summary>
    private bool flipping;

    void Update()
    {
        bool startFlipping = GetComponent<Animator>().GetBool("StartFlipping");
        // Only a change from false to true fires, so the bool must drop back to false before
        // another flip can fire.
        if (startFlipping && !flipping)
        {
            GetComponent<CoinFlip>().FlipCoin();
            GetComponent<CoinFlip>().SetCoinSprite();
        }
        flipping = startFlipping;
    }
}
