/*
 * Flies a pooled UI item along a randomly bent path toward a target point and, when it arrives,
 * credits a currency amount to the account. A caller first registers handlers with addCallbacks,
 * which runs the deploy handlers at once. The caller then calls init to set the target, type,
 * speed and amount, and this starts the movement. Update then steps the item each frame through
 * moveCurve until it is within 0.1 of the target. At that point it runs the arrive handlers, adds
 * the currency, clears all handlers and calls Ready.
 */
using System;
using UnityEngine;
using WelbeVel.Pool.Impl;
using WelbeVel;
using WelbeVel.Audio;

public class FeedBackObject : PoolableItem
{
	private Vector3 _endPosition;
	private Vector3 _curvePosition;
	private Vector3 _curveMovePosition;
	private Vector3 _tempStartPosition;

	private bool _move;

	private FeedBackInfo.FeedBackType _currencyType;

	private int _speed;
	private ulong _amount;

	private RectTransform rectTransform;

	private Action OnDeploy;
	private Action<GameObject> OnTravel;
	private Action<FeedBackObject> OnArrive;
	/// <summary>
	/// The _Save delegates hold exactly what addCallbacks added, so removeCallbacks can subtract
	/// those handlers again before the item is reused.
	/// </summary>
	private Action _SaveOnDeploy;
	private Action<GameObject> _SaveOnTravel;
	private Action<FeedBackObject> _SaveOnArrive;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	private void Update()
	{
		if (_move)
		{
			// A curve weight of 100 makes the pull toward the bend point a hundredth of the speed;
			// for example, speed 500 gives 5 units per second.
			moveCurve(_speed, 100);
			Debug.DrawLine(transform.position, _endPosition, Color.green);
			// The Vector2 conversion drops z, so only x and y count toward arrival.
			if (Vector2.Distance(rectTransform.position, _endPosition) < 0.1f)
			{
				if (OnArrive != null)
					OnArrive(GetComponent<FeedBackObject>());
				addCurrency();
				_move = false;
				removeCallbacks();
				Ready();
			}
			// On the arrival frame removeCallbacks has already run, so the travel handlers added
			// through addCallbacks are gone by this check.
			if (OnTravel != null)
				OnTravel(gameObject);
		}
	}

	/// <summary>
	/// The bend point is derived from the current RectTransform position, so the item must already
	/// be at its start when this is called, and Awake must have run.
	/// </summary>
	public void init(Vector3 posToMoveTo, FeedBackInfo.FeedBackType currencyType, int speed, ulong amount, int curveOffsetX, int curveOffsetY)
	{
		_move = true;
		_endPosition = posToMoveTo;
		_currencyType = currencyType;
		_speed = speed;
		_amount = amount;
		_tempStartPosition = transform.position;
		_curvePosition = calculateCurvePosition(rectTransform.position, posToMoveTo, curveOffsetX, curveOffsetY);
	}

	/// <summary>
	/// Handlers go into both the live and the saved delegate. The whole OnDeploy chain is then
	/// invoked, so a second call runs the earlier deploy handlers again.
	/// </summary>
	public void addCallbacks(Action deploy, Action<GameObject> travel, Action<FeedBackObject> arrive)
	{
		if (deploy != null)
		{
			OnDeploy += deploy;
			_SaveOnDeploy += deploy;
		}
		if (travel != null)
		{
			OnTravel += travel;
			_SaveOnTravel += travel;
		}
		if (arrive != null)
		{
			OnArrive += arrive;
			_SaveOnArrive += arrive;
		}
		if (OnDeploy != null)
			OnDeploy();
	}

	private void removeCallbacks()
	{
		OnDeploy -= _SaveOnDeploy;
		OnTravel -= _SaveOnTravel;
		OnArrive -= _SaveOnArrive;
		_SaveOnDeploy = null;
		_SaveOnTravel = null;
		_SaveOnArrive = null;
	}

	private void addCurrency()
	{
		// Only Cash and Gold add anything, and the ulong amount is narrowed to int before it is
		// added.
		if (_currencyType == FeedBackInfo.FeedBackType.Cash)
		{
			Singleton<Account>.Instance.SoftCurrency += (int)_amount;
		}
		else if (_currencyType == FeedBackInfo.FeedBackType.Gold)
		{
			Singleton<Account>.Instance.HardCurrency += (int)_amount;
		}
		
	}

	/// <summary>
	/// Picks a bend point near the vertical midpoint of start and end, jittered by ±randomOffset.
	/// Going up, y is shifted down by yOffset and x is start.x + xOffset ± 0.5. Otherwise y is
	/// shifted up by yOffset and x is start.x plus a random 1.5–2.5, and xOffset is not used.
	/// Example: start (0,0), end (0,10), offsets (3,2) give y in 2.5..3.5 and x in 2.5..3.5.
	/// </summary>
	private Vector3 calculateCurvePosition(Vector3 start, Vector3 end, float xOffset, float yOffset, float randomOffset = 0.5f)
	{
		if (start.y < end.y)
		{
			float yLerp = start.y + (end.y - start.y) / 2;
			float randomY = UnityEngine.Random.Range(yLerp - randomOffset, yLerp + randomOffset) - yOffset;
			float randomX = UnityEngine.Random.Range(xOffset - randomOffset, xOffset + randomOffset) + start.x;
			return new Vector3(randomX, randomY, 0);
		}
		else if (start.y >= end.y)
		{
			float yLerp = end.y + (start.y - end.y) / 2;
			float randomY = UnityEngine.Random.Range(yLerp - randomOffset, yLerp + randomOffset) + yOffset;
			float randomX = getRandomLeftCurve(randomOffset) + start.x;
			return new Vector3(randomX, randomY, 0);
		}
		else
			return Vector3.zero;
	}

	private void moveCurve(float speed, int curveWeight)
	{
		// Each frame the item creeps toward the bend point at speed/curveWeight, the bend point
		// slides toward the target at full _speed, and the item then moves from its crept spot
		// toward the moved bend point at full _speed. Once the bend point reaches the target, the
		// item follows it there.
		_curveMovePosition = Vector3.MoveTowards(rectTransform.position, _curvePosition, speed / curveWeight * Time.deltaTime);
		_curvePosition = Vector3.MoveTowards(_curvePosition, _endPosition, _speed * Time.deltaTime);
		rectTransform.position = Vector3.MoveTowards(_curveMovePosition, _curvePosition, _speed * Time.deltaTime);
	}

	private float getRandomLeftCurve(float randomOffset)
	{
		return UnityEngine.Random.Range(2f - randomOffset, 2f + randomOffset);
	}

	private float getRandomRightCurve(float randomOffset)
	{
		return -getRandomLeftCurve(randomOffset);
	}
}
