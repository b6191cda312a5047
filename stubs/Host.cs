// Stand-in for Unity's player loop, the part of the engine that runs a scene: a host program builds
// GameObjects with the UnityEngine stand-in, then calls Frame or Wait. Each frame runs Awake, Start
// (an IEnumerator Start runs as a coroutine), Update, the coroutines, Invoke and InvokeRepeating,
// the DOTween tweens, OnCollisionEnter2D from an overlap check of 2D boxes and the delayed Destroy
// calls. An exception thrown in any of them is logged and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Host
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal static readonly List<Tween> Tweens = new List<Tween>();

        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        private static int frameCount;

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeatRate;
        }

        /// <summary>
        /// Empties the scene and the clock and reads PlayerPrefs again, as a restart of the game
        /// would.
        /// </summary>
        public static void Reset()
        {
            Scene.Clear();
            Tweens.Clear();
            invocations.Clear();
            pendingDestroys.Clear();
            touching.Clear();
            coroutines.Clear();
            frameCount = 0;
            Time.time = 0f;
            PlayerPrefs.Reload();
        }

        public static IEnumerable<GameObject> Roots
        {
            get { return Scene.Where(go => go.transform.parent == null).ToList(); }
        }

        public static GameObject Find(string name)
        {
            return Scene.Find(go => go.name == name);
        }

        /// <summary>
        /// Takes an object and its children out of the scene, to be copied by Instantiate.
        /// </summary>
        public static void Prefab(GameObject prefab)
        {
            foreach (GameObject go in Tree(prefab))
            {
                Scene.Remove(go);
            }
        }

        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = FrameTime;
            Time.time = frameCount * FrameTime;

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            int runningCoroutines = coroutines.Count;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                if (Call(behaviour, "Start") is IEnumerator routine)
                {
                    // The first part runs at once, the rest from the next frame on.
                    KeyValuePair<MonoBehaviour, IEnumerator> coroutine = new KeyValuePair<MonoBehaviour, IEnumerator>(behaviour, routine);
                    if (Resume(coroutine))
                    {
                        coroutines.Add(coroutine);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.enabled && b.started))
            {
                Call(behaviour, "Update");
            }

            List<KeyValuePair<MonoBehaviour, IEnumerator>> current = coroutines;
            coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
            for (int i = 0; i < current.Count; i++)
            {
                if (i >= runningCoroutines || Resume(current[i]))
                {
                    coroutines.Add(current[i]);
                }
            }

            invocations.RemoveAll(invocation => Gone(invocation.target));
            foreach (Invocation invocation in invocations.Where(i => Time.time + 0.0001f >= i.due).ToList())
            {
                if (invocation.repeatRate > 0f)
                {
                    invocation.due += invocation.repeatRate;
                }
                else
                {
                    invocations.Remove(invocation);
                }
                Call(invocation.target, invocation.method);
            }

            foreach (Tween tween in Tweens.ToList())
            {
                bool running = false;
                try
                {
                    running = tween.Step(FrameTime);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
                if (!running)
                {
                    Tweens.Remove(tween);
                }
            }

            Collide();

            foreach (KeyValuePair<Object, float> pending in pendingDestroys.Where(p => Time.time + 0.0001f >= p.Value).ToList())
            {
                pendingDestroys.Remove(pending);
                Destroy(pending.Key, 0f);
            }
        }

        /// <summary>
        /// Calls a method by name, private and static ones too, as Unity calls its messages; a
        /// missing method is skipped and an exception is logged. Returns what the method returned.
        /// </summary>
        public static object Call(MonoBehaviour target, string method, params object[] args)
        {
            for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo found = type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (found != null)
                {
                    try
                    {
                        return found.Invoke(found.IsStatic ? null : target, args);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception is TargetInvocationException ? exception.InnerException : exception);
                        return null;
                    }
                }
            }
            return null;
        }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeatRate)
        {
            invocations.Add(new Invocation { target = target, method = method, due = Time.time + time, repeatRate = repeatRate });
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
            else if (obj is GameObject root)
            {
                foreach (GameObject go in Tree(root).ToList())
                {
                    go.destroyed = true;
                    go.components.ForEach(component => component.destroyed = true);
                    Scene.Remove(go);
                }
                root.transform.SetParent(null);
            }
            else if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
        }

        /// <summary>
        /// Copies an object with its children and components; references between them point at
        /// the copies, and the copies wake at once, as with Unity's Instantiate.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, copies);
            copy.name = original.name + "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (field.GetValue(component) is Object reference && copies.TryGetValue(reference, out Object replacement))
                        {
                            field.SetValue(component, replacement);
                        }
                    }
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours(Tree(copy)))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            copy.transform.SetParent(parent);
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            ((RectTransform)copy.transform).anchoredPosition = ((RectTransform)original.transform).anchoredPosition;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component duplicate = (Component)component.Copy();
                duplicate.gameObject = copy;
                if (duplicate is MonoBehaviour behaviour)
                {
                    behaviour.awoken = false;
                    behaviour.started = false;
                }
                copy.components.Add(duplicate);
                copies[component] = duplicate;
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                CloneTree(original.transform.GetChild(i).gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            for (int i = 0; i < root.transform.childCount; i++)
            {
                foreach (GameObject go in Tree(root.transform.GetChild(i).gameObject))
                {
                    yield return go;
                }
            }
        }

        private static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects = null)
        {
            return (objects ?? Scene).Where(go => !go.destroyed && go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        private static bool Gone(Component component)
        {
            return component.destroyed || component.gameObject.destroyed;
        }

        private static bool Resume(KeyValuePair<MonoBehaviour, IEnumerator> coroutine)
        {
            if (Gone(coroutine.Key) || !coroutine.Key.gameObject.activeInHierarchy)
            {
                return false;
            }
            try
            {
                return coroutine.Value.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                return false;
            }
        }

        /// <summary>
        /// Sends OnCollisionEnter2D to both objects when two active boxes start to overlap.
        /// </summary>
        private static void Collide()
        {
            List<BoxCollider2D> boxes = Scene.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<BoxCollider2D>()).Where(box => box.enabled).ToList();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (!Overlap(boxes[i], boxes[j]))
                    {
                        touching.Remove((boxes[i], boxes[j]));
                    }
                    else if (touching.Add((boxes[i], boxes[j])))
                    {
                        Hit(boxes[i], boxes[j].gameObject);
                        Hit(boxes[j], boxes[i].gameObject);
                    }
                }
            }
        }

        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 pa = a.transform.position;
            Vector3 pb = b.transform.position;
            Vector3 sa = a.transform.localScale;
            Vector3 sb = b.transform.localScale;
            return Math.Abs(pa.x - pb.x) * 2 < a.size.x * Math.Abs(sa.x) + b.size.x * Math.Abs(sb.x)
                && Math.Abs(pa.y - pb.y) * 2 < a.size.y * Math.Abs(sa.y) + b.size.y * Math.Abs(sb.y);
        }

        private static void Hit(BoxCollider2D box, GameObject other)
        {
            foreach (MonoBehaviour behaviour in box.gameObject.GetComponents<MonoBehaviour>().Where(b => !Gone(b)))
            {
                Call(behaviour, "OnCollisionEnter2D", new Collision2D { gameObject = other });
            }
        }
    }
}
