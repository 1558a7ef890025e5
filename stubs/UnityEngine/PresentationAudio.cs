// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener, which keep their playing state and play no sound.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_Samples;
		private int m_Channels;
		private int m_Frequency;

		private AudioClip()
		{
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			return clip;
		}

		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }

		// Seconds.
		public float length
		{
			get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
		}
	}

	public class AudioListener : Behaviour
	{
		private static float s_Volume = 1f;

		// The master volume of every source that does not ignore it.
		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = Mathf.Clamp01(value); }
		}

		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		private float m_Volume = 1f;
		private float m_Pitch = 1f;
		private bool m_Playing;
		private bool m_Paused;
		// Seconds of the clip already played before the current run (kept across a pause).
		private float m_PlayedBefore;
		private float m_RunStart;

		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool ignoreListenerVolume { get; set; }

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
		}

		// True from Play until Stop or Pause, or until a clip of known length that does not loop has played to its end.
		// As in Unity, disabling the source or its object stops it.
		public bool isPlaying
		{
			get
			{
				if (!m_Playing) return false;
				if (!isActiveAndEnabled)
				{
					Stop();
					return false;
				}
				if (!loop && clip != null && clip.length > 0f && PlayedSeconds() >= clip.length)
				{
					m_Playing = false;
					m_PlayedBefore = 0f;
					return false;
				}
				return true;
			}
		}

		// The playing position in seconds.
		public float time
		{
			get
			{
				if (!m_Playing && !m_Paused) return 0f;
				float t = m_Playing ? PlayedSeconds() : m_PlayedBefore;
				if (clip != null && clip.length > 0f)
				{
					t = loop ? t % clip.length : Mathf.Min(t, clip.length);
				}
				return t;
			}
		}

		// The loudness that would reach the speaker: muted, scaled by the listener unless ignored.
		public float EffectiveVolume
		{
			get
			{
				if (mute) return 0f;
				return ignoreListenerVolume ? m_Volume : m_Volume * AudioListener.volume;
			}
		}

		public void Play()
		{
			// As in Unity, a disabled source or one on an inactive object does not play.
			if (!isActiveAndEnabled) return;
			m_Playing = true;
			m_Paused = false;
			m_PlayedBefore = 0f;
			m_RunStart = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_PlayedBefore = 0f;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			m_PlayedBefore = PlayedSeconds();
			m_Playing = false;
			m_Paused = true;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_Playing = true;
			m_RunStart = Time.realtimeSinceStartup;
		}

		private float PlayedSeconds()
		{
			return m_PlayedBefore + (Time.realtimeSinceStartup - m_RunStart) * Math.Abs(m_Pitch);
		}
	}
}
