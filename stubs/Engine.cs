// Stand-in for the Unity engine, written from the game's own calls: objects, components, behaviours, time, input
// and the frame loop that the host program drives. It is not Unity, and physics and rendering are not simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed;
            bool bGone = b is null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destruction takes effect at once here and removes the object from the scene, while Unity
        /// delays it until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.components.ForEach(component => component.destroyed = true);
                Engine.scene.Remove(gameObject);
            }
        }

        /// <summary>
        /// The clone's behaviours are queued to wake at the next Frame here, while Unity runs Awake
        /// during Instantiate for an active clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject;
            GameObject clone = new GameObject(source.name + "(Clone)") { tag = source.tag };
            clone.SetActive(source.activeSelf);
            clone.transform.position = position;
            foreach (Component component in source.components.Skip(1))
            {
                clone.Add((Component)component.MemberwiseClone());
            }
            return clone as T;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Awake waits for the next Engine.Frame here, whereas Unity calls it inside AddComponent
        /// when the object is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => Add(new T());

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.waking.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Coroutines here run until they end, are stopped or a scene loads; Unity also stops them
        /// when the object is deactivated or destroyed.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            if (coroutine.Step())
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Engine.scaledTime + time, rate = repeatRate });

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(invocation => invocation.owner == this && invocation.method == methodName);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Coroutine
    {
        private readonly IEnumerator routine;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        // Runs the routine on to its next yield once what it waits for is over; false once it has ended.
        internal bool Step()
        {
            if (routine.Current is CustomYieldInstruction wait && wait.keepWaiting)
            {
                return true;
            }
            return Engine.Run(routine.MoveNext);
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        private readonly double until;

        public WaitForSeconds(float seconds)
        {
            until = Engine.scaledTime + seconds;
        }

        public override bool keepWaiting => Engine.scaledTime < until;
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double until;

        public WaitForSecondsRealtime(float seconds)
        {
            until = Engine.realTime + seconds;
        }

        public override bool keepWaiting => Engine.realTime < until;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        A, D, S, Escape, Alpha1, Alpha2, Alpha3
    }

    public static class Input
    {
        // The host puts keys here: held until let go, down for the one frame they go down in.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting here and does not end the process as Unity's player does; the host
        /// stops its own loop.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    // The host's side: the scene, what builds it, and the frame loop. Time is simulated: nothing sleeps.
    public static class Engine
    {
        public const float fixedDeltaTime = 0.02f;
        public static readonly List<GameObject> scene = new List<GameObject>();
        public static Action<int> sceneBuilder;
        internal static readonly List<MonoBehaviour> waking = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static double scaledTime, realTime, fixedTime;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
        }

        public static void Frame(float seconds)
        {
            while (waking.Count > 0)
            {
                MonoBehaviour behaviour = waking[0];
                waking.RemoveAt(0);
                // Awake is sent even to inactive objects here; Unity waits until the object is
                // first active.
                if (scene.Contains(behaviour.gameObject))
                {
                    Send(behaviour, "Awake");
                }
            }
            realTime += seconds;
            scaledTime += seconds * Time.timeScale;
            while (fixedTime + fixedDeltaTime <= scaledTime + 1e-9)
            {
                fixedTime += fixedDeltaTime;
                Time.deltaTime = fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = seconds * Time.timeScale;
            Broadcast("Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
            foreach (Invocation invocation in invokes.Where(invocation => invocation.due <= scaledTime).ToList())
            {
                invocation.due += invocation.rate;
                if (invocation.rate <= 0f)
                {
                    invokes.Remove(invocation);
                }
                Send(invocation.owner, invocation.method);
            }
            Input.down.Clear();
        }

        // Calls a message such as Update on a behaviour that has it; an exception is logged, as Unity does.
        public static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                Run(() =>
                {
                    method.Invoke(target, args);
                    return true;
                });
            }
        }

        private static void Broadcast(string message)
        {
            foreach (GameObject gameObject in scene.Where(gameObject => gameObject.activeSelf).ToList())
            {
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().Where(behaviour => behaviour.enabled))
                {
                    Send(behaviour, message);
                }
            }
        }

        internal static bool Run(Func<bool> step)
        {
            try
            {
                return step();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetBaseException());
                return false;
            }
        }
    }
}
