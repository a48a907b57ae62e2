// A stand-in for the Unity engine's sound, particles, animation, materials, renderers and cameras
// (no engine, no sound device and no renderer here): they keep the state the scripts read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        bool playing;
        float startedAt;

        static float Now => Time.frameCount * Engine.FrameTime;

        /// <summary>Playing for the clip's length, in real time.</summary>
        public bool isPlaying => playing && clip != null && Now - startedAt < clip.length;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startedAt = Now;
            Engine.Begun.Add(clip.name);
        }

        public void Pause() => playing = false;
        public void Stop() => playing = false;

        /// <summary>A "One shot audio" object plays the clip and is destroyed after its length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var g = new GameObject("One shot audio");
            g.transform.position = position;
            var source = g.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(g, clip.length);
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        bool playing;
        float startedAt;

        public bool isPlaying => playing && Time.time - startedAt < duration;

        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            startedAt = Time.time;
            Engine.Begun.Add(gameObject.name);
        }

        public void Stop() => playing = false;
    }

    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly List<string> trueBools = new List<string>();

        public void SetBool(string name, bool value)
        {
            trueBools.Remove(name);
            if (value) trueBools.Add(name);
        }

        public bool GetBool(string name) => trueBools.Contains(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;

        /// <summary>The current clip is named after the last bool set true that still is, else "Idle"; none while disabled.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => !enabled ? new AnimatorClipInfo[0] :
            new[] { new AnimatorClipInfo { clip = new AnimationClip { name = trueBools.LastOrDefault() ?? "Idle" } } };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
    }

    public class MeshRenderer : Behaviour { }

    public class Camera : Behaviour
    {
        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Engine.Active().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }
}
