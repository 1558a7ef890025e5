// Stand-in for the CloudOnce game-services plug-in: initialisation completes at once; with no game service on the device nobody signs in.
using System.Collections.Generic;
using UnityEngine.Events;

namespace CloudOnce
{
	public static class Cloud
	{
		/// <summary>Every call, in order, e.g. "Initialize(cloudSave=False, autoSignIn=True, autoCloudLoad=False)".</summary>
		public static readonly List<string> Calls = new List<string>();

		public static event UnityAction OnInitializeComplete;
		public static event UnityAction<bool> OnSignedInChanged;

		public static void Initialize(bool cloudSaveEnabled = true, bool autoSignIn = true, bool autoCloudLoad = true)
		{
			Calls.Add("Initialize(cloudSave=" + cloudSaveEnabled + ", autoSignIn=" + autoSignIn + ", autoCloudLoad=" + autoCloudLoad + ")");
			UnityAction handler = OnInitializeComplete;
			if (handler != null)
				handler();
		}
	}
}
