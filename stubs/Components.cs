// Stand-in for the engine's components and assets that the scripts use (UnityEngine, UnityEngine.Audio,
// UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): animation, sound, renderers, cameras,
// events and UI. Nothing is drawn or heard; the state is kept so the game can read it back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// A trigger stays true until it is set again, unlike Unity, which clears it once a
        /// transition uses it, so GetBool reads a fired trigger as true here.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is true;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
    }

    public class AudioClip : Object
    {
        public float length;
        /// <summary>
        /// Only the name and a length of lengthSamples divided by frequency are kept; channels and
        /// stream are ignored and the clip holds no sample data, unlike Unity.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public float volume = 1;
        float startedAt = float.NegativeInfinity;

        /// <summary>
        /// Nothing sounds, and pitch is ignored, so a clip counts as playing for its full length at
        /// any pitch, unlike Unity, where pitch changes how long playback lasts.
        /// </summary>
        public void Play() => startedAt = Time.unscaledTime;
        public void Stop() => startedAt = float.NegativeInfinity;
        // Playing until the clip's length has passed.
        public bool isPlaying => clip != null && Time.unscaledTime - startedAt < clip.length;
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>(), offsets = new Dictionary<string, Vector2>();
        public Material() { }
        public Material(Material source)
        {
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        Material instance;
        // As in Unity, the first use of material gives this renderer its own copy.
        public Material material
        {
            get => instance ??= sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
            set => instance = sharedMaterial = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
        public string sortingLayerName = "Default";
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1, endWidth = 1;
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class TrailRenderer : Renderer
    {
        public float minVertexDistance = 0.1f;
    }

    public class RenderTexture : Object
    {
        public int width, height;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    // An orthographic camera: screen pixels map onto orthographicSize around its position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public RenderTexture targetTexture;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / pixelHeight;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * unit, c.y + (p.y - pixelHeight / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / pixelHeight;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + pixelWidth / 2f, (p.y - c.y) / unit + pixelHeight / 2f, p.z - c.z);
        }
    }

    public static class QualitySettings
    {
        public static int pixelLightCount = 4;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        // The snapshot last transitioned to.
        public AudioMixerSnapshot currentSnapshot;
        /// <summary>
        /// Every name is accepted and true returned, unlike Unity, which returns false for a
        /// parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        /// <summary>
        /// The snapshot becomes current at once and timeToReach is ignored, unlike Unity, which
        /// blends toward it over that time.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.currentSnapshot = this;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToList()) call();
        }
        // A listener on an object of a copied hierarchy is pointed at that object's copy, as Unity does.
        internal UnityEvent Clone(Func<object, object> remap) => new UnityEvent
        {
            calls = calls.Select(c => c.Target is Object && remap(c.Target) != c.Target
                ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(c.Target), c.Method) : c).ToList(),
        };
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Image : EventSystems.UIBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Slider : EventSystems.UIBehaviour
    {
        public float value;
    }

    public class ScrollRect : EventSystems.UIBehaviour { }

    public class Button : EventSystems.UIBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}
