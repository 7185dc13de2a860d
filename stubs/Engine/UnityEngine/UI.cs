// Stand-in for UnityEngine.UI: graphics hold their values; Button, Toggle and Slider fire their events as Unity's do.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        static Texture2D whiteTexture;
        protected Color m_Color = Color.white;
        protected Material m_Material;
        public bool raycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// The material set on it, else the shared default UI material.
        public virtual Material material
        {
            get { return m_Material ?? (defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("UI/Default")))); }
            set { m_Material = value; }
        }
        public virtual Texture mainTexture { get { return WhiteTexture; } }
        internal static Texture2D WhiteTexture { get { return whiteTexture ?? (whiteTexture = new Texture2D(4, 4) { name = "UnityWhite" }); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        Sprite overrideSprite0;
        float fillAmount0 = 1f;
        public Type type;
        public bool preserveAspect;

        public Sprite overrideSprite { get { return overrideSprite0 != null ? overrideSprite0 : sprite; } set { overrideSprite0 = value; } }
        public float fillAmount { get { return fillAmount0; } set { fillAmount0 = Mathf.Clamp01(value); } }
        /// The shown sprite's texture, else the material's, else a white texture (as in Unity).
        public override Texture mainTexture
        {
            get
            {
                if (overrideSprite != null) return overrideSprite.texture;
                return m_Material != null && m_Material.mainTexture != null ? m_Material.mainTexture : WhiteTexture;
            }
        }
        public void SetNativeSize()
        {
            if (overrideSprite != null && rectTransform != null) rectTransform.sizeDelta = overrideSprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public override Texture mainTexture { get { return texture != null ? texture : WhiteTexture; } }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable = true;
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;
        public SpriteState spriteState;

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        /// Interactable, and no enclosing CanvasGroup (up to one that ignores its parents) forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool isOn0;

        /// Setting a new value invokes onValueChanged.
        public bool isOn
        {
            get { return isOn0; }
            set { if (isOn0 == value) return; isOn0 = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        float value0;

        /// Clamped to [minValue, maxValue]; a new value invokes onValueChanged.
        public float value
        {
            get { return value0; }
            set
            {
                float v = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
                if (v == value0) return;
                value0 = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        /// <summary>
        /// These normalized positions are plain fields that never move content, unlike Unity, where
        /// setting them scrolls the content.
        /// </summary>
        public float verticalNormalizedPosition = 1f;
        public float horizontalNormalizedPosition;
    }
}
