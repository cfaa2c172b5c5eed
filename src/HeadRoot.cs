/*
 * Fills an avatar widget whose first child holds a RawImage and whose second child holds a
 * TextMeshProUGUI name label. The SetHead overloads cache those components on first use and store
 * what they display in Icon_image and Name_str. A null texture falls back to the Resources
 * default, and a null name falls back to a fixed placeholder.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeadRoot : MonoBehaviour
{
    public string Name_str;
    TextMeshProUGUI Name_obj;
    RawImage Icon_obj;
    public Texture2D Icon_image;
    static Texture2D _Icon_Default;
    /// <summary>
    /// Loaded from Resources on first access and then shared by all instances.
    /// </summary>
    public static Texture2D Icon_Default { 
        get 
        {
            if (_Icon_Default == null)
            {
                _Icon_Default = Resources.Load<Texture2D>("Head_Default");
            }
            return _Icon_Default;
        }
    }

    public void SetHead(Texture2D icon)
    {
        if (Icon_obj == null)
        {
            Icon_obj = transform.GetChild(0).GetComponentInChildren<RawImage>();
        }
        if (icon == null)
        {
            icon = Icon_Default;
        }
        Icon_image = icon;
        Icon_obj.texture = icon;
    }

    public void SetHead(string name)
    {
        if (Name_obj == null)
        {
            Name_obj = transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        }
        if (name == null)
        {
            name = "无名氏";
        }
        Name_str = name;
        Name_obj.text = name;
    }

    public void SetHead(Texture2D icon, string name)
    {
        SetHead(icon);
        SetHead(name);
    }

    public void SetHead(string icon, string name)
    {
        // The string is passed to WebTools.GetHeadTexture; a null result falls back to the default
        // texture through the Texture2D overload.
        SetHead(WebTools.GetHeadTexture(icon));
        SetHead(name);
    }

    public void SetSelfHead()
    {
        // Fills the widget from the current user's portrait and login username.
        SetHead(WebTools.UserPortrait, Data.loginData.data.username);
    }
}
