/*
 * Serializable holder pairing a PoolItem with a name and tag.
 */
using UnityEngine;

[System.Serializable]
public class AssetDetails {
	public PoolItem pi;
	public string Name;
	public string Tag;
}
