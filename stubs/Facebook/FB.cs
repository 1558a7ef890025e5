// Stand-in for the Facebook SDK: initialises at once and, when asked to log in, logs in one local user; records and logs every call.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		/// <summary>The token of the logged-in user; null while nobody is logged in.</summary>
		public static AccessToken CurrentAccessToken { get; private set; }

		public string UserId { get; private set; }

		internal AccessToken(string userId)
		{
			UserId = userId;
		}

		internal static void LogIn(string userId)
		{
			CurrentAccessToken = new AccessToken(userId);
		}
	}

	public static class FB
	{
		/// <summary>The one user this device logs in as.</summary>
		public const string LocalUserId = "local-user";

		/// <summary>Every call made to the SDK, in order, e.g. "LogInWithReadPermissions(public_profile,email)".</summary>
		public static readonly List<string> Calls = new List<string>();

		public static bool IsInitialized { get; private set; }

		// Each call is kept and printed as it arrives.
		static void Record(string call)
		{
			Calls.Add(call);
			UnityEngine.Debug.Log("Facebook: " + call);
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Record("Init()");
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			Record("ActivateApp()");
		}

		/// <summary>Logs in the local user, as the player agreeing in the Facebook app would, then calls back.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Record("LogInWithReadPermissions(" + (permissions == null ? "" : string.Join(",", permissions)) + ")");
			AccessToken.LogIn(LocalUserId);
			if (callback != null)
				callback(new LoginResult(AccessToken.CurrentAccessToken));
		}

		sealed class LoginResult : ILoginResult
		{
			public AccessToken AccessToken { get; private set; }

			public LoginResult(AccessToken token)
			{
				AccessToken = token;
			}
		}
	}
}
