// Stand-in for the Unity engine (no Unity here): the UI event system - the selection and pointer-over-UI the host sets.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
    }

    public class PointerEventData
    {
    }

    // The enabled one is `current`. Nothing is raycast: the host says what is selected and whether the
    // pointer is over UI.
    public class EventSystem : MonoBehaviour
    {
        public bool pointerOverUI;
        private GameObject _selected;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject => _selected;

        public void SetSelectedGameObject(GameObject selected) => _selected = selected;

        public bool IsPointerOverGameObject() => pointerOverUI;

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }
}
