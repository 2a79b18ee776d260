using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>
/// Whether the device is online, with events when that changes. Times are Unix seconds. As a
/// component it checks the network every few seconds.
/// </summary>
public class NetStatus : MonoBehaviour
{
	const float kCheckSeconds = 5f;

	float _nextCheck;

	/// <summary>
	/// How far (seconds) the device clock may be off the server's before server-timed offers
	/// count as not started.
	/// </summary>
	public const long ServerTimeThreshold = 60;

	static bool? _online;

	/// <summary>
	/// How far (seconds) the server's clock is ahead of the device's, once the server's time call
	/// has answered; it is asked the first time the server's time is wanted.
	/// </summary>
	static long _serverClockOffset;
	static bool _serverClockAsked;
	static readonly List<Action> _whenOnline = new List<Action>();

	/// <summary>
	/// Raised after every check.
	/// </summary>
	public static event Action ConnectionUpdated;

	/// <summary>
	/// Raised with the new state when the device goes online or offline.
	/// </summary>
	public static event Action<bool> ConnectionEvent;

	public static bool IsOnline()
	{
		if (_online == null)
		{
			CheckNow();
		}
		return _online.Value;
	}

	/// <summary>
	/// Checks the network now, raises the events, and runs what was waiting to be online.
	/// </summary>
	public static void CheckNow()
	{
		bool? previous = _online;
		_online = NetworkInterface.GetIsNetworkAvailable();

		if (ConnectionUpdated != null)
		{
			ConnectionUpdated();
		}
		if (previous != _online && ConnectionEvent != null)
		{
			ConnectionEvent(_online.Value);
		}
		if (_online.Value && _whenOnline.Count > 0)
		{
			List<Action> actions = new List<Action>(_whenOnline);
			_whenOnline.Clear();
			foreach (Action action in actions)
			{
				action();
			}
		}
	}

	/// <summary>
	/// Runs action now when online, else at the first check that finds the device online.
	/// </summary>
	public static void RunWhenOnline(Action action)
	{
		if (IsOnline())
		{
			action();
		}
		else
		{
			_whenOnline.Add(action);
		}
	}

	void Update()
	{
		if (Time.realtimeSinceStartup >= _nextCheck)
		{
			_nextCheck = Time.realtimeSinceStartup + kCheckSeconds;
			CheckNow();
		}
	}

	/// <summary>
	/// The time the server goes by: the device's clock moved by the server clock's offset (none
	/// until the server answered).
	/// </summary>
	public static long ServerTime
	{
		get
		{
			if (!_serverClockAsked)
			{
				_serverClockAsked = true;
				Legacy.Wellezo.Dravalin.ServerTime.GetTimestamp(response => _serverClockOffset = response.timestamp - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			}
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + _serverClockOffset;
		}
	}

	/// <summary>
	/// The server time that a feature (e.g. "socialBoosts") schedules by.
	/// </summary>
	public static long GetServerAuthoritativeTime(string feature)
	{
		return ServerTime;
	}
}
