// Stand-in for the game engine (not rebuilt): components that only keep state, with no rendering or sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Material() { }
		public Material(Material source)
		{
			name = source.name + " (Instance)";
			color = source.color;
			renderQueue = source.renderQueue;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] slots = new Material[0];
		[NonSerialized] bool instanced;

		/// <summary>This renderer's own copy of its first material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (slots.Length == 0) slots = new[] { new Material() };
				Instance();
				return slots[0];
			}
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])slots.Clone(); }
			set { slots = (Material[])value.Clone(); instanced = true; }
		}
		public Material sharedMaterial
		{
			get { return slots.Length > 0 ? slots[0] : null; }
			set { if (slots.Length == 0) slots = new[] { value }; else slots[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])slots.Clone(); } set { slots = (Material[])value.Clone(); } }

		void Instance()
		{
			if (instanced) return;
			instanced = true;
			for (int i = 0; i < slots.Length; i++) if (slots[i] != null) slots[i] = new Material(slots[i]);
		}
	}

	public class MeshRenderer : Renderer { }

	public class ParticleEmitter : Component
	{
		int count;
		public int particleCount { get { return count; } }
		/// <summary>
		/// The count only grows here; the engine's emitter lets each particle die out as its energy
		/// runs down, so its particleCount falls again.
		/// </summary>
		public void Emit(int n) { count += n; }
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public bool enabled;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { name = newName, clip = clip };
			if (this.clip == null) this.clip = clip;
		}

		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		/// <summary>Plays the default clip.</summary>
		public bool Play()
		{
			if (clip == null) return false;
			foreach (AnimationState s in states.Values) if (s.clip == clip) return Play(s.name);
			AddClip(clip, clip.name);
			return Play(clip.name);
		}

		/// <summary>Plays the named state from where its time stands and stops the others.</summary>
		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null) return false;
			foreach (AnimationState s in states.Values) s.enabled = false;
			state.enabled = true;
			return true;
		}

		/// <summary>
		/// Time keeps growing past the clip's length and the state stays enabled, so IsPlaying
		/// stays true; in the engine a clip that does not loop stops at its end and no longer
		/// counts as playing.
		/// </summary>
		internal void Advance(float dt) { foreach (AnimationState s in states.Values) if (s.enabled) s.time += dt * s.speed; }

		internal override void CopyState(Component original)
		{
			states = new Dictionary<string, AnimationState>();
			foreach (AnimationState s in ((Animation)original).states.Values)
				states[s.name] = new AnimationState { name = s.name, clip = s.clip, speed = s.speed, time = s.time, enabled = s.enabled };
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public void Play() { }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
	}
}
