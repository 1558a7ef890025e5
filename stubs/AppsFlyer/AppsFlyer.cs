// Stand-in for the AppsFlyer attribution SDK: records every call it is asked (nothing leaves the device).
using System.Collections.Generic;
using System.Linq;

public class AppsFlyer
{
	/// <summary>Every call, in order, e.g. "trackRichEvent(level, {level=5})".</summary>
	public static readonly List<string> Calls = new List<string>();

	public static void setIsDebug(bool shouldEnable)
	{
		Calls.Add("setIsDebug(" + shouldEnable + ")");
	}

	public static void setAppsFlyerKey(string key)
	{
		Calls.Add("setAppsFlyerKey(" + key + ")");
	}

	public static void setAppID(string appleAppId)
	{
		Calls.Add("setAppID(" + appleAppId + ")");
	}

	public static void init(string key)
	{
		Calls.Add("init(" + key + ")");
	}

	public static void loadConversionData(string callbackObject)
	{
		Calls.Add("loadConversionData(" + callbackObject + ")");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value));
		Calls.Add("trackRichEvent(" + eventName + ", {" + values + "})");
	}
}
