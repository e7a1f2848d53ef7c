// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, the EventSystem that tracks the selected object, and the selection handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        private readonly EventSystem eventSystem;
        public GameObject selectedObject { get => eventSystem ? eventSystem.currentSelectedGameObject : null; set => eventSystem?.SetSelectedGameObject(value); }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject selected;
        private bool selecting;

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            set { int i = systems.IndexOf(value); if (i > 0) { systems.RemoveAt(i); systems.Insert(0, value); } }
        }

        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject => selected;
        public bool alreadySelecting => selecting;

        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject go, BaseEventData pointer)
        {
            if (selecting) { Debug.LogError("Attempting to select " + go + " while already selecting an object."); return; }
            selecting = true;
            try
            {
                if (go == selected) return;
                if (selected) foreach (var h in selected.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
                selected = go;
                if (selected) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
            }
            finally { selecting = false; }
        }

        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        protected override void Start()
        {
            if (firstSelectedGameObject && !selected) SetSelectedGameObject(firstSelectedGameObject);
        }
    }
}
