/*
 * Singleton that asks GBNHZshow to show ads keyed by game event ("pause", "upgrade", "entermap",
 * "win") and, outside mission mode, on a real-time interval. Instance finds or creates the
 * component, Awake deactivates any extra copy, and Start keeps the survivor across scene loads.
 * The interval check in Update needs playerHealth from Start.
 */
using System.Collections;
using System.Collections.Generic;
using LANRIDOR;
using UnityEngine;


public class AdsControl : MonoBehaviour
{

    public float intervalAdTime = 180;

    int countPauses = 0;
    int countUpgrades = 0;
    int countWinLose;
    static AdsControl _instance;
    public static AdsControl Instance
    {
        get
        {
            if (_instance == null)

            {
                // An instance already in the scene is reused before a new "AdsControl" object is
                // built.
                _instance = FindObjectOfType<AdsControl>();

                if (_instance == null)
                {
                    GameObject container = new GameObject("AdsControl");
                    _instance = container.AddComponent<AdsControl>();
                }
            }

            return _instance;
        }
    }

	private void Awake()
	{
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            gameObject.SetActive(false);
        }
	}

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        // The win/lose counter survives restarts through PlayerPrefs.
        countWinLose = PlayerPrefs.GetInt("countWinLose", 0);
        playerHealth = Player.Instance.GetAbility<Health>();
    }

    public void CountPauses()
    {
        GBNHZshow.Instance.Show("pause");
    }

    public void CountUpgrades()
    {
        GBNHZshow.Instance.Show("upgrade");
    }

    public void CountMaps()
    {
        GBNHZshow.Instance.Show("entermap");
    }

    public void CountWinLose()
    {
        GBNHZshow.Instance.Show("win");
        // The counter cycles 0, 1, 2, 0: a stored 2 resets to 0, while 0 or 1 is raised by one and
        // saved.
        if (countWinLose == 2)
        {
            countWinLose = 0;
            PlayerPrefs.SetInt("countWinLose", countWinLose);
        }
        else
        {
            countWinLose++;
            PlayerPrefs.SetInt("countWinLose", countWinLose);
        }
    }

    float lastAds;
    public float lastFreeModeAds;

    Health playerHealth;

    void ShowAds()
    {
        lastAds = Time.realtimeSinceStartup;
        GBNHZshow.Instance.Show("interval");
    }

	public void Update()
	{
        if (MissionManager.Instance != null)
        {
            if (!MissionManager.Instance.missionMode)
            {
                // realtimeSinceStartup ignores timeScale and lastFreeModeAds starts at 0, so with
                // intervalAdTime 180 the first free-mode ad can come 180 real seconds after
                // startup.
                if (lastFreeModeAds + intervalAdTime < Time.realtimeSinceStartup)
                {
                    // No interval ad is shown until 10 real seconds have passed since the player
                    // last took damage.
                    if (playerHealth.lastDamage + 10 < Time.realtimeSinceStartup)
                    {
                        // A timeScale near 0 counts as paused, so no interval ad is shown then.
                        if (Time.timeScale > 0.1f)
                        {
                            lastFreeModeAds = Time.realtimeSinceStartup;
                            ShowAds();
                        }
                    }
                }
            }
        }
	}

    public void ShowDelayedAds(float delay)
    {
        StartCoroutine(ShowDelayedAdsCoroutine(delay));
    }

    IEnumerator ShowDelayedAdsCoroutine(float delay)
    {
        // Waits in real time, so the delay still elapses while timeScale is 0.
        float t = Time.realtimeSinceStartup + delay;
        while (t > Time.realtimeSinceStartup)
        {
            yield return 0;
        }

        ShowAds();
    }
}
