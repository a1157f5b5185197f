// Stand-in for UnityEngine.UI (Unity UI): graphics, selectables, scroll and layout components, and CanvasGroup; Text and RawImage changes and alpha show/hide go to the screen.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity UI components: CanvasGroup alpha crossing zero and each change of Text.text
    /// or RawImage.texture are printed through StandInScreen with the object's path, except on
    /// objects whose root is an asset. Toggle, InputField and Slider setters fire onValueChanged
    /// only on a real change, and Button and Toggle act on a click only when CanInteract finds the
    /// selectable active, interactable and under no non-interactable CanvasGroup.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        float alphaValue = 1;

        // Crossing 0 either way shows or hides the group on the screen.
        public float alpha
        {
            get => alphaValue;
            set
            {
                float v = Math.Clamp(value, 0f, 1f);
                bool wasShown = alphaValue > 0, shown = v > 0;
                alphaValue = v;
                if (wasShown != shown && go != null && !go.RootObject.asset)
                    StandInScreen.Print(StandIn.PathOf(go), shown ? "shown (alpha)" : "hidden (alpha 0)");
            }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        /// <summary>
        /// Does nothing here, while Unity's Graphic tweens the rendered color toward the target
        /// over the duration.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        /// <summary>
        /// Any value is stored here; Unity clamps fillAmount to 0..1.
        /// </summary>
        public float fillAmount { get; set; } = 1;
    }

    public class RawImage : MaskableGraphic
    {
        Texture shown;

        // Every change of the picture is printed on the screen with its size ("none" when cleared).
        public Texture texture
        {
            get => shown;
            set
            {
                if (ReferenceEquals(value, shown)) return;
                shown = value;
                if (go != null && !go.RootObject.asset)
                    StandInScreen.Print(StandIn.PathOf(go), "texture = " + (value == null ? "none" : value.width + "x" + value.height));
            }
        }
    }

    public class Text : MaskableGraphic
    {
        string shown = "";

        // Every change is printed on the screen with the object's path.
        public virtual string text
        {
            get => shown;
            set
            {
                string v = value ?? "";
                if (v == shown) return;
                shown = v;
                if (go != null && !go.RootObject.asset) StandInScreen.Print(StandIn.PathOf(go), "text = \"" + v + "\"");
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // Interactable itself and not switched off by a CanvasGroup above it.
        internal bool CanInteract
        {
            get
            {
                if (!interactable || !ActiveAndEnabled) return false;
                for (var t = transform; t != null; t = t.parent)
                {
                    var group = t.GetComponent<CanvasGroup>();
                    if (group != null && !group.interactable) return false;
                }
                return true;
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// The event data is ignored here, while Unity's Button reacts only to the left pointer
        /// button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (CanInteract) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (CanInteract) isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string typed = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text
        {
            get => typed;
            set
            {
                string v = value ?? "";
                if (v == typed) return;
                typed = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float current;
        public float minValue { get; set; } = 0;
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // Kept within minValue..maxValue.
        public float value
        {
            get => current;
            set
            {
                float v = Math.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        public RectTransform content { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public void StopMovement() { }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
