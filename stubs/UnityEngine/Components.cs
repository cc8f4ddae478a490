// A plain stand-in for Unity's engine: the plain components that the scripts use, with no
// rendering, sound or physics behind them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Camera : Component {
        public static Camera main {
            get { return Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class Light : Component {
        public float intensity;
    }

    public class ParticleSystem : Component {
        public bool isPlaying;

        public void Play() {
            isPlaying = true;
        }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Component {
        public AudioClip clip;

        public void Play() {
        }
    }

    public class CanvasGroup : Component {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    /// <summary>
    /// Keeps the parameter that the scripts set. An animation event is asset data in Unity: here a
    /// scene fills ClipEndEvents (which values end their clip with which method) and ClipLength; once
    /// the parameter has held such a value that long, that method is called once on the components
    /// of this GameObject.
    /// </summary>
    public class Animator : Component {
        public Dictionary<int, string> ClipEndEvents = new Dictionary<int, string>();
        public float ClipLength = 1f;
        string parameter;
        int value;
        float held;
        bool ended;

        public void SetInteger(string name, int value) {
            if (name != parameter || value != this.value) {
                parameter = name;
                this.value = value;
                held = 0f;
                ended = false;
            }
        }

        void Update() {
            held += Time.deltaTime;
            string method;
            if (!ended && held >= ClipLength && ClipEndEvents.TryGetValue(value, out method)) {
                ended = true;
                foreach (Component component in gameObject.components.ToArray()) {
                    Engine.Call(component, method);
                }
            }
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text;
    }
}
