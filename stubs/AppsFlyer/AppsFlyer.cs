// Stand-in for the AppsFlyer attribution SDK: records and logs every call it is asked (nothing leaves the device).
using System.Collections.Generic;
using System.Linq;

public class AppsFlyer
{
	/// <summary>Every call, in order, e.g. "trackRichEvent(level, {level=5})".</summary>
	public static readonly List<string> Calls = new List<string>();

	// Each call is kept and printed as it arrives.
	static void Record(string call)
	{
		Calls.Add(call);
		UnityEngine.Debug.Log("AppsFlyer: " + call);
	}

	public static void setIsDebug(bool shouldEnable)
	{
		Record("setIsDebug(" + shouldEnable + ")");
	}

	public static void setAppsFlyerKey(string key)
	{
		Record("setAppsFlyerKey(" + key + ")");
	}

	public static void setAppID(string appleAppId)
	{
		Record("setAppID(" + appleAppId + ")");
	}

	public static void init(string key)
	{
		Record("init(" + key + ")");
	}

	public static void loadConversionData(string callbackObject)
	{
		Record("loadConversionData(" + callbackObject + ")");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
		Record("trackRichEvent(" + eventName + ", {" + values + "})");
	}
}
