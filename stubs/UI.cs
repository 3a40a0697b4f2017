// A stand-in for the Unity engine, not the engine: the UI components, TextMesh Pro's label, events
// and scene loading that src/ and the start use.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        float sliderValue = 1f;

        // Kept between 0 and 1.
        public float value
        {
            get { return sliderValue; }
            set { sliderValue = Mathf.Clamp01(value); }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.SceneManagement
{
    // Not loaded while the stand-in's LoadScene tears the old scene down.
    public struct Scene
    {
        public bool isLoaded;
    }

    public static class SceneManager
    {
        static Dictionary<int, UnityAction> scenes = new Dictionary<int, UnityAction>();
        internal static bool unloading;

        // The stand-in's own: the start registers the builder of each scene.
        public static void Register(int buildIndex, UnityAction build)
        {
            scenes[buildIndex] = build;
        }

        /// <summary>
        /// Destroys every object of the scene, the latest first, then builds the registered scene.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            unloading = true;
            while (GameObject.all.Count > 0)
            {
                Object.DestroyImmediate(GameObject.all[GameObject.all.Count - 1]);
            }
            unloading = false;
            scenes[sceneBuildIndex]();
        }
    }
}
