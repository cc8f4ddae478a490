// A plain stand-in for Unity's engine: objects, components and the transform hierarchy, with only
// the members that the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Only the bool conversion sees a destroyed object as gone here; the stub does not
        /// overload == as Unity does, so a destroyed object compared with null is not equal to it.
        /// </summary>
        public static implicit operator bool(Object o) {
            return o != null && !o.destroyed;
        }

        /// <summary>
        /// Copies the object with its children and components; fields that point into the original
        /// point into the copy. The copy goes live at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null) {
            GameObject copy = Copy(original);
            copy.transform.Attach(parent);
            return Engine.Activate(copy);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null) {
            GameObject copy = Copy(original);
            copy.transform.Attach(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return Engine.Activate(copy);
        }

        /// <summary>
        /// The object leaves the world and its coroutines stop at once in this stub, while Unity
        /// destroys it only after the current frame's updates; only a GameObject is accepted, where
        /// Unity takes any Object.
        /// </summary>
        public static void Destroy(GameObject obj) {
            if (obj == null) {
                return;
            }
            obj.transform.Attach(null);
            Engine.Remove(obj);
        }

        static GameObject Copy(GameObject original) {
            var made = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, made);
            copy.name = original.name + "(Clone)";
            foreach (Object own in made.Values) {
                for (Type type = own.GetType(); type != null; type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        Object value = field.GetValue(own) as Object;
                        if (value != null && made.ContainsKey(value)) {
                            field.SetValue(own, made[value]);
                        }
                    }
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> made) {
            var copy = new GameObject(original.name);
            made[original] = copy;
            made[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1)) {
                Component own = component.Copy();
                own.gameObject = copy;
                copy.components.Add(own);
                made[component] = own;
            }
            foreach (Transform child in original.transform.children) {
                CopyTree(child.gameObject, made).transform.Attach(copy.transform);
            }
            return copy;
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool live;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
        }

        public Transform transform { get; private set; }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>On a live object the new component's Awake runs at once.</summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        public static GameObject Find(string name) {
            return Engine.objects.FirstOrDefault(o => o.name == name);
        }
    }

    public class Component : Object {
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Copy() {
            // MemberwiseClone copies every field, private or not, and the copy shares lists and
            // other non-Object references with the original, unlike Unity's Instantiate, which
            // copies serialized fields only and gives the copy its own lists.
            var copy = (Component)MemberwiseClone();
            copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component {
        List<IEnumerator> routines = new List<IEnumerator>();

        /// <summary>Runs the routine at once up to its first yield; Engine.Step goes on with it.</summary>
        public void StartCoroutine(IEnumerator routine) {
            routines.Add(routine);
            if (!Resume(routine)) {
                routines.Remove(routine);
            }
        }

        public void StopAllCoroutines() {
            routines.Clear();
        }

        internal void Advance() {
            foreach (IEnumerator routine in routines.ToArray()) {
                if (routines.Contains(routine) && !Resume(routine)) {
                    routines.Remove(routine);
                }
            }
        }

        static bool Resume(IEnumerator routine) {
            try {
                var wait = routine.Current as WaitUntil;
                return (wait != null && !wait.predicate()) || routine.MoveNext();
            } catch (Exception e) {
                Debug.Log(e);
                return false;
            }
        }

        internal override Component Copy() {
            var copy = (MonoBehaviour)base.Copy();
            copy.routines = new List<IEnumerator>();
            return copy;
        }
    }

    /// <summary>Position and rotation relative to the parent; scale stays local.</summary>
    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position {
            get { return parentTransform == null ? localPosition : parentTransform.rotation * localPosition + parentTransform.position; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles {
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward {
            get { return rotation * new Vector3(0f, 0f, 1f); }
        }

        public void Rotate(Vector3 axis, float angle) {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void LookAt(Transform target) {
            Vector3 direction = (target.position - position).normalized;
            rotation = Quaternion.Euler(new Vector3(-(float)(Math.Asin(direction.y) * 180 / Math.PI), (float)(Math.Atan2(direction.x, direction.z) * 180 / Math.PI), 0f));
        }

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Attach(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        internal void Attach(Transform to) {
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
            }
            parentTransform = to;
            if (to != null) {
                to.children.Add(this);
            }
        }
    }
}
