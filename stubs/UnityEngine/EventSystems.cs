// Stand-in for the Unity engine: the event system. The pointer is over an object between
// EngineLoop.Hover (or Click) and the next Unhover or mouse move; raycasts report that UI object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current
        {
            get
            {
                foreach (GameObject go in EngineLoop.objects)
                    foreach (Component c in go.components)
                        if (c is EventSystem && ((EventSystem)c).isActiveAndEnabled) return (EventSystem)c;
                return null;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        public bool IsPointerOverGameObject()
        {
            GameObject go = EngineLoop.hovered;
            return go != null && go.activeInHierarchy && go.transform is RectTransform;
        }

        /// <summary>
        /// Ignores the position in eventData and gives at most the one hovered UI object, where
        /// Unity lists every raycast target under that position, nearest first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (IsPointerOverGameObject()) raycastResults.Add(new RaycastResult { gameObject = EngineLoop.hovered });
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
