/*
 * Serializable pairing of a background name with a platform prefab.
 */
using UnityEngine;

[System.Serializable]
public class dbgWorldBackground
{
    public string backgroundName;
    public GameObject platformPrefab;
}
