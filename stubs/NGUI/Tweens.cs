// Stand-in for the UI kit's callbacks, tweens and animation starter (EventDelegate, UITweener,
// TweenPosition, TweenRotation, ActiveAnimation, AnimationOrTween enums).
using System;
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
	public enum EnableCondition { DoNothing, EnableThenPlay }
	public enum DisableCondition { DoNotDisable, DisableAfterForward }
}

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	// Removed from its list after it has run once.
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public void Execute()
	{
		if (mCallback != null) mCallback();
	}

	// Runs every delegate of the list in order and drops the oneShot ones.
	public static void Execute(List<EventDelegate> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate del = list[i];
			del.Execute();
			if (del.oneShot && i < list.Count && list[i] == del)
			{
				list.RemoveAt(i);
				i--;
			}
		}
	}
}

// Moves a value from its start to its end over duration seconds, then turns itself off and runs onFinished.
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mTime;

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mTime = 0f;
		comp.enabled = true;
		return comp;
	}

	void Update()
	{
		mTime += Time.deltaTime;
		float f = duration > 0f ? Math.Min(1f, mTime / duration) : 1f;
		OnUpdate(f);
		if (f < 1f) return;
		// Off before the callbacks, so a callback may start this tween again.
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return comp;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localEulerAngles = Vector3.Lerp(from, to, factor);
	}
}

// Plays a clip on an Animation and, if asked, turns the object off once the clip has ended.
public class ActiveAnimation : MonoBehaviour
{
	Animation mAnim;
	bool mDisableAtEnd;

	public static ActiveAnimation Play(Animation anim, string clipName)
	{
		return Play(anim, clipName, Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
	{
		return Play(anim, clipName, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection,
		EnableCondition enableBeforePlay, DisableCondition disableCondition)
	{
		GameObject go = anim.gameObject;
		if (!go.activeInHierarchy)
		{
			if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
			go.SetActive(true);
		}
		ActiveAnimation aa = go.GetComponent<ActiveAnimation>();
		if (aa == null) aa = go.AddComponent<ActiveAnimation>();
		aa.mAnim = anim;
		aa.mDisableAtEnd = disableCondition == DisableCondition.DisableAfterForward && playDirection == Direction.Forward;
		aa.enabled = true;
		anim.Play(clipName);
		return aa;
	}

	void Update()
	{
		if (mAnim.isPlaying) return;
		enabled = false;
		if (mDisableAtEnd) gameObject.SetActive(false);
	}
}
