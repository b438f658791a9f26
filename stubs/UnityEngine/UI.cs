// Plain stand-in for the game engine's API (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement, TMPro): UI state holders, events, scene loading.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        protected readonly List<TAction> calls = new List<TAction>();
        public void AddListener(TAction call) => calls.Add(call);
        public void RemoveListener(TAction call) => calls.Remove(call);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in calls.ToArray()) c(arg0, arg1); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public Animator animator => GetComponent<Animator>();
        /// <summary>
        /// Here this is the Image on the same object. Unity's Selectable.image is its targetGraphic
        /// cast to Image, which may sit on another object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        /// <summary>
        /// Here current starts as a new instance and is never null. In Unity it stays null until an
        /// EventSystem in a scene is enabled.
        /// </summary>
        public static EventSystem current { get; set; } = new EventSystem();
        // Nothing is drawn, so no pointer is ever over UI.
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    // At the end of the frame: the root objects not kept by DontDestroyOnLoad are destroyed and the host's builder for the name runs.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.sceneToLoad = (sceneName, op);
            return op;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
    }
}
