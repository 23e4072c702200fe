// Stand-in for the Unity engine: UnityEngine.UI and UnityEngine.SceneManagement.
using System.Globalization;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        /// <summary>
        /// This value is not clamped here, while Unity clamps fillAmount to 0 to 1.
        /// </summary>
        public float fillAmount = 1f;
        public Color color = Color.white;

        internal override string Describe()
        {
            return string.Format(CultureInfo.InvariantCulture, "Image {0} fill {1:F2} alpha {2:F2}", Engine.Format(sprite), fillAmount, color.a);
        }
    }

    public class Text : Behaviour
    {
        public string text = "";

        internal override string Describe()
        {
            return "Text " + (enabled ? "on" : "off") + " \"" + text + "\"";
        }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;

        internal override string Describe()
        {
            return "CanvasScaler match " + Engine.Format(matchWidthOrHeight);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        // Only single loads are made: the old scene goes.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The mode is ignored, so Additive also replaces the scene, unlike Unity.
            Engine.LoadScene(sceneName);
        }
    }
}
