/*
 * Keeps a pool of idle leaks and a list of open ones, opens leaks over time and moves the water
 * image. StartLeaks opens MaxLeaks leaks, three seconds apart at first and then 5 to 19 seconds
 * apart. After that, new leaks come only when a plugged leak calls AddLeak and NewLeak. Each
 * active leak calls Flood or DrainWater every second, and both adjust the shared waterLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeakHandler : MonoBehaviour
{
    public GameScript gs;
    public List<Leak> leaks;
    List<Leak> activeLeaks;
    int MaxLeaks = 2, totalLeaks;
    public Image Water;
    float waterLevel = -100;
    AudioSource NewLeakSound;
    public int leakCount;
    void Start()
    {
        activeLeaks = new List<Leak>();
        NewLeakSound = transform.Find("NewLeak").GetComponent<AudioSource>();

    }

    public void AddLeak(Leak lk)
    {
        leaks.Add(lk);
        activeLeaks.Remove(lk);
    }

    public void NewLeak()
    {
        // At most two leaks are open at once; any request beyond that is dropped.
        if (activeLeaks.Count < MaxLeaks)
        {
            NewLeakSound.Play();
            // The pool must not be empty here; the int range excludes its upper bound, so any
            // pooled leak can be chosen.
            Leak leak = leaks[Random.Range(0, leaks.Count)];
            this.activeLeaks.Add(leak);
            this.leaks.Remove(leak);
            // Activating first runs the leak's Awake on its first activation, which finds the
            // TypingHandler that Init uses.
            leak.gameObject.SetActive(true);
            leak.Init();
        }
    }

    public void firstLeak()
    {
        Invoke("StartLeaks", 3f);
    }
    public void StartLeaks()
    {
        if (this.totalLeaks < this.MaxLeaks)
        {
            this.totalLeaks++;
            this.NewLeak();
            Invoke("StartLeaks", Random.Range(5, 20));
        }
    }

    public void Flood() {
        if (waterLevel < -15)
        {
            // The image's y position is six times the level, so -100 places it at -600.
            Water.rectTransform.localPosition = new Vector2(0, waterLevel * 6);
            // From -100, 43 flood calls bring the level to -14, and the next call ends the game.
            waterLevel += 2f;
        } else {
            gs.GameOver();
        }
    }

    public void DrainWater()
    {
        // Drains by 1 per call but stops at -95, above the starting -100.
        if (waterLevel > -95f)
        {
            waterLevel--;
            Water.rectTransform.localPosition = new Vector2(0, waterLevel * 6);
        }
    }
}
