// The start: builds the scene that the Unity editor would hold (its objects and inspector values),
// loads it on the stand-in engine in stubs/ and plays it, one line of standard input a frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Build reassigns these on every load, restarts included, so they point at the current scene's
    /// objects; Screen and the tests reach the scripts through them.
    /// </summary>
    public static GameScript game;
    public static TypingHandler typing;
    public static LeakHandler leakHandler;
    public static Leak[] leaks;
    public static Text depth;

    /// <summary>
    /// Called outside a frame, the load runs Build at once and then Awake on active behaviours, so
    /// every field below is set before any script wakes.
    /// </summary>
    public static void Load()
    {
        Engine.AddScene("Sub", Build);
        SceneManager.LoadScene("Sub");
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => new GameObject(name, parent).AddComponent<T>();

    static void Build()
    {
        Add<Camera>("Main Camera");
        Add<Animator>("SeaFloorWindow");
        new GameObject("SeaFloor");
        depth = Add<Text>("DEPTH");
        depth.text = "95 FT";
        Image fish = Add<Image>("Fish");
        fish.gameObject.AddComponent<AudioSource>();
        fish.gameObject.AddComponent<Animator>();
        Add<Animator>("Avatar");
        Add<Animator>("Sub");
        Add<AudioSource>("Plug");
        Image water = Add<Image>("Water");

        typing = Add<TypingHandler>("TypingHandler");
        Add<AudioSource>("mmblSound", typing.gameObject);
        Add<AudioSource>("TypeSound", typing.gameObject);
        typing.text = Add<Text>("Word");
        // The tests count a sentence as used once it has left PlayerSentences or RadioSentences.
        typing.Sentences = new List<string>();
        typing.spareLetters = new List<string>();
        typing.PlayerSentences = new List<string> { "we need air", "hold on tight" };
        typing.RadioSentences = new List<string> { "sub one come in", "keep going up" };

        game = Add<GameScript>("GameScript");
        typing.gs = game;
        Add<AudioSource>("GameOver", game.gameObject);
        Add<AudioSource>("GameWin", game.gameObject);
        game.Water = water;
        // StartText sits under StartScreen, so hiding the panel hides the text through
        // activeInHierarchy, which Screen checks.
        game.startText = Add<Text>("StartText", new GameObject("StartScreen"));
        game.loseTxt = Add<Text>("LoseText", game.gameOver = new GameObject("GameOverPanel"));
        game.loseTxt.text = "The cabin flooded. Type restart: ";
        game.winTxt = Add<Text>("WinText", game.gameWin = new GameObject("GameWinPanel"));
        game.winTxt.text = "You reached the surface! Type restart: ";
        // Switching off wakes nothing, and the texts under these panels count as inactive with
        // them.
        game.gameOver.SetActive(false);
        game.gameWin.SetActive(false);
        // The tests expect fishes[9] on the first word typed and fishes[8] on the second.
        game.fishes = Enumerable.Range(0, 10).Select(i => new Sprite { name = "fish" + i }).ToArray();
        game.fishSounds = Enumerable.Range(0, 10).Select(i => new AudioClip { name = "fish" + i }).ToArray();

        leakHandler = Add<LeakHandler>("LeakHandler");
        Add<AudioSource>("NewLeak", leakHandler.gameObject);
        leakHandler.gs = game;
        leakHandler.Water = water;
        // Each leak starts inactive, so its Leak behaviour gets no Awake, Start or Update until it
        // is switched on.
        leaks = new Leak[3];
        for (int i = 0; i < leaks.Length; i++)
        {
            GameObject leak = new GameObject("Leak" + i);
            leak.AddComponent<AudioSource>();
            leaks[i] = leak.AddComponent<Leak>();
            leaks[i].leakHandler = leakHandler;
            leaks[i].visual = Add<Image>("Spray", leak);
            leaks[i].timer = Add<Image>("Timer", leak);
            leaks[i].indicator = Add<Text>("Key", leak);
            leak.SetActive(false);
        }
        // KeyCode.Space is 32, the space character that Input.GetKey looks for; the tests map the
        // SPACE label back to it.
        leaks[2].SpecialKey = true;
        leaks[2].mainKey = KeyCode.Space;
        leaks[2].Key = "SPACE";
        // ToList gives the handler its own list, so Program.leaks keeps all three for Screen and
        // the tests whatever the handler does to that list.
        leakHandler.leaks = leaks.ToList();
    }

    /// <summary>One line of what the screen shows now.</summary>
    public static string Screen()
    {
        if (game.startText.gameObject.activeInHierarchy) return "start: " + game.startText.text;
        // For example "turn | 95 FT | water 0 | Q leaking 1.00" with one open leak.
        string screen = typing.text.text + " | " + depth.text + " | water " + leakHandler.Water.rectTransform.localPosition.y;
        foreach (Leak leak in leaks.Where(leak => leak.gameObject.activeInHierarchy))
        {
            screen += " | " + leak.indicator.text + (leak.Leaking ? " leaking " : " plugged ") + leak.timer.fillAmount.ToString("0.00");
        }
        foreach (Text end in new[] { game.loseTxt, game.winTxt }.Where(end => end.gameObject.activeInHierarchy))
        {
            screen += " | " + end.text;
        }
        return screen;
    }

    static void Main()
    {
        Load();
        // shown starts null, so the first frame always prints; after that a line is printed only
        // when the screen changes, stamped with game time, e.g. frame 25 gives 2.5s.
        string line, shown = null;
        while ((line = System.Console.ReadLine()) != null)
        {
            Engine.Frame(line);
            string screen = Screen();
            if (screen != shown) System.Console.WriteLine((Engine.frame / 10f).ToString("0.0") + "s " + (shown = screen));
        }
    }
}
