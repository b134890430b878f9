// Stands in for Unity's animation, audio, particles, rendering assets, cameras and immediate GUI: plain, with animation time running.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum AnimationBlendMode { Blend }

	public class AnimationClip : Object { }

	public class AnimationState
	{
		internal string name;
		internal AnimationClip clip;
		public float time;
		internal float speed = 1;
		public float length = 1;	// 클립 길이를 모르니 1초
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		internal bool enabled;
		public float normalizedTime { get => time / length; set => time = value * length; }
		public float normalizedSpeed { get => speed / length; set => speed = value * length; }
		public void AddMixingTransform(Transform mix) { }
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public class Animation : Behaviour
	{
		sealed class States : Dictionary<string, AnimationState> { public object owner; }
		States states;

		// Instantiate 는 필드를 그대로 옮기므로 복사본은 상태를 새로 가진다
		Dictionary<string, AnimationState> S
		{
			get
			{
				if (states == null || !ReferenceEquals(states.owner, this))
				{
					var n = new States { owner = this };
					if (states != null) foreach (var kv in states) n[kv.Key] = kv.Value.Copy();
					states = n;
				}
				return states;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				if (!S.TryGetValue(name, out AnimationState s)) S[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public void AddClip(AnimationClip clip, string newName) => S[newName] = new AnimationState { name = newName, clip = clip };
		public bool IsPlaying(string name) => name != null && S.TryGetValue(name, out AnimationState s) && s.enabled;

		// 같은 layer 의 다른 클립은 멈춘다
		public void Play(string name)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in S.Values) if (o != s && o.layer == s.layer) Halt(o);
			s.enabled = true;
		}
		/// <summary>
		/// Switches at once, with no blend over time; Play stops the other clips on the same layer.
		/// Unity fades this clip in and the others out over a default 0.3 seconds.
		/// </summary>
		public void CrossFade(string name) => Play(name);
		public void Stop() { foreach (AnimationState s in S.Values) Halt(s); }
		public void Stop(string name) { if (!string.IsNullOrEmpty(name) && S.TryGetValue(name, out AnimationState s)) Halt(s); }
		static void Halt(AnimationState s) { s.enabled = false; s.time = 0; }

		internal override void HostFrame()
		{
			foreach (AnimationState s in S.Values.ToList())
			{
				if (!s.enabled) continue;
				s.time += Time.deltaTime * s.speed;
				if ((s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default) && s.speed > 0 && s.time >= s.length) Halt(s);
			}
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class ParticleEmitter : Component
	{
		public Vector3 localVelocity;
		public void Emit() { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying => false;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader with the given name. Unity returns null when no shader of
		/// that name exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		internal Texture2D() { }
		public Texture2D(int width, int height) { }
		/// <summary>
		/// Reports success for any non-empty byte array without decoding it, and the texture is
		/// left as it was. Unity returns true only when the data decodes as an image.
		/// </summary>
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool useLightProbes;
		Material mat;
		public Material material { get => mat ??= new Material { name = name }; set => mat = value; }
		public Material[] materials => new[] { material };
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public bool updateWhenOffscreen;
	}

	public class LightProbes : Object { }

	public static class LightmapSettings
	{
		public static LightProbes lightProbes;
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		// 활성이고 켜진 "MainCamera" 태그 카메라 중 첫째
		public static Camera main => Engine.Scene().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
			.SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

		float Tan => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
		float Aspect => (float)Screen.width / Screen.height;

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(0.5f + l.x / (l.z * Tan * Aspect) / 2, 0.5f + l.y / (l.z * Tan) / 2, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 l = new Vector3((v.x * 2 - 1) * Tan * Aspect * v.z, (v.y * 2 - 1) * Tan * v.z, v.z);
			return transform.position + transform.rotation * l;
		}
	}

	public static class GUI
	{
		/// <summary>
		/// Always false, so code guarded by a button never runs here. Unity returns true in the
		/// frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) => false;
		public static void Label(Rect position, string text) { }
	}
}
