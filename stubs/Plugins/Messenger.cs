// Stands in for the toolkit's Messenger: a static event bus keyed by event name.
using System;
using System.Collections.Generic;

public static class Messenger
{
	static readonly Dictionary<string, Delegate> s_events = new Dictionary<string, Delegate>();

	internal static void Reset() => s_events.Clear();

	public static void AddListener<T>(string eventName, Action<T> handler)
	{
		Delegate d;
		s_events.TryGetValue(eventName, out d);
		s_events[eventName] = Delegate.Combine(d, handler);
	}

	public static void RemoveListener<T>(string eventName, Action<T> handler)
	{
		Delegate d;
		if (!s_events.TryGetValue(eventName, out d)) return;
		d = Delegate.Remove(d, handler);
		if (d == null) s_events.Remove(eventName);
		else s_events[eventName] = d;
	}

	public static void DispatchEvent<T>(string eventName, T arg)
	{
		Delegate d;
		if (s_events.TryGetValue(eventName, out d)) ((Action<T>)d)(arg);
	}
}
