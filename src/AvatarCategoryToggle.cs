/*
 * Shows a customization category's asset tab for the avatar's current gender while its toggle is
 * selected. For eye or face categories it also tilts and lifts any worn glasses out of the way
 * while selected. Awake wires ToggleTabVisibility to the toggle's change event, and Start sets the
 * category icon for the current gender.
 */
using System;
using UnityEngine;

public class AvatarCategoryToggle : MonoBehaviour
{
    public GameObject       maleAssetTab;
    public GameObject       femaleAssetTab;
    public GameObject       maleCatIcon;
    public GameObject       femaleCatIcon;
    public UISprite         assetLoading;
    
    private UIToggle            categoryToggle;
    private CharacterAvatar   _avatar;
    
    #region properties
    
    CharacterAvatar avatar
    {
        get { if (_avatar == null) _avatar = GameObject.FindWithTag("Avatar").GetComponent<CharacterAvatar>();  return _avatar; }
        set { _avatar = value; }
    }
    
    /// <summary>
    /// Any gender other than Male counts as female in the tab and icon choices.
    /// </summary>
    public bool avIsMale { get { return avatar.gender == CharacterAvatar.Gender.Male; } }
    
    #endregion properties
    
    #region methods
    void Awake()
    {
        if (categoryToggle == null)
            categoryToggle = this.GetComponent<UIToggle>();
        
        System.Collections.Generic.List<EventDelegate> onChange_eventsList = new System.Collections.Generic.List<EventDelegate>();
        onChange_eventsList.Add(new EventDelegate(ToggleTabVisibility));
        categoryToggle.onChange.AddRange(onChange_eventsList);

    }

    void Start()
    {
        if (maleCatIcon != null)
            maleCatIcon.SetActive(avIsMale);
        
        if (femaleCatIcon != null)
            femaleCatIcon.SetActive(!avIsMale);
    }

    public void ToggleTabVisibility()
    {
        // HAC(K)THON
        // assumes name has been set to face or eyes
        if (name.ToLower().Contains("eye") || name.ToLower().Contains("face"))
        {
            if (avatar.glassesInstance != null)
            {
                // When selected, the glasses turn to 45 degrees about X and rise 0.25 locally over
                // 0.75 seconds; when deselected, they return to zero rotation and height.
                float rotX = categoryToggle.value ? 45 : 0;
                float time = 0.75f;
                float posY = categoryToggle.value ? 0.25f : 0.00f;
                
                iTween.RotateTo(avatar.glassesInstance, iTween.Hash(
                    "rotation", Vector3.left * rotX,
                    "islocal", true,
                    "time", time
                ));
                
                iTween.MoveTo(avatar.glassesInstance, iTween.Hash(
                    "position", Vector3.up * posY,
                    "islocal", true,
                    "time", time
                ));
            }
        }
        
        // hide "assets" tab if cannot be slided back to position
        
        // HACK THORN (extreme)
        // OH things is small when eyes are selected :P
        // bugfix for togglin' this is in here
        if (maleAssetTab != null && femaleAssetTab != null)
        {
            // One object in both slots marks a tab shared by both genders. It follows the toggle
            // alone, and the female branch is skipped so it does not hide that same tab for male
            // avatars.
            bool isEyes = femaleAssetTab.GetInstanceID() == maleAssetTab.GetInstanceID();

            maleAssetTab.SetActive(categoryToggle.value && (avIsMale || isEyes));
            if (!isEyes)
                femaleAssetTab.SetActive(categoryToggle.value && !avIsMale);
        }

    }

    #endregion methods
}
