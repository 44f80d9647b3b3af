/*
 * Keeps one handler per event name in a shared instance and invokes it with an optional argument
 * when that name is dispatched.
 */
using System;
using System.Collections.Generic;
using UnityEngine; 

/// <summary>
/// 事件处理
/// </summary>
public class EventManager {
	public static EventManager Single = new EventManager();

	// 事件Event
	private Dictionary<String, EventHandler> dict = new Dictionary<String, EventHandler>();

	/// <summary>
	/// 添加事件
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="eventHs">Event hs.</param>
	public void addEvent(string type, EventHandler eventHs = null) {
		// Only the first registration of a name with a handler is kept. Later calls with the same name are
		// ignored until removeEvent drops it.
		if (!dict.ContainsKey(type) && eventHs != null) {
            EventHandler curEvent = null;
            curEvent += eventHs;
			dict[type] = curEvent;
		}
	}


	/// <summary>
	/// 清除事件
	/// </summary>
	/// <param name="type">Type.</param>
	public void removeEvent(string type) {
		if (dict.ContainsKey(type)) {
			dict.Remove(type);
		}
	}

	/// <summary>
	/// 派发事件
	/// </summary>
	/// <param name="type">Type.</param>
    /// <param name="obj">Type.</param>
    public void dispatcherEvent(string type, object obj = null) {
		// Names with no registration are ignored.
		if (dict.ContainsKey(type)) {
			dict[type].Invoke(obj);
		}
	}
}
