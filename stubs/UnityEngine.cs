// Stand-in for UnityEngine (outside code: the Unity host): only the members that 002_ClientProject calls.
// The host's part is played by the caller: it creates the game objects, adds the components, sends their
// messages (Awake, Start, Update) with SendMessage and sets Time.deltaTime before each frame's Update.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class GameObject
    {
        public string name;
        readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : MonoBehaviour
        {
            return (T)AddComponent(typeof(T));
        }

        public MonoBehaviour AddComponent(Type type)
        {
            MonoBehaviour component = (MonoBehaviour)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (MonoBehaviour component in components)
                if (component is T found)
                    return found;
            return default(T);
        }

        // Removes the component from its game object at once.
        public static void Destroy(MonoBehaviour component)
        {
            component.gameObject.components.Remove(component);
        }

        // Calls the method of that name (public or not) on every component that has it, with value if it takes one.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour component in components.ToArray())
            {
                if (!components.Contains(component))
                    continue; // destroyed by an earlier receiver of this message
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x; this.y = y; this.z = z; this.w = w;
        }
    }

    public static class Mathf
    {
        // t is clamped to [0, 1].
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }
    }

    public static class Application
    {
        public static bool isPlaying; // set by the host
    }

    public static class Time
    {
        public static float deltaTime; // seconds of the current frame, set by the host
    }

    public class SerializeField : Attribute { }

    public class ExecuteInEditMode : Attribute { }
}
