using UnityEngine;

using UnityEngine.UI;

public class SetSliderSFXVol : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Relies on Settings.settings being created before this scene loads.
        gameObject.GetComponent<Slider>().value = Settings.settings.volumeSfx;
    }
}
