// A plain stand-in for Unity's engine: the frame loop that a host drives (Engine.Load, Engine.Step),
// with Time, Input, Debug and the coroutine yields, and only the members that the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Clears the previous world and Time, then makes the roots and their children live.</summary>
        public static void Load(params GameObject[] roots) {
            objects.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Activate(roots);
        }

        /// <summary>
        /// One frame: the keys are released in this frame only; Start runs before a component's first
        /// Update, then FixedUpdate and Update run on every live component, then the coroutines go on.
        /// </summary>
        public static void Step(float deltaTime, params KeyCode[] released) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.released = released;
            Component[] all = objects.SelectMany(o => o.components).ToArray();
            foreach (Component component in all.Where(c => !c.started)) {
                component.started = true;
                Call(component, "Start");
            }
            foreach (string method in new[] { "FixedUpdate", "Update" }) {
                foreach (Component component in all) {
                    Call(component, method);
                }
            }
            foreach (MonoBehaviour behaviour in all.OfType<MonoBehaviour>().Where(b => b.gameObject.live)) {
                behaviour.Advance();
            }
            Input.released = new KeyCode[0];
        }

        internal static GameObject Activate(params GameObject[] roots) {
            List<GameObject> tree = roots.SelectMany(Tree).ToList();
            foreach (GameObject o in tree) {
                o.live = true;
            }
            objects.AddRange(tree);
            foreach (Component component in tree.SelectMany(o => o.components).ToArray()) {
                Call(component, "Awake");
            }
            return roots[0];
        }

        internal static void Remove(GameObject root) {
            foreach (GameObject o in Tree(root)) {
                o.live = false;
                objects.Remove(o);
                foreach (Component component in o.components) {
                    component.destroyed = true;
                    (component as MonoBehaviour)?.StopAllCoroutines();
                }
                o.destroyed = true;
            }
        }

        /// <summary>Calls a method by name, private or public, on a live component; an exception is only logged.</summary>
        internal static void Call(Component component, string name) {
            if (!component.gameObject.live) {
                return;
            }
            Type type = component.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method)) {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            try {
                method?.Invoke(component, null);
            } catch (TargetInvocationException e) {
                Debug.Log(e.InnerException);
            }
        }

        static IEnumerable<GameObject> Tree(GameObject root) {
            return new[] { root }.Concat(root.transform.children.SelectMany(child => Tree(child.gameObject)));
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Space, LeftControl, RightControl, RightArrow, LeftArrow }

    public static class Input {
        internal static KeyCode[] released = new KeyCode[0];

        public static bool GetKeyUp(KeyCode key) {
            return released.Contains(key);
        }
    }

    public static class Debug {
        /// <summary>Unity's log, on standard error.</summary>
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }
    }

    public class WaitForEndOfFrame {
    }

    public class WaitUntil {
        internal Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) {
            this.predicate = predicate;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponentAttribute : Attribute {
        public RequireComponentAttribute(Type type) {
        }
    }
}
