/*
 * Drives a sonar sweep. While idle, the sonar object sits on a placeholder. Pressing Space while
 * the game is unpaused spends one submarine sonar charge and slides two child objects from their
 * starting local positions to target local positions over five seconds. During the sweep the sonar
 * stops following the placeholder, so the pulse stays where it was fired. When the sweep ends,
 * both children snap back and the sonar rejoins the placeholder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SonarController : MonoBehaviour
{
    public GameObject SonarContainer;
    public GameObject SonarFilterArc;
    public GameObject SonarFilterV;
    public GameObject SubmarineObj;
    public GameObject SonarPlaceHolder;
    public GameObject SonarFilterVTarget;
    public GameObject SonarContainerTarget;

    /// <summary>
    /// Recorded in Start as the positions each sweep starts from and returns to.
    /// </summary>
    private Vector3 SonarContainerDefaultLocalPosition;
    private Vector3 SonarFilterVDefaultLocalPosition;
    private Coroutine MoveSonarCoroutine;
    private AudioSource audioSource;
    private AudioClip clip;
    private Submarine submarine;

    float duration = 5f;
    private bool sonarMoving = false;


    private void Start()
    {
        SonarContainerDefaultLocalPosition = SonarContainer.transform.localPosition;
        SonarFilterVDefaultLocalPosition = SonarFilterV.transform.localPosition;
        submarine = SubmarineObj.GetComponent<Submarine>();
        audioSource = SubmarineObj.GetComponent<AudioSource>();
        clip = Resources.Load("audio/Sonar_Wave", typeof(AudioClip)) as AudioClip;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(SonarFilterVTarget.transform.position, 1);
        Gizmos.DrawSphere(SonarContainerTarget.transform.position, 1);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) && !sonarMoving && !submarine.gamePaused)
            sendSonar();


        if (!sonarMoving)
        {
            transform.position = SonarPlaceHolder.transform.position;
            transform.rotation = SonarPlaceHolder.transform.rotation;
        }
    }

    public void sendSonar()
    {
        // if Sonar charge
        if (submarine.SonarCharge >= 1)
        {
            // This is set before the coroutine starts so that extra key presses and placeholder
            // tracking are held off until the sweep finishes.
            sonarMoving = true;
            MoveSonarCoroutine = StartCoroutine(MoveSonar());
            // A sweep needs at least one whole charge; for example, 1.7 charges leaves 0.7 after
            // firing.
            submarine.SonarCharge -= 1;

            audioSource.PlayOneShot(clip);
        }
        
    }

    IEnumerator MoveSonar()
    {
        for (float t = 0.0f; t < duration; t += Time.deltaTime)
        {
            // With the five-second duration, t = 2.5 gives 0.5 and puts each child halfway. The
            // loop stops short of 1, and the children then return to their defaults instead of
            // resting at the targets.
            var normalizedTime = t / duration;

            SonarFilterV.transform.localPosition = Vector3.Lerp(SonarFilterVDefaultLocalPosition, SonarFilterVTarget.transform.localPosition, normalizedTime);
            SonarContainer.transform.localPosition = Vector3.Lerp(SonarContainerDefaultLocalPosition, SonarContainerTarget.transform.localPosition, normalizedTime);
            yield return null;
        }
        sonarMoving = false;
        SonarContainer.transform.localPosition = SonarContainerDefaultLocalPosition;
        SonarFilterV.transform.localPosition = SonarFilterVDefaultLocalPosition;
    }

}
