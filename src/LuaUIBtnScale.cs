/*
 * Animates this object's uniform scale between floStart and floEnd over duration seconds, then
 * calls an optional Lua callback once. PlayScale or AddPlay sets the start state and turns
 * playback on, and Update then moves floTime frame by frame. The sign of distance sets the
 * direction: positive plays start to end, negative plays end back to start.
 */
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;

public class LuaUIBtnScale : MonoBehaviour
{
	private void Update()
	{
		if (!this.booPlay)
		{
			return;
		}
		// The size of distance acts as a speed factor. With distance 2 and duration 1, the
		// animation finishes in 0.5 seconds.
		this.floTime += Time.deltaTime * this.distance;
		float progress = Mathf.Clamp01(this.floTime / this.duration);
		// With start 1, end 1.2 and duration 0.2, floTime 0.1 gives progress 0.5 and a scale of
		// 1.1.
		float scale = Mathf.Lerp(this.floStart, this.floEnd, progress);
		base.transform.localScale = Vector3.one * scale;
		if (((this.distance > 0 && this.floTime >= this.duration) || (this.distance < 0 && this.floTime <= 0f)) && this.booPlay)
		{
			// The scale snaps to the exact end value so that clamping or frame timing leaves no
			// leftover.
			base.transform.localScale = Vector3.one * ((this.distance <= 0) ? this.floStart : this.floEnd);
			this.booPlay = false;
			this.floTime = ((this.distance <= 0) ? 0f : this.duration);
			if (this.finishCallback != null)
			{
				this.finishCallback.Call();
				// The callback is disposed and cleared right after it runs, so it fires only once
				// per play.
				this.finishCallback.Dispose();
				this.finishCallback = null;
			}
		}
	}

	public void AddPlay(LuaFunction funcFinish)
	{
		this.finishCallback = funcFinish;
		if (this.distance > 0)
		{
			this.floTime = 0f;
		}
		else
		{
			this.floTime = this.duration;
		}
		// Reverse playback begins at floEnd, and floTime starts at duration so it can count down
		// to zero.
		base.transform.localScale = Vector3.one * ((this.distance <= 0) ? this.floEnd : this.floStart);
		this.booPlay = true;
	}

	public void PlayScale(float start, float end, float animDuration, LuaFunction callback)
	{
		this.floStart = start;
		this.floEnd = end;
		this.duration = animDuration;
		this.AddPlay(callback);
	}

	private void OnDestroy()
	{
		if (this.finishCallback != null)
		{
			this.finishCallback.Dispose();
			this.finishCallback = null;
		}
	}

	public float floTime;

	public float floStart = 1f;

	public float floEnd = 1f;

	public float duration = 1f;

	private bool booPlay;

	public int distance = 1;

	private LuaFunction finishCallback;
}
