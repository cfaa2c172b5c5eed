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

    public class TMP_InputField : InputFieldBase { }

    public class TMP_Dropdown : DropdownBase
    {
        TMP_Text m_CaptionText;

        // The caption is the child "Label" of TMP's default dropdown (blank under the scene stand-in).
        public TMP_Text captionText
        {
            get => m_CaptionText ?? (m_CaptionText = transform.Find("Label")?.GetComponent<TextMeshProUGUI>());
            set { m_CaptionText = value; RefreshShownValue(); }
        }

        protected override void ShowCaption(string text) { var caption = captionText; if (caption != null) caption.text = text; }
    }
}
