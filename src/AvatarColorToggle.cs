/*
 * Applies one color or material choice to the avatar when its UIToggle turns on, and
 * ActivateColorToggle selects the matching toggle from outside data. Hair colors use the button's
 * defaultColor, while glasses materials and eye colors use the digit that starts the object's
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarColorToggle : MonoBehaviour 
{
    public enum ColorToggle
    {
        HairColor,
        GlassesMaterial,
        EyesColor
    };
    
    public ColorToggle materialToggle;
    
    private UIToggle        colorToggle;
    private CharacterAvatar _avatar;
    private float colorTolerance = 0.05f;

    #region properties
    
    CharacterAvatar avatar
    {
        get { if (_avatar == null) _avatar = GameObject.FindWithTag("Avatar").GetComponent<CharacterAvatar>();  return _avatar; }
        set { _avatar = value; }
    }
    
    #endregion properties
    
    #region methods
    void Awake()
    {
        if (colorToggle == null)
            colorToggle = this.GetComponent<UIToggle>();

        // One toggle of the group always stays selected.
        colorToggle.optionCanBeNone = false;
        
        List<EventDelegate> onChange_eventsList = new List<EventDelegate>();
        
        // Change handlers are added only if none are set, but the click sound is always added.
        if (colorToggle.onChange.Count == 0)
        {
            onChange_eventsList.Add(new EventDelegate(SetHairColor));
            colorToggle.onChange.AddRange(onChange_eventsList);
        }

        List<EventDelegate> onClick_eventsList = new List<EventDelegate>();
        onClick_eventsList.Add(new EventDelegate(PlayUISound));
        GetComponent<UIButton>().onClick.AddRange(onClick_eventsList);
    }

    public void SetHairColor()
    {
        if (colorToggle.value)
        { 
            switch(materialToggle)
            {
                case ColorToggle.HairColor:
                    avatar.hairColor = GetComponent<UIButton>().defaultColor;
                break;
                    
                case ColorToggle.GlassesMaterial:
                    avatar.glassesMaterialIndex = int.Parse(name.Substring(0, 1));
                break;
            }
            
            if (materialToggle == ColorToggle.EyesColor)
                avatar.eyesColorIndex = int.Parse(name.Substring(0, 1));
        }
    }
    
    /// <summary>
    /// args[0] names the ColorToggle kind, and args[1] is either a color string for Utils.ToColor
    /// or, when that throws, an integer index. Other kinds are ignored.
    /// </summary>
    void ActivateColorToggle(object[] args)
    {
        ColorToggle ct = (ColorToggle)System.Enum.Parse(typeof(ColorToggle), args[0] as string);

        if (materialToggle == ct)
        {
            string id = args[1].ToString();
            
            int index = -1;
            
            bool errFormat = false;
            Color c = Color.white;
            
            try
            {
                c = Utils.ToColor(id);
            }
            catch
            {
                errFormat = true;
            }
            
            if (errFormat)
            {
                // A string that is neither a color nor an integer throws here.
                index = int.Parse(id);
            }
            else
            {
                Color col = GetComponent<UIButton>().defaultColor;
                // These are absolute channel differences. All three must be
                // under 0.05; alpha is ignored.
                float rDiff = Mathf.Abs(col.r - c.r);
                float gDiff = Mathf.Abs(col.g - c.g);
                float bDiff = Mathf.Abs(col.b - c.b);
                
                // Example: defaultColor (0.50, 0.20, 0.10) against parsed (0.53, 0.22, 0.10) gives
                // differences 0.03, 0.02 and 0, so the toggle turns on; a gap of 0.06 in any
                // channel returns without changes.
                if (rDiff < colorTolerance 
                 && gDiff < colorTolerance
                 && bDiff < colorTolerance)
                {
                    colorToggle.value = true;
                }
                else
                    return;
            }

            if (colorToggle == null)
              colorToggle = GetComponent<UIToggle>();
                    
            // On the index path, id 3 selects a toggle whose name starts with 3; after a color
            // match, index stays -1.
            if (index == int.Parse(name.Substring(0, 1)))
                colorToggle.value = true;

        }
    }
    
    private void PlayUISound()
    {
        Audio.manager.PlaySFX("sfx_ui_button");
    }

    #endregion methods
}
