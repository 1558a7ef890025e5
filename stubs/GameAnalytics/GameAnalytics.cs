// Stand-in for the GameAnalytics SDK: records and logs every event it is sent (nothing leaves the device).
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Source = 1,
		Sink = 2
	}

	public enum GAProgressionStatus
	{
		Start = 1,
		Complete = 2,
		Fail = 3
	}

	public static class GameAnalytics
	{
		/// <summary>Every call, in order, e.g. "design:Shared_Screenshot:3" or "resource:Source:Piastre:50:AdsDouble:double reward".</summary>
		public static readonly List<string> Events = new List<string>();

		// Each event is kept and printed as it arrives.
		static void Record(string call)
		{
			Events.Add(call);
			UnityEngine.Debug.Log("GameAnalytics: " + call);
		}

		public static void Initialize()
		{
			Record("initialize");
		}

		public static void NewDesignEvent(string eventName)
		{
			Record("design:" + eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Record("design:" + eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
		{
			Record("progression:" + progressionStatus + ":" + progression01);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record("resource:" + flowType + ":" + currency + ":" + amount.ToString(CultureInfo.InvariantCulture) + ":" + itemType + ":" + itemId);
		}
	}
}
