/*
 * xUnit tests that play the scene Program builds and check the word, depth, fish, leaks, water and
 * end panels. xUnit makes a new instance per test, so the constructor reseeds Random with 1 and
 * reloads the scene before each test. That gives every test a newly built scene and the same
 * random sequence. Type and Wait turn words and seconds into frames, OpenLeaks and Key give the
 * keys that plug open leaks, and PlayIntro brings a test past the start screen and the intro.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test plays the scene that the start builds, a frame of held keys at a time.
public class GameTests
{
    public GameTests()
    {
        UnityEngine.Random.InitState(1);
        Program.Load();
    }

    /// <summary>
    /// An empty frame before each letter releases the held key, so a doubled letter counts twice:
    /// Input.inputString reports only keys not held the frame before. Each letter takes two frames,
    /// 0.2 s.
    /// </summary>
    static void Type(string word)
    {
        foreach (char key in word)
        {
            Engine.Frame("");
            Engine.Frame(key.ToString());
        }
    }

    /// <summary>
    /// Plays seconds × 10 frames, rounded, e.g. 2.5 gives 25. With holdLeaks the held keys are
    /// recomputed every frame, so a leak that opens is held from the next frame.
    /// </summary>
    static void Wait(float seconds, bool holdLeaks = false)
    {
        for (int i = 0; i < System.Math.Round(seconds * 10); i++) Engine.Frame(holdLeaks ? string.Concat(OpenLeaks().Select(Key)) : "");
    }

    static string Key(Leak leak) => leak.indicator.text == "SPACE" ? " " : leak.indicator.text.ToLower();
    static string Word() => Program.typing.text.text;
    static string Depth() => Program.depth.text;
    static float Water() => Program.leakHandler.Water.rectTransform.localPosition.y;
    static List<Leak> OpenLeaks() => Program.leaks.Where(leak => leak.gameObject.activeSelf).ToList();
    static List<string> Sentences() => Program.typing.PlayerSentences.Concat(Program.typing.RadioSentences).ToList();

    /// <summary>Types start and the intro; returns the sentence then on screen.</summary>
    static string PlayIntro()
    {
        Type("start");
        // The start screen closes one frame after the last letter, as the first test shows, so
        // this frame comes before the lists are read.
        Engine.Frame("");
        List<string> sentences = Sentences();
        foreach (string word in "turn on the power".Split(' ')) Type(word);
        // Exactly one sentence must have left the lists during the intro; it is taken as the
        // sentence now on screen.
        return sentences.Except(Sentences()).Single();
    }

    [Fact]
    public void TypingStartShowsTheFirstWord()
    {
        Type("stxart");
        Assert.Equal("start", Program.game.startText.text);
        Engine.Frame("");
        Assert.Null(GameObject.Find("StartScreen"));
        Assert.Equal("turn", Word());
    }

    [Fact]
    public void TheIntroEndsAndALeakOpensWithALetterTheSentenceLacks()
    {
        string sentence = PlayIntro();
        Assert.False(Program.game.introMode);
        Wait(2.5f);
        Assert.Empty(OpenLeaks());
        Wait(1);
        Leak leak = Assert.Single(OpenLeaks());
        Assert.Matches("^[A-Z]$", leak.indicator.text);
        Assert.DoesNotContain(leak.indicator.text.ToLower(), sentence);
    }

    [Fact]
    public void SpareLettersAreAllAbsentFromTheNewSentence()
    {
        string sentence = PlayIntro();
        Assert.DoesNotContain(Program.typing.spareLetters, letter => sentence.Contains(letter));
    }

    [Fact]
    public void TypedWordsColourTheirLettersRiseAndLeadToTheNextSentence()
    {
        string sentence = PlayIntro();
        string word = Word();
        Type(word.Substring(0, 1));
        Assert.Matches("^<color=(White|Red)>" + word[0] + "</color>" + word.Substring(1) + "$", Word());
        Type(word.Substring(1));
        Assert.Equal("94 FT", Depth());
        Assert.NotNull(GameObject.Find("Fish").GetComponent<Image>().sprite);
        List<string> left = Sentences();
        // Types whole words until a sentence leaves the lists, at most ten.
        for (int i = 0; i < 10 && Sentences().Count == left.Count; i++) Type(Word());
        string next = left.Except(Sentences()).Single();
        Assert.NotEqual(sentence, next);
        Assert.Equal(next.Split(' ')[0], Word());
    }

    [Fact]
    public void TheFirstWordAtNinetyFiveFeetShowsTheBigFish()
    {
        PlayIntro();
        GameObject fish = GameObject.Find("Fish");
        Type(Word());
        Assert.Same(Program.game.fishes[9], fish.GetComponent<Image>().sprite);
        Assert.True(fish.GetComponent<Animator>().GetBool("Big"));
        Type(Word());
        Assert.Same(Program.game.fishes[8], fish.GetComponent<Image>().sprite);
        Assert.False(fish.GetComponent<Animator>().GetBool("Big"));
    }

    [Fact]
    public void TheSubSinksBackToNinetyFiveAndTheSeaFloorShowsBelowNinetyFour()
    {
        PlayIntro();
        Type(Word());
        Assert.Equal("94 FT", Depth());
        Assert.Null(GameObject.Find("SeaFloor"));
        // Waits up to 21 frames for the sub to sink from 94 to 94.5; 2 s later it reaches 95 and
        // stays there.
        for (int i = 0; i < 21 && Depth() == "94 FT"; i++) Engine.Frame("");
        Assert.Equal("94.5 FT", Depth());
        Assert.NotNull(GameObject.Find("SeaFloor"));
        Wait(1.9f);
        Assert.Equal("94.5 FT", Depth());
        Wait(0.1f);
        Assert.Equal("95 FT", Depth());
        Wait(4);
        Assert.Equal("95 FT", Depth());
    }

    [Fact]
    public void AHeldLeakIsPluggedDrainsTheWaterAndSeals()
    {
        PlayIntro();
        Wait(3.5f);
        Leak leak = Assert.Single(OpenLeaks());
        float water = Water();
        Wait(3);
        Assert.True(Water() > water);
        Wait(0.1f, true);
        Assert.False(leak.visual.enabled);
        Assert.Equal(0.1f, leak.indicator.color.a);
        Wait(1, true);
        water = Water();
        int open = OpenLeaks().Count;
        Wait(1, true);
        Assert.True(Water() < water);
        // Holds the keys for up to 600 frames (60 s) until the leak's object switches off; open
        // keeps the count from just before the step in which it sealed.
        for (int i = 0; i < 600 && leak.gameObject.activeSelf; i++)
        {
            open = OpenLeaks().Count;
            Wait(0.1f, true);
        }
        Assert.Contains(leak, Program.leakHandler.leaks);
        Assert.True(OpenLeaks().Count >= open);
    }

    [Fact]
    public void ALeakOpenedAgainAfterSealingFloods()
    {
        PlayIntro();
        var opened = new HashSet<Leak>();
        var sealedLeaks = new HashSet<Leak>();
        // Holds every open key for up to 3000 steps of 0.1 s, until each of the three leaks has
        // been seen open and later inactive. Then five seconds without holding must raise the
        // water.
        for (int i = 0; i < 3000 && sealedLeaks.Count < Program.leaks.Length; i++)
        {
            Wait(0.1f, true);
            opened.UnionWith(OpenLeaks());
            sealedLeaks.UnionWith(opened.Where(leak => !leak.gameObject.activeSelf));
        }
        Assert.Equal(Program.leaks.Length, sealedLeaks.Count);
        float water = Water();
        Wait(5);
        Assert.True(Water() > water);
    }

    [Fact]
    public void AFloodedCabinLosesAndRestartBringsBackTheStartScreen()
    {
        PlayIntro();
        for (int i = 0; i < 900 && !Program.game.gameOver.activeSelf; i++) Engine.Frame("");
        Assert.True(Program.game.gameOver.activeSelf);
        Type("restart");
        Assert.EndsWith("restart", Program.game.loseTxt.text);
        // After one more frame the start screen is back. Build never sets startText.text, so it
        // reads empty, and the rebuilt Water image sits at y 0.
        Engine.Frame("x");
        Assert.NotNull(GameObject.Find("StartScreen"));
        Assert.Equal("", Program.game.startText.text);
        Assert.Equal(0, Water());
        Type("start");
        Wait(0.2f);
        Assert.Equal("95 FT", Depth());
    }

    [Fact]
    public void TypingEverySentenceWinsAndRestartBringsBackTheStartScreen()
    {
        PlayIntro();
        for (int i = 0; i < 40 && !Program.game.gameWin.activeSelf; i++) Type(Word());
        Assert.True(Program.game.gameWin.activeSelf);
        Assert.False(Program.game.gameOver.activeSelf);
        Type("restart");
        Assert.EndsWith("restart", Program.game.winTxt.text);
        Engine.Frame("x");
        Assert.NotNull(GameObject.Find("StartScreen"));
    }
}
