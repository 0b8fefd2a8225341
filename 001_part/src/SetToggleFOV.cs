/*
 * Shows the shared settings' extra light flag on this toggle at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetToggleFOV : MonoBehaviour
{
    void Start()
    {
        gameObject.GetComponent<Toggle>().isOn = Settings.settings.extraLight;
    }
}
