// Stand-in for LeanTween (Dented Pixel): tweens run frame by frame on the engine stand-in; only the members Norlavia calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTweenRunner runner;
	static int lastId;

	public static void init()
	{
		if (runner == null)
		{
			GameObject go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTweenRunner>();
		}
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, r => callOnUpdate(Lerp(from, to, r)));
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return Add(gameObject, time, r => { });
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		return Add(gameObject, time, r => callOnUpdate(Lerp(from, to, r)));
	}

	public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
	{
		return Add(gameObject, time, r => callOnUpdate(new Vector2(Lerp(from.x, to.x, r), Lerp(from.y, to.y, r))));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = t.position;
		return Add(gameObject, time, r => t.position = Lerp(from, to, r));
	}

	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		Vector3 from = rectTrans.anchoredPosition3D;
		return Add(rectTrans.gameObject, time, r => rectTrans.anchoredPosition3D = Lerp(from, to, r));
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = t.localPosition;
		return Add(gameObject, time, r => t.localPosition = Lerp(from, to, r));
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = t.localPosition.x;
		return Add(gameObject, time, r => t.localPosition = new Vector3(Lerp(from, to, r), t.localPosition.y, t.localPosition.z));
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = t.localPosition.y;
		return Add(gameObject, time, r => t.localPosition = new Vector3(t.localPosition.x, Lerp(from, to, r), t.localPosition.z));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return scale(gameObject.transform, to, time);
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return scale((Transform)rectTrans, to, time);
	}

	static LTDescr scale(Transform t, Vector3 to, float time)
	{
		Vector3 from = t.localScale;
		return Add(t.gameObject, time, r => t.localScale = Lerp(from, to, r));
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = t.localEulerAngles;
		return Add(gameObject, time, r => t.localEulerAngles = Lerp(from, to, r));
	}

	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		return color(rectTrans.GetComponent<Graphic>(), to, time);
	}

	public static LTDescr textColor(RectTransform rectTrans, Color to, float time)
	{
		return color(rectTrans.GetComponent<Text>(), to, time);
	}

	static LTDescr color(Graphic graphic, Color to, float time)
	{
		Color from = graphic.color;
		return Add(graphic.gameObject, time, r => graphic.color = Lerp(from, to, r));
	}

	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr d in tweens)
			if (d.gameObject == gameObject) d.done = true;
		tweens.RemoveAll(d => d.done);
	}

	public static void cancel(GameObject gameObject, int id)
	{
		foreach (LTDescr d in tweens)
			if (d.gameObject == gameObject && d.id == id) d.done = true;
		tweens.RemoveAll(d => d.done);
	}

	static LTDescr Add(GameObject gameObject, float time, Action<float> apply)
	{
		init();
		LTDescr d = new LTDescr(++lastId, gameObject, time, apply);
		tweens.Add(d);
		return d;
	}

	internal static void update()
	{
		foreach (LTDescr d in tweens.ToArray())
		{
			if (d.done) continue;
			if (d.gameObject == null)
			{
				d.done = true;
				tweens.Remove(d);
			}
			else if (d.Step())
			{
				d.done = true;
				tweens.Remove(d);
				if (d.onComplete != null) d.onComplete();
			}
		}
	}

	// Unclamped, so that overshooting eases work, and exactly b at t == 1.
	static float Lerp(float a, float b, float t)
	{
		return t == 1f ? b : a + (b - a) * t;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
	}

	static Color Lerp(Color a, Color b, float t)
	{
		return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
	}
}

class LeanTweenRunner : MonoBehaviour
{
	void Update()
	{
		LeanTween.update();
	}
}
