// Stand-in for the social sharing plug-in: a component that records and logs each share instead of opening the phone's share sheet.
using System.Collections.Generic;
using UnityEngine;

namespace IndigoBunting.SocialSharing
{
	public class SocialSharing : MonoBehaviour
	{
		public sealed class Share
		{
			public string Text;
			public Texture2D Texture;

			public override string ToString()
			{
				return "share: " + Text + (Texture != null ? " [image]" : "");
			}
		}

		/// <summary>Every share asked for, in order.</summary>
		public static readonly List<Share> Shares = new List<Share>();

		public void ShareTexture2D(string text, Texture2D texture)
		{
			Shares.Add(new Share { Text = text, Texture = texture });
			Debug.Log("SocialSharing: " + Shares[Shares.Count - 1]);
		}
	}
}
