/*
 * Persists sound and music volumes. Awake loads both from PlayerPrefs into the sliders, defaulting
 * to 1. Update then copies the slider values into the volume fields and writes them back to
 * PlayerPrefs every frame, so any slider change is saved straight away.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour {
    private static SettingsManager instance;

    [Header("GUI")]
    public Slider soundSlider;
    public Slider musicSlider;

    [Header("Sounds")]
    public AudioSource[] soundEffects;
    public AudioSource music;
    public float soundVolume = 1f;
    public float musicVolume = 1f;

    public static SettingsManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<SettingsManager>();
            }
            return instance;
        }
    }

    void Awake() {
        LoadPlayerPrefs();
    }

    void Update() {
        soundVolume = soundSlider.value;
        musicVolume = musicSlider.value;
        PlayerPrefs.SetFloat("soundVolume", soundVolume);
        PlayerPrefs.SetFloat("musicVolume", musicVolume);
    }

    void LoadPlayerPrefs() {     
        soundVolume = PlayerPrefs.GetFloat("soundVolume", 1f);
        musicVolume = PlayerPrefs.GetFloat("musicVolume", 1f);
        // Both sliders must be assigned, as Awake and Update read them.
        soundSlider.value = soundVolume;
        musicSlider.value = musicVolume;
    }
}
