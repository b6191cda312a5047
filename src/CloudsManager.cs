/*
 * Every RepeatRate seconds, after a first delay of the same length, instantiates a randomly picked
 * prefab at a randomly picked spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudsManager : MonoBehaviour
{
    public List<Transform> SpawnPositions;
    public List<GameObject> CloudsPrefabsLst;
    public float RepeatRate = 3f;

    void Start()
    {
        // RepeatRate is read once here, so later changes to it do not alter the spawn timing.
        InvokeRepeating("SpawnCloud", RepeatRate, RepeatRate);
    }

    private void SpawnCloud()
    {
        var spawnPosIndex = Random.Range(0, SpawnPositions.Count);

        Instantiate(CloudsPrefabsLst[Random.Range(0, CloudsPrefabsLst.Count)], SpawnPositions[spawnPosIndex].position, Quaternion.identity);
    }
}
