// Stand-in for the Unity engine: UI (UnityEngine.UI), scenes (UnityEngine.SceneManagement) and the
// social platform (UnityEngine.SocialPlatforms), as the scripts use them.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;

        /// <summary>
        /// Empty here; Unity sizes the image's RectTransform to its sprite's pixel size.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class GraphicRaycaster : Behaviour
    {
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        // The host's click: it counts only on an object active in the hierarchy, interactable,
        // whose nearest GraphicRaycaster above it is enabled.
        public bool Press()
        {
            if (!gameObject.activeInHierarchy || !interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                GraphicRaycaster raycaster = t.GetComponent<GraphicRaycaster>();
                if (raycaster != null)
                {
                    if (!raycaster.enabled)
                    {
                        return false;
                    }
                    break;
                }
            }
            Clicked();
            return true;
        }

        internal virtual void Clicked()
        {
        }
    }

    public class Button : Selectable
    {
        public Action onClick;

        internal override void Clicked()
        {
            onClick?.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field: setting it in code sends no onValueChanged, while Unity's isOn setter
        /// does; only Press flips it and fires the callback.
        /// </summary>
        public bool isOn = true;
        public Action<bool> onValueChanged;

        internal override void Clicked()
        {
            isOn = !isOn;
            onValueChanged?.Invoke(isOn);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    // A load takes effect at the next frame (Engine.Step).
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            if (Engine.scenes.ContainsKey(sceneName))
            {
                Engine.pending = sceneName;
            }
            else
            {
                Debug.LogError("Scene '" + sceneName + "' is not in the build");
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.sceneName };
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine
{
    // Hands each call to the active platform; until a service activates itself, nobody is
    // signed in.
    public static class Social
    {
        internal class Unsigned : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser
            {
                get { return this; }
            }

            public bool authenticated
            {
                get { return false; }
            }

            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }

            public void ReportScore(long score, string board, Action<bool> callback)
            {
                callback(false);
            }
        }

        public static ISocialPlatform Active { get; set; } = new Unsigned();

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }
}
