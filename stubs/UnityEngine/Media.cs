// Stand-in for the Unity engine (not the engine itself): camera, animation, sound, particles and
// rendering. Nothing is drawn or heard; each keeps its state only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.Live<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float scale = Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360) / (Math.Abs(local.z) < 1e-5f ? 1e-5f : local.z);
            return new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// isPlaying stays true after Play until Stop is called, even for a clip that doesn't loop,
        /// whereas in Unity it turns false once the clip has finished.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>Plays when its object becomes active and stops after duration unless it loops.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool loop;
        [NonSerialized] float _elapsed;
        [NonSerialized] bool _playing;
        public bool isPlaying => _playing;
        public bool isStopped => !_playing;
        public void Play() { _playing = true; _elapsed = 0; }
        public void Stop() { _playing = false; }
        internal override void Activate() => Play();

        internal void Step(float dt)
        {
            _elapsed += dt;
            if (_playing && !loop && _elapsed >= duration) _playing = false;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, where a name that matches no shader
        /// gives null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public readonly Shader shader;
        public int renderQueue = 2000;
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(Shader shader) { this.shader = shader; }
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }
}
