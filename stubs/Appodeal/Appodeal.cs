// Stand-in for the Appodeal ads plug-in: records what it is asked; a rewarded video is always loaded and, once shown, plays to its end on the engine's frames.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		public const int INTERSTITIAL = 1;
		public const int REWARDED_VIDEO = 2;

		/// <summary>How long a rewarded video plays, in real (unscaled) seconds.</summary>
		internal const float RewardedVideoSeconds = 1f;
		internal const double RewardAmount = 1;
		internal const string RewardName = "reward";

		/// <summary>Every call made to the plug-in, in order, e.g. "show(REWARDED_VIDEO, Life_add)".</summary>
		public static readonly List<string> Calls = new List<string>();

		static IRewardedVideoAdListener rewardedVideoListener;
		static AppodealVideoPlayer player;

		public static void setTesting(bool test)
		{
			Calls.Add("setTesting(" + test + ")");
		}

		public static void disableLocationPermissionCheck()
		{
			Calls.Add("disableLocationPermissionCheck()");
		}

		public static void initialize(string appKey, int adTypes)
		{
			Calls.Add("initialize(" + appKey + ", " + TypeNames(adTypes) + ")");
		}

		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
		{
			rewardedVideoListener = listener;
		}

		/// <summary>A rewarded video is always loaded; an interstitial never is.</summary>
		public static bool isLoaded(int adTypes)
		{
			return (adTypes & REWARDED_VIDEO) != 0;
		}

		/// <summary>As isLoaded, except while a video is already on screen.</summary>
		public static bool canShow(int adTypes)
		{
			return isLoaded(adTypes) && !IsShowing;
		}

		public static bool show(int adTypes)
		{
			return Show(adTypes, null);
		}

		public static bool show(int adTypes, string placement)
		{
			return Show(adTypes, placement);
		}

		/// <summary>True while a rewarded video is playing.</summary>
		public static bool IsShowing
		{
			get { return player != null && player.playing; }
		}

		static bool Show(int adTypes, string placement)
		{
			Calls.Add("show(" + TypeNames(adTypes) + (placement != null ? ", " + placement : "") + ")");
			if (!canShow(adTypes))
				return false;
			if (player == null)
			{
				GameObject go = new GameObject("[Appodeal]");
				Object.DontDestroyOnLoad(go);
				player = go.AddComponent<AppodealVideoPlayer>();
			}
			player.Play();
			return true;
		}

		/// <summary>Sends an event to the listener set now, unless it was destroyed.</summary>
		internal static void Notify(System.Action<IRewardedVideoAdListener> send, string eventName)
		{
			Calls.Add("event " + eventName);
			IRewardedVideoAdListener listener = rewardedVideoListener;
			if (listener == null)
				return;
			Object unityObject = listener as Object;
			if (!ReferenceEquals(unityObject, null) && unityObject == null)
				return;
			send(listener);
		}

		static string TypeNames(int adTypes)
		{
			var names = new List<string>();
			if ((adTypes & INTERSTITIAL) != 0) names.Add("INTERSTITIAL");
			if ((adTypes & REWARDED_VIDEO) != 0) names.Add("REWARDED_VIDEO");
			int other = adTypes & ~(INTERSTITIAL | REWARDED_VIDEO);
			if (other != 0 || names.Count == 0) names.Add(other.ToString());
			return string.Join("|", names);
		}
	}

	/// <summary>Hidden component that plays a rewarded video: shown on the next frame, finished and closed after its length in real time.</summary>
	internal sealed class AppodealVideoPlayer : MonoBehaviour
	{
		internal bool playing;
		bool shown;
		float playedTime;

		internal void Play()
		{
			playing = true;
			shown = false;
			playedTime = 0f;
		}

		void Update()
		{
			if (!playing)
				return;
			if (!shown)
			{
				shown = true;
				Appodeal.Notify(l => l.onRewardedVideoShown(), "onRewardedVideoShown");
				return;
			}
			playedTime += Time.unscaledDeltaTime;
			if (playedTime < Appodeal.RewardedVideoSeconds)
				return;
			playing = false;
			Appodeal.Notify(l => l.onRewardedVideoFinished(Appodeal.RewardAmount, Appodeal.RewardName), "onRewardedVideoFinished");
			Appodeal.Notify(l => l.onRewardedVideoClosed(true), "onRewardedVideoClosed(true)");
		}
	}
}
