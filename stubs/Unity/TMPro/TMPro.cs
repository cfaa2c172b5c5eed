// Stand-in for TextMesh Pro (TMPro): TMP_Text/TextMeshProUGUI keep their text and settings (nothing is
// drawn); TMP_InputField and TMP_Dropdown keep their state and raise their events as the UGUI controls.
// TMP_Dropdown is open to subclasses (the game's DR_TMP_DropDown): value is virtual.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Left = 513 }

    public abstract class TMP_Text : MaskableGraphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public override string ToString() => m_text;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        string m_Text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new OnChangeEvent(); onEndEdit = new SubmitEvent(); }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        TMP_Text m_CaptionText;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new DropdownEvent(); m_Options = m_Options.Select(o => new OptionData(o.text)).ToList(); }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }

        // The caption is the child "Label" of TMP's default dropdown (blank under the scene stand-in).
        public TMP_Text captionText
        {
            get => m_CaptionText ?? (m_CaptionText = transform.Find("Label")?.GetComponent<TextMeshProUGUI>());
            set { m_CaptionText = value; RefreshShownValue(); }
        }

        public virtual int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            var caption = captionText;
            if (caption != null) caption.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }

        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }
}
