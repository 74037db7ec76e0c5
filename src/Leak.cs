/*
 * Models one hole in the hull that the player plugs by holding its key. While the key is held, the
 * leak counts as plugged, hides its visual and fades its label; when the key is released it leaks
 * again, with sound. Start launches three self-rescheduling loops: CheckForLeaks floods or drains
 * the water through the LeakHandler, CoolDown ticks a counter, and progressTimer advances plug
 * progress. At progress 1 the leak deactivates, returns to the handler's pool and requests a new
 * leak, and Init later re-arms it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Leak : MonoBehaviour
{
    public bool Leaking;
    public LeakHandler leakHandler;
    public TypingHandler typeHandler;
    public string Key;
    public KeyCode mainKey;
    public bool SpecialKey;
    public Image visual;
    public Image timer;
    public Text indicator;
    /// <summary>
    /// pluggedValue runs from 0 to 1 and grows by interval, which is 1/timeOut, on each plug step.
    /// </summary>
    float timeOut, interval, pluggedValue;
    /// <summary>
    /// Set to 5 on each plug step and decremented every 0.1 s by CoolDown, so steps come at least
    /// about half a second apart.
    /// </summary>
    int timerCoolDown;
    AudioSource leakingSound;
    AudioSource plug;
    bool plugging;

    void Awake()
    {
        typeHandler = FindObjectOfType<TypingHandler>();
        leakingSound = GetComponent<AudioSource>();
        plug = GameObject.Find("Plug").GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Special leaks keep the key set in the inspector; the others draw from the
        // TypingHandler's pool of letters missing from the sentence being typed.
        if (!this.SpecialKey) this.Key = typeHandler.FindSpareLetter();
        indicator.text = Key;
        CoolDown();
        CheckForLeaks();
        progressTimer();
    }

    public void Init()
    {
        if (!this.SpecialKey) this.Key = typeHandler.FindSpareLetter();
        indicator.text = Key;
        pluggedValue = 0;
        // The int overload excludes its upper bound, so timeOut is 5 to 19; with 10, interval is
        // 0.1 and ten plug steps, about five seconds of holding, close the leak.
        timeOut = UnityEngine.Random.Range(5, 20);
        interval = 1 / timeOut;
        // playLeak runs before Leaking is set, because it only starts the sound when the leak was
        // not already leaking.
        playLeak();
        Leaking = true;
    }
    void progressTimer()
    {
        if (!this.Leaking && this.gameObject.activeInHierarchy && this.timerCoolDown == 0)
        {
            this.timerCoolDown = 5;
            if (pluggedValue >= 1)
            {
                this.gameObject.SetActive(false);
                Leaking = false;
                leakHandler.AddLeak(this);
                leakHandler.NewLeak();
            }
            this.timer.fillAmount = 1 - pluggedValue;
            pluggedValue += interval;
        }
        Invoke("progressTimer", 0.5f);
    }
    void CoolDown()
    {
        if (timerCoolDown > 0) timerCoolDown--;
        Invoke("CoolDown", 0.1f);
    }
    // Update is called once per frame
    void Update()
    {
        if (this.gameObject.activeInHierarchy)
        {
            KeyCode pressedLetter;
            if (SpecialKey) pressedLetter = mainKey;
            else pressedLetter = (KeyCode)System.Enum.Parse(typeof(KeyCode), Key);
            if (Input.GetKey(pressedLetter))
            {
                if (!plugging) {
                    // The plugging flag makes the plug sound play once per press rather than on
                    // every held frame.
                    this.plugging = true;
                    this.plug.Play();
                } 
                // stopLeak runs before Leaking is cleared, because it only acts when the state
                // actually changes.
                stopLeak();
                Leaking = false;
                visual.enabled = false;
                indicator.color = new Color(1, 1, 1, .1f);
            }
            else
            {
                playLeak();
                plugging = false;
                Leaking = true;
                visual.enabled = true;
                indicator.color = new Color(1, 1, 1, 1f);
            }
        } else {
            Leaking = false;
            plugging = false;
        }
    }

    void playLeak()
    {
        if (!Leaking) {
            leakingSound.Play();
        }
    }

    void stopLeak()
    {
        if (Leaking) {
            leakingSound.Stop();
        }
    }

    void CheckForLeaks()
    {

        // Reschedules every second for the life of this object, as Start begins it only once, and
        // floods or drains only while the object is active.
        if (this.gameObject.activeInHierarchy)
        {
            if (this.Leaking)
            {
                leakHandler.Flood();
            }
            else
            {
                leakHandler.DrainWater();
            }
        }
        Invoke("CheckForLeaks", 1);
    }
}
