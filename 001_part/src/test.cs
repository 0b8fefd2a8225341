using UnityEngine;

/// <summary>
/// Contains only empty Start and Update methods.
/// </summary>
public class test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
