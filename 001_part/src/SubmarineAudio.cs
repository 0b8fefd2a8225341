/*
 * Plays a looping underwater ambience from the attached audio source. A whale call is scheduled
 * first after 15 to 29 whole seconds and then every 30 to 59, with each call scheduling the next.
 * It also exposes a metal cracking clip, which the submarine's damage handling plays.
 */
using UnityEngine;

public class SubmarineAudio : MonoBehaviour
{
    private AudioSource audioSource;
    private AudioClip underwater_sound;
    private AudioClip Whale_sound;
    private AudioClip Metal_Cracking;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = transform.GetComponent<AudioSource>();

        underwater_sound = Resources.Load("audio/underwater_sound", typeof(AudioClip)) as AudioClip;
        Whale_sound = Resources.Load("audio/Whale_sound", typeof(AudioClip)) as AudioClip;
        Metal_Cracking = Resources.Load("audio/Metal_Cracking", typeof(AudioClip)) as AudioClip;

        audioSource.clip = underwater_sound;
        audioSource.loop = true;
        audioSource.Play();

        // The integer Random.Range excludes its upper bound, so the delay is a whole number of
        // seconds.
        Invoke("playWhaleSound", Random.Range(15, 30));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void playWhaleSound()
    {
        audioSource.PlayOneShot(Whale_sound);
        Invoke("playWhaleSound", Random.Range(30, 60));
    }

    public void playMetalCracking()
    {
        // A one-shot plays over the looping ambience without replacing the source's current clip.
        audioSource.PlayOneShot(Metal_Cracking);     
    }
}
