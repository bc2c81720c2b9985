// Stand-in for UnityEngine.AudioClip and AudioSource (Unity 5.x), headless: no sound, a source keeps its clip, settings and play state, and its time runs while it plays.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_Length;
		public AudioClip() { }
		public AudioClip(string name, float length = 1f) { this.name = name; m_Length = length; }
		public float length => m_Length;
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing, m_Paused;
		float m_Time;
		public AudioClip clip;
		/// <summary>
		/// Volume is kept exactly as set here, with no clamp to the 0 to 1 range that Unity
		/// applies, and nothing in this stub reads it.
		/// </summary>
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying => m_Playing && !m_Paused;
		// host/test side: the last PlayOneShot request and how many were made
		public AudioClip lastOneShot { get; private set; }
		public int oneShotCount { get; private set; }

		public void Play() { if (clip == null) return; m_Playing = true; m_Paused = false; m_Time = 0f; }
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip == null) return; lastOneShot = clip; oneShotCount++; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var s = go.AddComponent<AudioSource>();
			s.clip = clip; s.volume = volume; s.Play();
			Destroy(go, (clip != null ? clip.length : 0f) * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		void OnEnable() { if (playOnAwake && clip != null && !m_Playing) Play(); }
		void OnDisable() { m_Playing = false; m_Paused = false; }
		void Update()
		{
			if (!isPlaying) return;
			m_Time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
			float len = clip != null ? clip.length : 0f;
			if (m_Time < len) return;
			if (loop && len > 0f) m_Time %= len; else Stop();
		}
	}
}
