// Stand-in for the game engine's API (the engine is a host these machines lack): UI, event system and
// scene loading, only as far as the game's scripts, the example and the tests call them.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Stand-in only: a click, which runs the listeners while the button is shown and interactable.</summary>
        public bool Click()
        {
            if (!gameObject.activeInHierarchy || !interactable) return false;
            onClick.Invoke();
            return true;
        }

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() => listeners.ForEach(call => call());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Stand-in only: what the host hands in to build a scene by name.</summary>
        public static Action<string> sceneBuilder;
        static string active;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>The current scene's objects go at the end of this frame and the named scene is built.</summary>
        public static void LoadSceneAsync(string sceneName) => Engine.nextScene = sceneName;

        public static void LoadScene(string sceneName)
        {
            Engine.Clear();
            active = sceneName;
            sceneBuilder(sceneName);
        }
    }
}
