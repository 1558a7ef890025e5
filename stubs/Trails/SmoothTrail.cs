// Stand-in for the trail-renderer effects package: trail components that keep whether they emit and draw nothing.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public abstract class TrailRenderer_Base : MonoBehaviour
	{
		/// <summary>Whether the trail grows new segments as its object moves.</summary>
		public bool Emit = true;
	}

	public class SmoothTrail : TrailRenderer_Base
	{
	}
}
