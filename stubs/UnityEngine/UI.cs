// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events) and scene loading (UnityEngine.SceneManagement):
// the components keep their values and a button calls its listeners; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
    public class RawImage : Graphic
    {
        public Texture texture;
    }
    public class Text : Graphic
    {
        public string text = "";
    }
    public class Outline : MonoBehaviour { }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }
    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public class ButtonClickedEvent : Events.UnityEvent { }
    }
    public class Slider : Selectable
    {
        /// <summary>
        /// A plain field in this stub: unlike Unity's Slider, the value is not clamped to the
        /// slider's range and raises no change event.
        /// </summary>
        public float value;
    }
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public float horizontalNormalizedPosition;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
