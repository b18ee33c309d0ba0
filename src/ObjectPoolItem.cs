/*
 * One pool's settings, serializable so it can be edited in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPoolItem
{
    public GameObject objectToPool;
    public string poolName;
    public int amountToPool;
    public bool shouldExpand = true;
}
