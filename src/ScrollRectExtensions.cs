/*
 * Adds ScrollRect helpers that work on whichever axis the rect scrolls. A coroutine eases the
 * normalized position from a start to an end value over a duration and then runs an optional
 * callback. The other helpers jump straight to the end, the start or a given position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public static class ScrollRectExtensions
{
	public delegate void SimpleMethod();
	/// <summary>
	/// Must be started with StartCoroutine. Passing -1 as p_startPosition means "use the current
	/// position".
	/// </summary>
	public static IEnumerator ScrollTo (this ScrollRect p_scrollRect,float p_endPosition,float p_duration,float p_startPosition = -1,SimpleMethod p_method = null)
	{
		var t = 0f;
		var normalizedPosition = p_scrollRect.vertical ? p_scrollRect.verticalNormalizedPosition : p_scrollRect.horizontalNormalizedPosition;
		var start = p_startPosition != -1 ? p_startPosition : normalizedPosition;

		if (p_scrollRect.vertical) {
			while (t <= 1.0) {
				// t advances by the fraction of the duration that passed this frame. SmoothStep
				// clamps t to 1, so the last step lands exactly on p_endPosition. A zero duration
				// makes t infinite and finishes in one step.
				t += Time.deltaTime / p_duration;
				p_scrollRect.verticalNormalizedPosition = Mathf.Lerp (start, p_endPosition, Mathf.SmoothStep (0f, 1f, t));
				yield return null;
			}
		} else {
			while (t <= 1.0) {
				t += Time.deltaTime / p_duration;
				// The horizontal value is inverted, so for horizontal rects 0 maps to the right
				// end and 1 to the left.
				p_scrollRect.horizontalNormalizedPosition = 1 - Mathf.Lerp (start, p_endPosition, Mathf.SmoothStep (0f, 1f, t));
				yield return null;
			}
		}
		if (p_method != null)
			p_method ();
		yield break;


	}

	public static void ScrollToMax (this ScrollRect p_scrollRect)
	{
		// Vertical rects go to y = 1 (top) and horizontal rects to x = 1 (right end).
		var x = p_scrollRect.vertical ? 0 : 1;
		var y = p_scrollRect.vertical ? 1 : 0;
		p_scrollRect.normalizedPosition = new Vector2 (x, y);
	}

	public static void ScrollToMin (this ScrollRect p_scrollRect)
	{
		var x = p_scrollRect.vertical ? 0 : 0;
		var y = p_scrollRect.vertical ? 0 : 0;
		p_scrollRect.normalizedPosition = new Vector2 (x, y);
	}

	public static void ScrollTo (this ScrollRect p_scrollRect,float p_position)
	{
		// Only the active axis receives p_position, and the other axis is set to 0.
		var x = p_scrollRect.vertical ? 0 : p_position;
		var y = p_scrollRect.vertical ? p_position : 0;
		p_scrollRect.normalizedPosition = new Vector2 (x, y);
	}
}
