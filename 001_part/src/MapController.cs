/*
 * Builds an endless chain of map sets. At start it collects the pool object's children tagged as
 * map sets and clones one at the origin. Each time this object enters an entry trigger, the
 * trigger's parent becomes the current set, and a new random set is cloned one fixed step further
 * along x. Two picks in a row never choose the same set while the pool holds more than one.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapController : MonoBehaviour
{
    private GameObject activeMapsContainer;
    private GameObject mapPool;
    private GameObject currentMapSet;
    private Submarine submarine;
    // Map Variables
    private List<GameObject> maps = new List<GameObject>();
    private List<GameObject> activeMaps = new List<GameObject>();
    private int currentMapIndex = -1;
    private Vector3 newMapSetPosition = Vector3.zero;
    private Vector3 distanceBtwMaps = new Vector3(500, 0, 0);


    void Start()
    {
        submarine = gameObject.GetComponent<Submarine>();
        mapPool         = GameObject.Find("MapPool");
        activeMapsContainer = GameObject.Find("ActiveMapsContainer");
        for (int i = 0; i < mapPool.transform.childCount; i++)
        {
            GameObject obj = mapPool.transform.GetChild(i).gameObject;
            if(obj.CompareTag("mapSet"))
            {
                maps.Add(obj);
            }
        }
        getRandomMap();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!collider.gameObject.CompareTag("enterTrigger"))
        {
            return;
        }    
        
        Debug.Log("Giriş yapıldı. " + collider.gameObject.name);
        Debug.Log("parent . " + collider.gameObject.transform.parent.gameObject.name);

        currentMapSet = collider.gameObject.transform.parent.gameObject;

        Debug.Log("currentMapSet: " + currentMapSet.name + " - " + currentMapSet.transform.position);
        // The trigger is destroyed so passing through it again cannot spawn a second set ahead of
        // the same map.
        Destroy(collider.gameObject);

        // For example, a current set at x = 1000 puts the next clone at x = 1500.
        newMapSetPosition = currentMapSet.transform.position + distanceBtwMaps;

        getRandomMap();
    }
    private void getRandomMap()
    {
        int randomIndex = Random.Range(0, maps.Count);

        // random değer current map ile aynı çıkarsa başka random aldırıyorum.
        while(currentMapIndex == randomIndex && maps.Count > 1)
        {
            randomIndex = Random.Range(0, maps.Count);
        }
        currentMapIndex = randomIndex;

        GameObject go = maps[randomIndex];

        // The clone goes under the active container and is activated explicitly, so it shows even
        // if its pool template is inactive.
        GameObject cloneMapObj = (GameObject)Instantiate(go, newMapSetPosition, go.transform.rotation, activeMapsContainer.transform);
        cloneMapObj.SetActive(true);
    }
}
