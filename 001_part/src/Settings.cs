/*
 * Holds game-wide settings in one instance that survives scene loads, and any later copy destroys
 * itself in Awake. At start it restores the music and sound-effect volumes from player prefs,
 * falling back to the current field values, pushes them to the audio mixer and then loads the main
 * menu.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class Settings : MonoBehaviour
{
    public AudioMixer masterMixer;

    public static Settings settings;

    public float volumeSfx = 0f;
    public float volumeMusic = 0f;
    public float volumeMaster = 0f;

    public float difficulity = 1f;

    public bool extraLight = false;

    public float currentScore = 0f;

    private void Awake()
    {
        if (settings == null)
        {
            DontDestroyOnLoad(gameObject);
            settings = this;
        }
        else if (settings != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        setSounds();
        SceneManager.LoadScene("MainMenu");
    }

    void Update()
    {

    }

    private void setSounds()
    {
        // Ses Level'leri
        volumeMusic = PlayerPrefs.GetFloat("volumeMusic", volumeMusic);
        volumeSfx = PlayerPrefs.GetFloat("volumeSfx", volumeSfx);

        SetMusicLevel(volumeMusic);
        SetSfxLevel(volumeSfx);
    }

    /// <summary>
    /// Each setter applies the level to the mixer's exposed parameter and also saves it, so
    /// setSounds restores it on the next launch.
    /// </summary>
    public void SetMusicLevel(float musicLvl)
    {
        masterMixer.SetFloat("musicVol", musicLvl);
        PlayerPrefs.SetFloat("volumeMusic", musicLvl);
    }
    public void SetSfxLevel(float sfxLevel)
    {
        masterMixer.SetFloat("sfxVol", sfxLevel);
        PlayerPrefs.SetFloat("volumeSfx", sfxLevel);

    }

   
}
