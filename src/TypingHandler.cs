/*
 * Runs the typing game: the player types the current sentence letter by letter, each correct
 * letter colouring the typed prefix and playing a pitched click. Finished words and sentences lift
 * the sub through Rise. FirstTimeInit starts with the fixed intro sentence; finishing it ends
 * intro mode, schedules the leaks and switches the sub on. Init then draws sentences at random
 * from the player and radio lists, removing each one it picks. When both lists are empty the
 * player wins. spareLetters holds the letters absent from the current sentence and supplies leak
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class TypingHandler : MonoBehaviour
{
    public GameScript gs;
    public Text text;
    /// <summary>
    /// Init assigns PlayerSentences or RadioSentences here directly, so removing the chosen
    /// sentence removes it from that list.
    /// </summary>
    public List<string> Sentences;
    public List<string> PlayerSentences;
    public List<string> RadioSentences;
    public List<string> spareLetters;
    string[] Words;
    string Word;
    string Sentence;
    string alphabet = "abcdefghijklmnopqrstuvwxyz";
    string Intro = "turn on the power";
    char Letter;
    int WordCount, LetterCount;
    int CurrentWord, CurrentLetter;
    AudioSource TypeSound;
    AudioSource mmbl;
    AudioSource type;
    string currentTextColor;
    void Start()
    {
        this.mmbl = transform.Find("mmblSound").GetComponent<AudioSource>();
        this.type = transform.Find("TypeSound").GetComponent<AudioSource>();
        TypeSound = this.type;
        this.currentTextColor = "White";
    }

    public string FindSpareLetter()
    {
        if (spareLetters.Count < 1) return "Q";
        else
        {
            string s = spareLetters[UnityEngine.Random.Range(0, spareLetters.Count)];
            spareLetters.Remove(s);
            // When fewer than two letters remain, the pool is refilled from the letters missing in
            // the current sentence; the returned letter is uppercased to match KeyCode names.
            if (spareLetters.Count < 2) PopulateSpareCharacters();
            return s.ToUpper();
        }
    }
    public void FirstTimeInit()
    {
        this.Sentence = this.Intro;
        // For the intro, the spare letters are the 17 that are not t, u, r, n, o, h, e, p or w.
        PopulateSpareCharacters();
        Words = this.Sentence.Split(" "[0]);
        Sentences.Remove(Sentence);
        this.WordCount = Words.Length;
        this.CurrentWord = 0;
        NewWord(true);
    }

    public void PopulateSpareCharacters()
    {
        foreach (char c in alphabet)
        {
            if (Regex.Matches(Sentence, c.ToString()).Count == 0)
            {
                spareLetters.Add(c.ToString());
            }
        }
    }
    void SentenceChoice(bool Player)
    {
        // Player lines use the mumble sound and a white highlight; radio lines use the typing
        // sound and red.
        GameObject.Find("Avatar").GetComponent<Animator>().SetBool("Player", Player);
        if (Player)
        {
            TypeSound = mmbl;
            currentTextColor = "White";
        }
        else
        {
            TypeSound = type;
            currentTextColor = "Red";
        }
    }

    int SwitchSentences()
    {
        if (PlayerSentences.Count > 0) return 1;
        else if (RadioSentences.Count > 0) return 2;
        else return 0;
    }
    void Init()
    {
        // The int Range gives 0 or 1, so each list goes first half the time, with a fall-back to
        // the other list when it is empty.
        if (UnityEngine.Random.Range(0, 2) != 0)
        {
            print("player Natural");
            Sentences = PlayerSentences;
            SentenceChoice(true);
            if (PlayerSentences.Count == 0)
            {
                Sentences = RadioSentences;
                SentenceChoice(false);
            }
        }
        else
        {
            Sentences = RadioSentences;
            SentenceChoice(false);
            if (RadioSentences.Count == 0)
            {
                print("player Fix");
                Sentences = PlayerSentences;
                SentenceChoice(true);
            }
        }
        // At least one list is non-empty here, because NewWord only calls Init after checking.
        Sentence = Sentences[UnityEngine.Random.Range(0, Sentences.Count)];
        // The spare letters are cleared and refilled with the new sentence's missing letters.
        spareLetters.Clear();
        foreach (char c in alphabet)
        {
            if (Regex.Matches(Sentence, c.ToString()).Count == 0)
            {
                spareLetters.Add(c.ToString());
            }
        }
        Words = Sentence.Split(" "[0]);
        Sentences.Remove(Sentence);
        this.WordCount = Words.Length;
        this.CurrentWord = 0;
        NewWord(true);
    }
    void EndIntro()
    {
        gs.introMode = false;
        FindObjectOfType<LeakHandler>().firstLeak();
        GameObject.Find("Sub").GetComponent<Animator>().SetBool("On", true);
    }
    void NewWord(bool firstWord)
    {
        if (!firstWord)
        {
            CurrentWord++;
            // Each word finished after the intro raises the sub by 1.
            if (!gs.introMode) gs.Rise(1);
        }
        // Base case
        if (CurrentWord == WordCount)
        {
            if (gs.introMode)
            {
                EndIntro();
            }
            // If the current list still has sentences, the sub rises 5 and the next one starts;
            // otherwise Init switches lists, and with both empty the player wins.
            if (Sentences.Count > 0)
            {
                gs.Rise(5);
                Init();
            }
            else if (SwitchSentences() > 0)
            {
                Init();
            }
            else
            {
                print("Player Wins");

                gs.Win();

                // Resets the index so that the step below, which still runs after this branch,
                // reads a valid word.
                this.CurrentWord = 0;
            }

        }
        // Also reached after the sentence branch, where CurrentWord is back to 0, so the first
        // word is shown again.
        this.Word = Words[this.CurrentWord];
        text.text = Word;
        // LetterCount is the last index, so a five-letter word ends when CurrentLetter reaches 5.
        this.LetterCount = this.Word.Length - 1;
        this.CurrentLetter = 0;
        NewLetter(true);
    }

    void NewLetter(bool firstLetter)
    {
        if (!firstLetter)
        {
            // Rich-text markup colours the typed prefix: after the second letter of "power", the
            // text is "<color=White>po</color>wer".
            string tempWord = "<color=" + currentTextColor + ">" + Word.Substring(0, CurrentLetter + 1) + "</color>" + Word.Substring(CurrentLetter + 1);
            this.TypeSound.pitch = UnityEngine.Random.Range(0.5f, 1.5f);
            this.TypeSound.Play();
            this.text.text = tempWord;
            CurrentLetter++;
        }
        // NewLetter and NewWord call each other; once the index passes the last letter the word
        // ends, otherwise the next expected letter is stored.
        if (CurrentLetter == LetterCount + 1) NewWord(false);
        else Letter = Word[CurrentLetter];
    }


    // Update is called once per frame
    void Update()
    {
        if (Input.anyKey && !gs.GAMEOVER)
        {
            // Lowercasing lets typed input match the sentence's lowercase letters.
            string pressedLetter = Input.inputString.ToLower();
            if (pressedLetter == Letter.ToString())
            {
                NewLetter(false);
            }
        }
    }
}
