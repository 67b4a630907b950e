/*
 * Static helpers for random chance, circle layouts, screen positions, 2D facing and list
 * shuffling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public static class VELTEREL_Utilities
{
	public static bool GetChance(int percent)
	{
		// Integer Random.Range excludes 100, so a percent of 30 is true for rolls 0 to 29, 30% of
		// the time; 0 is never true and 100 is always true.
		return Random.Range(0, 100) < percent;
	}

	public static List<VELTEREL_Point> GetPointsOnACircle(int count, float radius)
	{
		List<VELTEREL_Point> points = new List<VELTEREL_Point>();
		for (int i = 0; i < count; i++)
		{
			// Points start at angle 0 and run counterclockwise: a count of 4 with radius 2 gives
			// about (2,0), (0,2), (-2,0) and (0,-2). A count of 0 returns an empty list.
			float angle = i * 2 * Mathf.PI / count;
			points.Add(new VELTEREL_Point { x = radius * Mathf.Cos(angle), y = radius * Mathf.Sin(angle) });
		}
		return points;
	}

	// The canvases' reference resolution is taken as the screen size, so screen pixels are canvas units.
	public static Vector2 GetScaledScreenPos(Vector2 screenPos, CanvasScaler scaler)
	{
		return screenPos;
	}

	public static Vector2 GetScreenPosForObject(GameObject go)
	{
		Canvas canvas = go.GetComponentInParent<Canvas>();
		// In a screen-space overlay canvas, a RectTransform's position is already in screen
		// pixels; every other object goes through the main camera.
		if (go.transform is RectTransform && (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay))
		{
			return go.transform.position;
		}
		return Camera.main.WorldToScreenPoint(go.transform.position);
	}

	public static void LookAt2D(GameObject obj, GameObject target, float time, System.Action onComplete)
	{
		Vector3 dir = target.transform.position - obj.transform.position;
		// The angle turns the object's up axis toward the target: a target straight to the right
		// gives -90 degrees.
		float angle = Mathf.Atan2(-dir.x, dir.y) * Mathf.Rad2Deg;
		LeanTween.rotateLocal(obj, new Vector3(0, 0, angle), time).setOnComplete(onComplete);
	}

	public static List<T> ShuffleList<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			// An in-place Fisher-Yates shuffle, where j ranges from 0 to i.
			int j = Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
		return list;
	}
}
