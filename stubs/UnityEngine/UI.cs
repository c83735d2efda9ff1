// A plain stand-in for the Unity engine: UI, event system, tilemaps and scene loading.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Color color = Color.white;
    }

    public class RawImage : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    // No UI layout here: pointer raycasts find nothing.
    public class EventSystem : Behaviour
    {
        public static EventSystem current => Object.FindObjectOfType<EventSystem>();
        public bool IsPointerOverGameObject() => false;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component
    {
        public Vector3Int origin;
        public Vector3Int size;
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        internal int scene;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static AsyncOperation pending;
        public static int loadedScene { get; private set; } = -1;

        public static void Register(int index, Action builder) => builders[index] = builder;

        // Loads at once: the old scene's objects go, the new one is built and awoken.
        public static void LoadScene(int index)
        {
            // Unity's LoadScene finishes on the next frame, but here it finishes before the call
            // returns.
            Engine.DestroyScene();
            loadedScene = index;
            Engine.Build(builders[index]);
        }

        public static AsyncOperation LoadSceneAsync(int index)
        {
            // Progress is set to 0.9 at once, with no gradual loading. Only Activate builds the
            // scene, and a second call replaces any operation that is still pending.
            pending = new AsyncOperation { scene = index, progress = 0.9f };
            return pending;
        }

        internal static void Reset() => pending = null;

        internal static void Activate()
        {
            if (pending == null || !pending.allowSceneActivation) return;
            var op = pending;
            pending = null;
            LoadScene(op.scene);
            op.progress = 1f;
            op.isDone = true;
        }
    }
}
