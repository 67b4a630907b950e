/*
 * Data-only component: two flags and a min/max count, both defaulting to 1.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour {
    public bool isSingleUse;
    public bool isActiveAfterReturn;
    public int minCount = 1;
    public int maxCount = 1;
}
