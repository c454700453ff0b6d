// Stand-in for the Unity engine's own loop, which can't be had here: loads a scene built in code
// (serialized fields set before Awake), runs frames (Start, Update, coroutines, tweens, pointer
// events, end-of-frame destroys), takes the driver's mouse and keyboard, and unloads the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> toDestroy = new List<GameObject>();
        static List<GameObject> hovered = new List<GameObject>();
        static bool loading;
        static int frameCount;

        /// <summary>Objects made from now on are loaded: no Awake until EndLoad, as in a scene load.</summary>
        public static void BeginLoad() => loading = true;

        /// <summary>Awake and OnEnable for every active loaded component, in the order they were made.</summary>
        public static void EndLoad()
        {
            loading = false;
            foreach (var component in Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList())
            {
                if (component is MonoBehaviour { awoken: false }) { Enable(component); }
            }
        }

        /// <summary>Sets a field as Unity's serializer does: public or [SerializeField], also an
        /// auto-property's backing field (name it by the property).</summary>
        public static void Set(Object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Declared) ?? type.GetField($"<{field}>k__BackingField", Declared);
                if (info != null && (info.IsPublic || info.IsDefined(typeof(SerializeField))))
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static void Press(KeyCode key) => Input.keysDown.Add(key);
        public static void MouseDown(int button) => Input.mouseDown[button] = true;
        public static void MouseUp(int button) => Input.mouseUp[button] = true;
        public static void MoveMouse(Vector3 position) => Input.mousePosition = position;

        /// <summary>One frame of deltaTime seconds, scaled by Time.timeScale.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours().Where(b => b.started))
            {
                if (behaviour.gameObject.activeInHierarchy) { Send(behaviour, "Update"); }
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) { coroutines.Remove(coroutine); }
                else if (coroutine.frame < frameCount && Time.time >= coroutine.resumeAt && !Advance(coroutine)) { coroutines.Remove(coroutine); }
            }
            DOTween.Step(Time.deltaTime);
            PointerEvents();
            foreach (var gameObject in toDestroy.ToList()) { DestroyNow(gameObject); }
            toDestroy.Clear();

            Input.keysDown.Clear();
            Array.Clear(Input.mouseDown);
            Array.Clear(Input.mouseUp);
        }

        /// <summary>Destroys every object, so the next scene starts from an empty one.</summary>
        public static void Unload()
        {
            foreach (var root in Objects.Where(g => g.transform.parent == null).ToList()) { DestroyNow(root); }
            Objects.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            hovered.Clear();
            DOTween.active.Clear();
            loading = false;
            // Unity's Time.time and Time.timeScale carry over a scene load, but here Unload sets
            // them back to 0 and 1.
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.mousePosition = default;
        }

        internal static void Added(Component component)
        {
            if (!loading && component.gameObject.activeInHierarchy) { Enable(component); }
        }

        internal static void SetActive(GameObject gameObject, bool value)
        {
            var wasActive = Subtree(gameObject).Where(g => g.activeInHierarchy).ToList();
            gameObject.activeSelf = value;
            if (loading) { return; }
            foreach (var changed in Subtree(gameObject).Where(g => g.activeInHierarchy != wasActive.Contains(g)).ToList())
            {
                foreach (var component in changed.components.ToList())
                {
                    if (value) { Enable(component); }
                    else if (component is MonoBehaviour { awoken: true } behaviour) { Send(behaviour, "OnDisable"); }
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject && !toDestroy.Contains(gameObject)) { toDestroy.Add(gameObject); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (Advance(coroutine)) { coroutines.Add(coroutine); }
            return coroutine;
        }

        /// <summary>Runs the routine to its next yield; false when it has ended.</summary>
        static bool Advance(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext()) { return false; }
            coroutine.frame = frameCount;
            // A yielded value other than WaitForSeconds resumes on the next frame here. In Unity,
            // yielding another coroutine waits until that coroutine ends.
            coroutine.resumeAt = Time.time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }

        static void Enable(Component component)
        {
            if (component is not MonoBehaviour behaviour) { return; }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        static List<MonoBehaviour> Behaviours() =>
            Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => b.awoken).ToList();

        static IEnumerable<GameObject> Subtree(GameObject gameObject) =>
            new[] { gameObject }.Concat(gameObject.transform.children.SelectMany(child => Subtree(child.gameObject)));

        /// <summary>Calls a message such as Awake on the script, private or inherited.</summary>
        static void Send(MonoBehaviour behaviour, string message)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, Declared, Type.EmptyTypes);
                if (method != null)
                {
                    // An exception from a message leaves Frame or EndLoad here, so the remaining
                    // scripts are skipped. Unity logs the exception and goes on to the next
                    // script.
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        /// <summary>The object under the pointer and its parents get enter; those it left get exit.</summary>
        static void PointerEvents()
        {
            var now = new List<GameObject>();
            // Unity sends pointer enter and exit only through an EventSystem and a
            // PhysicsRaycaster on the camera, while here any camera tagged MainCamera is enough.
            var camera = Camera.main;
            if (camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.PositiveInfinity))
            {
                for (var transform = hit.collider.transform; transform != null; transform = transform.parent) { now.Add(transform.gameObject); }
            }
            foreach (var left in hovered.Except(now).Where(g => g != null))
            {
                foreach (var handler in left.GetComponents<IPointerExitHandler>()) { handler.OnPointerExit(new PointerEventData()); }
            }
            foreach (var entered in now.Except(hovered))
            {
                foreach (var handler in entered.GetComponents<IPointerEnterHandler>()) { handler.OnPointerEnter(new PointerEventData()); }
            }
            hovered = now;
        }

        static void DestroyNow(GameObject gameObject)
        {
            if (gameObject.destroyed) { return; }
            foreach (var child in gameObject.transform.children.ToList()) { DestroyNow(child.gameObject); }
            bool active = gameObject.activeInHierarchy;
            foreach (var component in gameObject.components)
            {
                if (component is MonoBehaviour { awoken: true } behaviour)
                {
                    if (active) { Send(behaviour, "OnDisable"); }
                    Send(behaviour, "OnDestroy");
                }
                component.destroyed = true;
            }
            gameObject.destroyed = true;
            gameObject.transform.SetParent(null);
            Objects.Remove(gameObject);
        }
    }
}
