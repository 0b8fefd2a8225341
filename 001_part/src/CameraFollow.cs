/*
 * Keeps this camera at the fixed offset from the followed object that was measured at start,
 * reapplying it every frame.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public GameObject objectToFollow;
    private Vector3 positionDiff;

    void Start()
    {
        positionDiff = objectToFollow.transform.position - transform.position;
    }


    void Update()
    {
        transform.position = objectToFollow.transform.position - positionDiff;
    }
}
