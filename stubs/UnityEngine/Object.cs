// A plain stand-in for the Unity engine, not the engine: objects, components and behaviours.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HideInInspector : System.Attribute
    {
    }

    public class Object
    {
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object _a, Object _b)
        {
            bool a_null = ReferenceEquals(_a, null) || _a.destroyed;
            bool b_null = ReferenceEquals(_b, null) || _b.destroyed;
            return a_null || b_null ? a_null && b_null : ReferenceEquals(_a, _b);
        }

        public static bool operator !=(Object _a, Object _b)
        {
            return !(_a == _b);
        }

        public override bool Equals(object _other)
        {
            return ReferenceEquals(this, _other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The first component of type T on an active object of the open scene, or null.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (var component in Engine.Active<T>())
            {
                return component;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject()
        {
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public void SetActive(bool _value)
        {
            active = _value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public bool CompareTag(string _tag)
        {
            return tag == _tag;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string _tag)
        {
            return gameObject.CompareTag(_tag);
        }

        /// <summary>
        /// Sends a contact message to every behaviour of this object.
        /// </summary>
        internal void SendMessage(string _message, object _argument)
        {
            foreach (var component in gameObject.components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.Receive(_message, _argument);
                }
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Calls the method of that name if the script has one, private ones included, as Unity
        /// does with Awake, Start, Update and the contact messages.
        /// </summary>
        internal void Receive(string _message, object _argument)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var method = GetType().GetMethod(_message, flags);
            if (method != null)
            {
                var arguments = method.GetParameters().Length == 0 ? null : new[] { _argument };
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
        }
    }
}
