// Stand-in for the engine packages the scripts use: TextMesh Pro (TMPro), Cinemachine and Post
// Processing (UnityEngine.Rendering.PostProcessing). A text that changes is written to standard
// output as `object name: text`, so a console run shows what the screen would say.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] string m_text = "";
        public string text
        {
            get => m_text;
            set
            {
                if (value == m_text) return;
                m_text = value;
                Console.WriteLine(name + ": " + value);
            }
        }
    }

    public class TMP_InputField : TextMeshProUGUI { }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public Transform m_Follow;
    }

    // On the main camera: puts it where the live virtual camera, the one of highest priority, looks.
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineVirtualCamera live = FindObjectsOfType<CinemachineVirtualCamera>().Where(c => c.enabled)
                .OrderByDescending(c => c.Priority).FirstOrDefault();
            if (live == null) return;
            Vector3 target = live.m_Follow != null ? live.m_Follow.position : live.transform.position;
            // Only x and y of the follow target, or of the virtual camera when nothing is
            // followed, are copied, at once and without damping; the main camera keeps its own z
            // and rotation. Cinemachine instead applies the virtual camera's own computed position
            // and rotation.
            transform.position = new Vector3(target.x, target.y, transform.position.z);
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
        public void Override(T x) => value = x;
    }
    public class BoolParameter : ParameterOverride<bool> { }
    public class FloatParameter : ParameterOverride<float> { }

    public class PostProcessEffectSettings : Object
    {
        public BoolParameter enabled = new BoolParameter { value = true };
    }
    public class Vignette : PostProcessEffectSettings { }
    public class Bloom : PostProcessEffectSettings { }
    public class ColorGrading : PostProcessEffectSettings { }
    public class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var s = new T();
            settings.Add(s);
            return s;
        }
        public void RemoveSettings<T>() where T : PostProcessEffectSettings => settings.RemoveAll(s => s is T);
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
