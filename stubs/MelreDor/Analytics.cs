// Stand-in for the MelreDor SDK's analytics module (Controller.Instance.Analytics): records each event it is
// given (name and a copy of its data) in Events, in order; nothing is sent.
using System.Collections.Generic;

namespace MelreDor
{
	public class Analytics
	{
		public readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();

		public void TrackEvent(string eventName)
		{
			TrackEvent(eventName, null);
		}

		public void TrackEvent(string eventName, Dictionary<string, object> eventInfo)
		{
			Events.Add(new AnalyticsEvent(eventName, eventInfo == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventInfo)));
		}

		// No other app is installed beside the stand-in.
		public bool IsAppInstalled(string bundleId)
		{
			return false;
		}
	}

	public class AnalyticsEvent
	{
		public readonly string Name;
		public readonly Dictionary<string, object> Data;

		public AnalyticsEvent(string name, Dictionary<string, object> data)
		{
			Name = name;
			Data = data;
		}

		// e.g. "[In App]-Character Selected {Character Name: Anna, Hair Name: None}"
		public override string ToString()
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, object> pair in Data)
			{
				pairs.Add(pair.Key + ": " + pair.Value);
			}
			return Name + " {" + string.Join(", ", pairs) + "}";
		}
	}
}
