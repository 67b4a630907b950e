/*
 * Holds one resource's type and an inspector-visible amount, read through ResourceValue and
 * overwritten only via SetResourceValue.
 */
using UnityEngine;

public class PlanetResource : MonoBehaviour
{
    public ResourceManager.ResourceType resType;
    [SerializeField]
    private int resourceValue;

    #region Properties
    public int ResourceValue
    {
        get { return resourceValue; }
    }
    #endregion

    #region Public API
    public void SetResourceValue(int val)
    {
        resourceValue = val;
    }
    #endregion
}
