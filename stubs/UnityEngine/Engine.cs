// Stand-in for the Unity engine: the host's side of it. The host names the layers, registers a
// builder for each scene, feeds the input of a frame and runs the frames at a fixed step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Engine
    {
        public static float step = 1f / 30;
        public static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5
        };
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string sceneName = "";
        internal static int frame;
        internal static bool building;
        internal static string pending;
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> doomed = new List<Object>();

        // A template the host makes for Instantiate: not live until copied.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        public static void Click(Vector3 screenPosition)
        {
            Input.click = true;
            Input.mouse = screenPosition;
        }

        public static void Touch(Vector2 screenPosition, TouchPhase phase)
        {
            Input.touchList = new[] { new Touch { position = screenPosition, phase = phase } };
        }

        public static void Key(KeyCode key)
        {
            Input.key = key;
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - step / 2; t += step)
            {
                Step();
            }
        }

        // One frame: a pending scene load, Start, Update, coroutines, animations, then the
        // objects destroyed during the frame go and the frame's input is spent.
        public static void Step()
        {
            if (pending != null)
            {
                Load(pending);
            }
            frame++;
            // Only Start and Update are called on scripts here; unlike Unity, which also calls
            // FixedUpdate and LateUpdate, this stub never makes those calls.
            MonoBehaviour[] scripts = components.OfType<MonoBehaviour>().Where(c => c.gameObject.Live).ToArray();
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.started && script.Running)
                {
                    script.started = true;
                    script.Call("Start", null);
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (script.started && script.Running)
                {
                    script.Call("Update", null);
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.destroyed)
                {
                    script.RunCoroutines();
                }
            }
            foreach (Animator animator in components.OfType<Animator>().Where(a => a.gameObject.Live).ToArray())
            {
                animator.Tick();
            }
            foreach (Object obj in doomed.ToArray())
            {
                if (obj is GameObject go)
                {
                    go.DestroyTree();
                }
                else if (obj is Component component)
                {
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
            doomed.Clear();
            components.RemoveAll(c => c.destroyed);
            Input.click = false;
            Input.key = null;
            Input.touchList = new Touch[0];
        }

        // Clears the whole engine, objects kept across scenes included, as a new start would.
        public static void Reset()
        {
            DestroyAll(true);
            frame = 0;
            pending = null;
            Social.Active = new Social.Unsigned();
        }

        static void DestroyAll(bool kept)
        {
            foreach (Transform root in components.OfType<Transform>().Where(t => t.parent == null && (kept || !t.gameObject.kept)).ToArray())
            {
                root.gameObject.DestroyTree();
            }
            components.RemoveAll(c => c.destroyed);
        }

        static void Load(string name)
        {
            pending = null;
            DestroyAll(false);
            sceneName = name;
            building = true;
            scenes[name]();
            building = false;
            foreach (Transform root in components.OfType<Transform>().Where(t => t.parent == null).ToArray())
            {
                root.gameObject.AwakeTree();
            }
        }
    }
}
