// Stand-in for Unity's uGUI (UnityEngine.UI), its EventSystem (UnityEngine.EventSystems) and UnityEvent
// (UnityEngine.Events). There is no screen: graphics keep what is set on them, and the Player clicks a button
// through the same pointer handlers that Unity's EventSystem calls.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added while a prefab is built are its persistent ones, copied into each clone (as the
    /// editor's wiring is); listeners added at run time stay with their object.</summary>
    [Serializable]
    public class UnityEvent {
        List<UnityAction> persistent = new List<UnityAction>();
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { (Engine.buildingAsset > 0 ? persistent : listeners).Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke() {
            foreach (UnityAction call in persistent.ToArray()) call();
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems {
    public class BaseEventData {
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData {
        public Vector2 position { get; set; }
        public int clickCount { get; set; }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public class AxisEventData : BaseEventData {
        public MoveDirection moveDir { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour {
        [NonSerialized] GameObject selected;
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get { return selected; } }

        protected override void OnEnable() {
            if (current == null) current = this;
        }

        protected override void OnDisable() {
            if (current == this) current = null;
        }

        protected override void Start() {
            if (selected == null && firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
        }

        /// <summary>The arrow keys move the selected object, as the standalone input module's navigation does.</summary>
        protected virtual void Update() {
            if (!sendNavigationEvents || selected == null || current != this) return;
            MoveDirection dir = Input.GetKeyDown(KeyCode.LeftArrow) ? MoveDirection.Left : Input.GetKeyDown(KeyCode.RightArrow) ? MoveDirection.Right
                : Input.GetKeyDown(KeyCode.UpArrow) ? MoveDirection.Up : Input.GetKeyDown(KeyCode.DownArrow) ? MoveDirection.Down : MoveDirection.None;
            if (dir == MoveDirection.None) return;
            foreach (IMoveHandler h in selected.GetComponents<IMoveHandler>()) h.OnMove(new AxisEventData { moveDir = dir, selectedObject = selected });
        }

        public void SetSelectedGameObject(GameObject selected) {
            if (this.selected == selected) return;
            BaseEventData data = new BaseEventData { selectedObject = selected };
            if (this.selected != null) {
                foreach (IDeselectHandler h in this.selected.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            }
            this.selected = selected;
            if (selected != null) {
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
            }
        }

        /// <summary>A pointer click on the object, as the input module sends it: enter, down, up, click, exit.</summary>
        /// <summary>As the EventSystem does, an exception in a handler is logged and the input goes on.</summary>
        static void Execute(Action send) {
            try { send(); }
            catch (Exception e) { Engine.Report(e); }
        }

        public static bool Click(GameObject target) {
            PointerEventData data = new PointerEventData { clickCount = 1 };
            IPointerClickHandler[] clicks = target.GetComponents<IPointerClickHandler>();
            if (clicks.Length == 0) return false;
            Execute(() => { foreach (IPointerEnterHandler h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data); });
            Execute(() => { foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data); });
            Execute(() => { if (current != null) current.SetSelectedGameObject(target); });
            Execute(() => { foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data); });
            Execute(() => { foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data); });
            Execute(() => { if (target != null) foreach (IPointerExitHandler h in target.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data); });
            return true;
        }
    }

    public class BaseRaycaster : UIBehaviour { }

    public class PhysicsRaycaster : BaseRaycaster {
        public LayerMask eventMask = -1;
    }

    public class Physics2DRaycaster : PhysicsRaycaster { }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;

    public abstract class Graphic : UIBehaviour {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic {
        public string text = string.Empty;
        public int fontSize = 14;

        /// <summary>No font here: the width of the longest line at half the font size a character.</summary>
        public float preferredWidth {
            get {
                int longest = 0;
                foreach (string line in (text ?? string.Empty).Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }
    }

    public class Image : MaskableGraphic {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public UnityEngine.Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public struct Navigation {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler, IMoveHandler {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        public Graphic targetGraphic;
        [NonSerialized] bool pointerInside, pointerDown, hasSelection;

        public bool interactable {
            get { return m_Interactable; }
            set {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                UpdateState(false);
            }
        }

        public Navigation navigation {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public Image image {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        public virtual bool IsInteractable() { return m_Interactable; }

        protected SelectionState currentSelectionState {
            get {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (pointerDown) return SelectionState.Pressed;
                if (hasSelection || pointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        void UpdateState(bool instant) {
            if (isActiveAndEnabled) DoStateTransition(currentSelectionState, instant);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        protected override void OnEnable() { UpdateState(true); }

        protected override void OnDisable() {
            pointerInside = pointerDown = hasSelection = false;
        }

        public virtual void Select() {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; UpdateState(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; UpdateState(false); }
        public virtual void OnPointerDown(PointerEventData eventData) { pointerDown = IsInteractable(); UpdateState(false); }
        public virtual void OnPointerUp(PointerEventData eventData) { pointerDown = false; UpdateState(false); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; UpdateState(false); }

        /// <summary>Explicit navigation selects the neighbour set for that direction.</summary>
        public virtual void OnMove(AxisEventData eventData) {
            Selectable next = eventData.moveDir == MoveDirection.Left ? m_Navigation.selectOnLeft : eventData.moveDir == MoveDirection.Right ? m_Navigation.selectOnRight
                : eventData.moveDir == MoveDirection.Up ? m_Navigation.selectOnUp : m_Navigation.selectOnDown;
            if (next != null && next.isActiveAndEnabled && next.IsInteractable()) next.Select();
        }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; UpdateState(false); }
    }

    public class Button : Selectable, IPointerClickHandler {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn {
            get { return m_IsOn; }
            set {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Left and right step the value by a tenth of its range (one for whole numbers).</summary>
        public override void OnMove(AxisEventData eventData) {
            float step = wholeNumbers ? 1f : (maxValue - minValue) * 0.1f;
            if (eventData.moveDir == MoveDirection.Left) value -= step;
            else if (eventData.moveDir == MoveDirection.Right) value += step;
            else base.OnMove(eventData);
        }

        public float normalizedValue {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }

        public float value {
            get { return m_Value; }
            set {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
