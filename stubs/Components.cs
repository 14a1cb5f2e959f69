// Stand-in for the Unity engine and its UI, TextMeshPro and Cinemachine packages (not their code): the
// components that the game reads and writes. Nothing is drawn or heard: there is no renderer or mixer.
// Sounds are recorded for the start to print; an Animator only keeps its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            EngineHost.Sound(this, clip);
        }

        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) => EngineHost.Sound(this, clip);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly Dictionary<int, Action> _onTrigger = new Dictionary<int, Action>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        /// <summary>Moves the value toward the target, covering deltaTime / dampTime of the gap.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            _floats.TryGetValue(id, out float current);
            _floats[id] = current + (value - current) * Mathf.Clamp01(dampTime > 0f ? deltaTime / dampTime : 1f);
        }

        public void SetBool(int id, bool value) => _bools[id] = value;
        public float GetFloat(string name) => _floats.TryGetValue(StringToHash(name), out float v) ? v : 0f;
        public bool GetBool(string name) => _bools.TryGetValue(StringToHash(name), out bool v) && v;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            if (_onTrigger.TryGetValue(id, out var callback)) callback();
        }

        /// <summary>The stand-in's own: a callback for a trigger, standing for its clip's animation event.</summary>
        public void AddTriggerCallback(string name, Action callback) => _onTrigger[StringToHash(name)] = callback;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public static Camera main =>
            EngineHost.Live().Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
                .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition { get; set; }
    }

    /// <summary>No drawing: there is no renderer.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its object straight toward the destination, on the level, at its speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3? _destination;
        public float speed { get; set; } = 3.5f;

        public bool SetDestination(Vector3 target)
        {
            if (!enabled) return false;
            _destination = target;
            return true;
        }

        public void ResetPath() => _destination = null;

        internal void Walk(float deltaTime)
        {
            if (_destination == null) return;
            var pos = transform.position;
            var to = new Vector3(_destination.Value.x - pos.x, 0f, _destination.Value.z - pos.z);
            float step = speed * deltaTime;
            transform.position = to.magnitude <= step ? pos + to : pos + to.normalized * step;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void Invoke() { foreach (var call in _calls.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public enum Type { Simple, Filled }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text { get; set; } = "";
        public UnityEngine.Color color { get; set; } = UnityEngine.Color.white;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : UnityEngine.Behaviour
    {
        public int Priority { get; set; } = 10;
    }
}
