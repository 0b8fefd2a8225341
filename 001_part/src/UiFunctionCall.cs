using UnityEngine;
using UnityEngine.UI;

public class UiFunctionCall : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Lets UI events in any scene reach the persistent Settings singleton.
    /// </summary>
    public void SetMusicLevel(float musicLvl)
    {
        Settings.settings.SetMusicLevel(musicLvl);
    }
    /// <summary>
    /// Forwards SFX slider changes to Settings, which applies and saves them.
    /// </summary>
    public void SetSfxLevel(float sfxLevel)
    {
        Settings.settings.SetSfxLevel(sfxLevel);
    }
}
