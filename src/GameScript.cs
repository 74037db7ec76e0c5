/*
 * Drives the round's flow and the submarine's depth. Typing "start" on the start screen begins
 * play and hands off to the TypingHandler, and once the game has ended, typing "restart" reloads
 * the scene. During play, depth drifts down by 0.5 every two seconds through the self-rescheduling
 * Sink. Rise, called by the typing code, lifts it and swaps the fish sprite and sound. GameOver
 * and Win share the GAMEOVER flag, so whichever is called first is the only one that takes effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameScript : MonoBehaviour
{
    /// <summary>
    /// Depth in feet, where larger is deeper; it starts at the 95 ceiling that Sink never exceeds,
    /// since Sink adds 0.5 only below 95 and Rise subtracts whole numbers.
    /// </summary>
    float depth = 95f;
    public Image Water;
    public GameObject gameOver;
    public GameObject gameWin;
    public Text resText;
    public Text winTxt;
    public Text loseTxt;
    public Text startText;
    char letter;
    string restart = "restart";
    string start = "start";
    /// <summary>
    /// Progress through whichever keyword is being typed; the "start" and "restart" prompts share
    /// it, so it is reset after starting and when the game ends.
    /// </summary>
    int letterNumber;
    public bool GAMEOVER, GAMESTARTED;
    public bool introMode = true;
    AudioSource GameOverSound;
    AudioSource GameWinSound;
    AudioSource MusicSound;
    AudioSource LlamaSound;
    Camera cam;
    public Sprite[] fishes;
    public AudioClip[] fishSounds;
    public Animation fishAnim;
    private Text depthGuage;
    private GameObject seaFloor;
    private Animator seaFloorWindow;
    // Start is called before the first frame update
    void Start() {
        seaFloorWindow = GameObject.Find("SeaFloorWindow").GetComponent<Animator>();
        seaFloor = GameObject.Find("SeaFloor");
        depthGuage = GameObject.Find("DEPTH").GetComponent<Text>();
        cam = FindObjectOfType<Camera>();
        letter = this.restart[0];
        Sink();
        GameOverSound = this.transform.Find("GameOver").GetComponent<AudioSource>();
        GameWinSound = this.transform.Find("GameWin").GetComponent<AudioSource>();

    }
    public void Rise(int amount = 5) {
        // Depth in tens, rounded half away from zero, minus one picks the fish: 95 gives 9.5, then
        // 10, index 9, and 44 gives 4, index 3. Depth is read before it is reduced.
        GameObject.Find("Fish").GetComponent<Image>().sprite = fishes[(int)System.Math.Round(this.depth / 10, System.MidpointRounding.AwayFromZero) - 1];
        GameObject.Find("Fish").GetComponent<AudioSource>().clip = fishSounds[(int)System.Math.Round(this.depth / 10, System.MidpointRounding.AwayFromZero) - 1];
        GameObject.Find("Fish").GetComponent<AudioSource>().Play();
        // Only depth 95 rounds to index 9 and sets the Big flag; 94.5 gives 9.45, which rounds to
        // 9, index 8, so every other depth clears it.
        if ((int)System.Math.Round(this.depth / 10, System.MidpointRounding.AwayFromZero) - 1 == 9) {
            GameObject.Find("Fish").GetComponent<Animator>().SetBool("Big", true);
        } else {
            GameObject.Find("Fish").GetComponent<Animator>().SetBool("Big", false);
        }
        depth -= amount;
    }
    public void Sink() {
        if (depth < 95) depth += 0.5f;
        // Rescheduling on every call keeps this loop running for the object's lifetime, whether or
        // not play has started.
        Invoke("Sink", 2f);
    }
    public void GameOver() {
        if (!GAMEOVER) {
            print("Game Over");
            letterNumber = 0;
            GameOverSound.Play();
            GAMEOVER = true;
            gameOver.SetActive(true);
            // Points resText at the lose panel's text so the restart letters typed in Update
            // appear there; Win does the same with the win text.
            this.resText = this.loseTxt;
        }
    }

    public void Win() {
        if (!GAMEOVER) {
            letterNumber = 0;
            GameWinSound.Play();
            GAMEOVER = true;
            gameWin.SetActive(true);
            this.resText = this.winTxt;
        }

    }
    // Update is called once per frame
    void Update() {
        if (!GAMESTARTED) {
            if (letterNumber < start.Length) {
                // inputString holds this frame's typed characters, so only an exact single-letter
                // match advances; any other key is ignored rather than resetting progress.
                if (Input.inputString == start[letterNumber].ToString()) {
                    letterNumber += 1;
                    this.startText.text += Input.inputString;
                }
            } else {
                GameObject.Find("StartScreen").SetActive(false);
                GAMESTARTED = true;
                FindObjectOfType<TypingHandler>().FirstTimeInit();
                letterNumber = 0;
            }
        } else if (GAMEOVER && Input.anyKeyDown) {
            if (letterNumber < restart.Length) {
                if (Input.inputString == restart[letterNumber].ToString()) {
                    letterNumber += 1;
                    this.resText.text += Input.inputString;
                }
            } else {
                // Reloading the active scene resets every object to its scene state.
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        } else if (!GAMEOVER && GAMESTARTED) {
            depthGuage.text = this.depth + " FT";
            // Red rises and green falls with depth, giving (0.95, 0.05, 0) at depth 95.
            depthGuage.color = new Color(depth / 100, 1 - depth / 100, 0);
            seaFloorWindow.SetFloat("Depth", depth);
            if (depth > 94) seaFloor.SetActive(true);
            else seaFloor.SetActive(false);

            // With t = 1 Lerp returns its target, so the background is set directly: at depth 95
            // it is (0, 0.05, 0.2875), lightening toward cyan near the surface.
            cam.backgroundColor = Color.Lerp(cam.backgroundColor, new Color(0, 1 - .01f * depth, 1 - .0075f * depth), 1);
        }

    }
}
