// Stand-in for UnityEngine's particles, animation and audio: they hold their state and show or play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool enableEmission = true;
		public float playbackSpeed = 1;
		public Color startColor = Color.white;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Animator : Behaviour
	{
		[System.NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		public float speed = 1;

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
		public void SetBool(int id, bool v) => parameters[id] = v;
		public void SetBool(string name, bool v) => SetBool(StringToHash(name), v);
		public bool GetBool(int id) => parameters.TryGetValue(id, out object v) && v is bool b && b;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public void SetTrigger(int id) => parameters[id] = true;
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void ResetTrigger(int id) => parameters[id] = false;
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, playOnAwake = true;
		public int priority = 128;
		/// <summary>
		/// Only Play and Stop change this; Unity also starts a playOnAwake source when it wakes,
		/// and clears the flag when a clip ends.
		/// </summary>
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}
