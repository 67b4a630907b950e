/*
 * Spreads a set number of resource objects evenly over a sphere and tallies their values. Create
 * runs from the component's context menu and gets positions from PointsOnSphere. It instantiates
 * one prefab per point under this transform, turns each to face outward and gives it a random
 * value. The running sum is kept in totalResourcesGenerated, which GetTotalResources returns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This script is used to generate points on the surface of a sphere.
/// </summary>
public class GenerateResourcePoints : MonoBehaviour
{
    public GameObject planetResourcePrefab;

    public int count;
    public int resMin, resMax;
    public float planetScaleHalf;
    public int totalResourcesGenerated;

    [ContextMenu("Create Points")]
    private void Create()
    {
        // Reset so each run reports only the values rolled in that run.
        totalResourcesGenerated = 0;

        Vector3[] sphereCoordPoints = PointsOnSphere(count, planetScaleHalf);
        for (int i = 0; i < count; i++)
        {
            GameObject terrainResourcePoint = Instantiate(planetResourcePrefab);
            terrainResourcePoint.transform.position = sphereCoordPoints[i];
            terrainResourcePoint.transform.parent = this.transform;

            //Set the up to match the radius of planet
            terrainResourcePoint.transform.up = (terrainResourcePoint.transform.position - this.transform.position).normalized;
            // Integer Random.Range excludes its upper bound, so the +1 makes resMax reachable:
            // resMin 10 and resMax 20 give 10 to 20.
            terrainResourcePoint.GetComponent<PlanetResource>().SetResourceValue(UnityEngine.Random.Range(resMin, resMax + 1));
            totalResourcesGenerated += terrainResourcePoint.GetComponent<PlanetResource>().ResourceValue;
        }
    }

    /// <summary>
    /// Generates n number of points on a spheres surface with equal spacing.
    /// </summary>
    private Vector3[] PointsOnSphere(int n, float scale)
    {
        List<Vector3> points = new List<Vector3>();
        // Golden angle in radians, about 2.4 (137.5 degrees); stepping phi by it keeps
        // neighbouring points from lining up.
        float inc = Mathf.PI * (3 - Mathf.Sqrt(5));
        float off = 2.0f / n;
        float x = 0;
        float y = 0;
        float z = 0;
        float r = 0;
        float phi = 0;

        for (var k = 0; k < n; k++)
        {
            // Heights step evenly from near -1 to near 1, centered in each band: with n 4, off is
            // 0.5 and y runs -0.75, -0.25, 0.25, 0.75.
            y = k * off - 1 + (off / 2);
            r = Mathf.Sqrt(1 - y * y);
            phi = k * inc;
            x = Mathf.Cos(phi) * r;
            z = Mathf.Sin(phi) * r;
            points.Add(new Vector3(x, y, z) * scale);
        }
        Vector3[] vecPoints = points.ToArray();
        return vecPoints;
    }

    public int GetTotalResources()
    {
        return totalResourcesGenerated;
    }
}
