using UnityEngine;

using UnityEngine.UI;

public class SetSliderMusicVol : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Settings.settings must already exist, so this scene has to load after the Settings
        // object has run its Awake.
        gameObject.GetComponent<Slider>().value = Settings.settings.volumeMusic;
    }

}
