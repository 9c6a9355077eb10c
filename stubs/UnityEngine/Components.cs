// Stand-in for the Unity engine's animation, sound, camera, text and mesh components. No
// renderer and no sound device: a sound played is printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default, Once, Loop }

	public class AnimationState
	{
		public WrapMode wrapMode;
		public float length;
		public float time;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		// The current clip; the host reads it.
		public string playing { get; private set; }

		public AnimationState this[string name] { get { return states[name]; } }

		// The host adds the clips as the model would have them.
		public void AddClip(string name, float length, WrapMode wrapMode = WrapMode.Loop)
		{
			states[name] = new AnimationState { length = length, wrapMode = wrapMode };
		}

		// A clip that is current and still playing keeps its time.
		public bool Play(string name)
		{
			if (!IsPlaying(name)) states[name].time = 0;
			playing = name;
			return true;
		}

		public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }

		public bool IsPlaying(string name)
		{
			return playing == name && (states[name].wrapMode != WrapMode.Once || states[name].time < states[name].length);
		}

		internal void Advance(float dt) { if (playing != null) states[playing].time += dt; }

		internal override Component Copy()
		{
			Animation copy = (Animation)base.Copy();
			copy.states = states.ToDictionary(s => s.Key, s => new AnimationState { length = s.Value.length, wrapMode = s.Value.wrapMode });
			return copy;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Engine.Print("sound " + clip.name); }
	}

	public class Mesh : Object { }

	public class Material : Object { }

	public class SkinnedMeshRenderer : Component
	{
		public Mesh sharedMesh;
		public Material material;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	// Orthographic: a screen point's offset from the centre of an 800 x 480 screen, at 0.02 units a
	// pixel, moves the ray's origin; the ray runs along the camera's forward.
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.camera).FirstOrDefault(c => c); }
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 offset = new Vector3((position.x - 400) * 0.02f, (position.y - 240) * 0.02f, 0);
			return new Ray(transform.position + transform.rotation * offset, transform.forward);
		}
	}
}
