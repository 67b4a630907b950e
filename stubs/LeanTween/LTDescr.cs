// Stand-in for LeanTween's LTDescr (Dented Pixel): one running tween and its fluent settings; only the members Norlavia calls.
using System;
using UnityEngine;

public class LTDescr
{
	internal readonly GameObject gameObject;
	internal Action onComplete;
	internal bool done;
	readonly float time;
	readonly Action<float> apply;
	readonly int startFrame = Time.frameCount;
	LeanTweenType ease = LeanTweenType.linear;
	bool ignoreTimeScale;
	float passed;

	internal LTDescr(int id, GameObject gameObject, float time, Action<float> apply)
	{
		this.id = id;
		this.gameObject = gameObject;
		this.time = time;
		this.apply = apply;
	}

	public int id { get; private set; }

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
	{
		ignoreTimeScale = useUnScaledTime;
		return this;
	}

	// Advances one frame (never the frame the tween was made in); true once the tween has reached its end.
	internal bool Step()
	{
		if (Time.frameCount == startFrame) return false;
		passed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (passed >= time)
		{
			apply(1f);
			return true;
		}
		apply(Ease(passed / time));
		return false;
	}

	float Ease(float r)
	{
		switch (ease)
		{
			case LeanTweenType.easeInOutQuad: return r < 0.5f ? 2f * r * r : 1f - 2f * (1f - r) * (1f - r);
			case LeanTweenType.easeOutCubic: return 1f - (1f - r) * (1f - r) * (1f - r);
			case LeanTweenType.easeOutQuint: return 1f - (1f - r) * (1f - r) * (1f - r) * (1f - r) * (1f - r);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(r * Math.PI / 2);
			case LeanTweenType.easeInBack: return r * r * (2.70158f * r - 1.70158f);
			default: return r;
		}
	}
}
