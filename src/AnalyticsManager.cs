/*
 * Sends Unity Analytics custom events with a cached base field, the game version, added to each
 * CustomEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour {

	private static Dictionary<string, object> _baseData = null;

	/// <summary>
	/// The base fields are added into the caller's own dictionary, which keeps them afterwards. Add
	/// throws if that dictionary already has a "gameVersion" key. With no data, the shared cached
	/// dictionary itself is sent.
	/// </summary>
	public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) {
		if (eventData == null) {
			eventData = BaseData();
		} else {
			foreach (KeyValuePair<string, object> entry in BaseData()) {
				eventData.Add(entry);
			}
		}

		Analytics.CustomEvent(customEventName, eventData);
	}

	public static void StandardEvent() {
	}

	private static Dictionary<string, object> BaseData() {
		if (_baseData == null) {
			_baseData = new Dictionary<string, object> {
				{ "gameVersion", NetworkManagerTorrinex.Instance().GameVersion() }
			};
		}

		return _baseData;
	}
}
