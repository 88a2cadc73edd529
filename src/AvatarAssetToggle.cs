/*
 * Drives one avatar customization toggle. When its UIToggle changes, it writes its assetIndex, or
 * -1 when switched off, into the matching part index on the CharacterAvatar found by the Avatar
 * tag, then refreshes colors and spawns a star effect. ActivateToggle switches the toggle on from
 * an asset type name and index. SetGender runs a spinning gender change that resets parts and
 * broadcasts GenderUpdateAvatarPart to every asset widget, so each selected, gender-compatible
 * toggle reapplies its part. The gendering flag suppresses star effects during that replay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarAssetToggle : MonoBehaviour 
{
    /// <summary>
    /// Index written into the avatar when this toggle is on; for Skin it is cast to
    /// CharacterAvatar.Skin.
    /// </summary>
    public int            assetIndex = -1;
    public bool           toggleCanBeNone = true;
    public AssetGender    assetGender = AssetGender.Unisex;
    public AssetType      assetType = AssetType.Head;
    public GameObject     genderIconPro;
    public GameObject     genderIconCon;
    public UIGrid         colorsGrid;
    public UISprite       assetLoadingUIS;

    private UIToggle              assetToggle;
    private UIButton              assetButton;
    private CharacterAvatar       _avatar;
    private bool                  gendering;
    private GameObject            starPSPrefab;
    private UICamera              uicam;
    private ParticleSystem        tornadoPS;
    private TrailRenderer         trailrRndr;
    /// <summary>
    /// SetPart and SetGender do nothing while this is false.
    /// </summary>
    private bool                  avLoaded = true;

    public enum AssetGender
    {
        Male,
        Female,
        Unisex
    };

    public enum AssetType
    {
        Gender,
        Head,
        Body,
        Legs,
        Hair,
        Eyes,
        Nose,
        Mouth,
        Glasses,
        Skin
    };

    #region properties

    CharacterAvatar avatar
    {
        // The avatar is looked up by the Avatar tag on first use and then cached.
        get { if (_avatar == null) _avatar = GameObject.FindWithTag("Avatar").GetComponent<CharacterAvatar>();  return _avatar; }
        set { _avatar = value; }
    }

    /// <summary>
    /// An asset matches only its own gender or Unisex, and Unisex matches either.
    /// </summary>
    bool isGenderCompatible
    {
        get{
            return (avatar.gender == CharacterAvatar.Gender.Male && (assetGender == AssetGender.Male || assetGender == AssetGender.Unisex)) || 
                  (avatar.gender == CharacterAvatar.Gender.Female && (assetGender == AssetGender.Female || assetGender == AssetGender.Unisex));
        }
    }

    #endregion properties

    #region methods
    
    #region MB methods

    void Awake()
    {
        // Loaded once per toggle and spawned on each visible part change.
        starPSPrefab = Resources.Load("runtime-prefab/AV-Custom-Particles") as GameObject;

        if (assetToggle == null)
            assetToggle = this.GetComponent<UIToggle>();

        if (assetButton == null)
            assetButton = GetComponent<UIButton>();
        
        // A female hair toggle may never be switched off by its group, whatever toggleCanBeNone
        // says.
        assetToggle.optionCanBeNone = assetGender == AssetGender.Female && assetType == AssetType.Hair ? false : toggleCanBeNone;

    }

    void Start()
    {
        List<EventDelegate> onChange_eventsList = new List<EventDelegate>();

        // Handlers are added only when none were set up on the toggle, so existing wiring is not
        // doubled.
        if (assetToggle.onChange.Count == 0)
        {
            onChange_eventsList.Add(new EventDelegate(SetAvatarPart));
            assetToggle.onChange.AddRange(onChange_eventsList);
        }
        
        // its the color change for hair accessories
        if (assetType == AssetType.Hair && assetButton.onClick.Count == 0)
        {
            List<EventDelegate> onClick_eventsList = new List<EventDelegate>();
            onClick_eventsList.Add(new EventDelegate(HairAccessoryColorChange));
            assetButton.onClick.AddRange(onClick_eventsList);
        }
        else
        {
            // Every button other than a hair one with no click handlers gets the click sound,
            // including hair buttons that already had handlers.
            List<EventDelegate> onClick_eventsList = new List<EventDelegate>();
            onClick_eventsList.Add(new EventDelegate(PlayUISound));
            assetButton.onClick.AddRange(onClick_eventsList);
        }
    }

    #endregion MB methods

    /// <summary>
    /// args[0] is an AssetType name and args[1] anything whose text parses as an int. The toggle is
    /// only switched on here, except that Head indexes 0 or 1 and negative Hair or Glasses indexes
    /// switch it off. Nothing happens for another asset type or an incompatible gender.
    /// </summary>
    void ActivateToggle(object[] args)
    {
        AssetType at = (AssetType)System.Enum.Parse(typeof(AssetType), args[0] as string);
        int index = int.Parse(args[1].ToString());
        
        if (assetToggle == null)
            assetToggle = this.GetComponent<UIToggle>();
            
        if (assetType == at && isGenderCompatible)
        {
            switch (at)
            {
                case AssetType.Gender:
                    // Index 0 means male and 1 female; for example, index 1 turns on only the
                    // Female-gender toggle.
                    if ((index == 0 && assetGender == AssetGender.Male) || (index == 1 && assetGender == AssetGender.Female))
                    {
                        assetToggle.value = true;
                        ToggleTabIcon();
                    }
                break;

                case AssetType.Skin:
                    
                    if (assetIndex == index)
                        assetToggle.value = true;

                break;

                case AssetType.Body:
                    
                    if (assetIndex == index)
                        assetToggle.value = true;

                break;

                case AssetType.Legs:
                    
                    if (assetIndex == index)
                        assetToggle.value = true;

                break;

                case AssetType.Head:
                    // We use 0 and 1 as contextless keywords to fo show face/body change
                    // 2 as default and greater to show asset selection
                    if (index <= 1)
                    {
                        assetToggle.value = false;
                    }
                    else
                    {
                        if (assetIndex == index)
                            assetToggle.value = true;
                    }

                break;

                case AssetType.Hair:

                    // A negative index means no hair, switching this toggle off.
                    if (index < 0) 
                        assetToggle.value = false;
                    else
                    {
                        if (assetIndex == index)
                            assetToggle.value = true;
                    }

                break;

                case AssetType.Eyes:
 
                    if (assetIndex == index)
                        assetToggle.value = true;

                break;

                
                case AssetType.Nose:

                    if (assetIndex == index)
                        assetToggle.value = true;

                break;

                case AssetType.Mouth:

                    if (assetIndex == index)
                        assetToggle.value = true;

                break;

                case AssetType.Glasses:

                    if (index < 0) 
                        assetToggle.value = false;
                    else
                    {
                        if (assetIndex == index)
                            assetToggle.value = true;
                    }

                break;
            }
        }
    }

    /// <summary>
    /// Does nothing when the toggle is off, leaving the icons as they were.
    /// </summary>
    public void ToggleTabIcon()
    {
        if (assetToggle.value)
        {
            genderIconPro.SetActive(true);
            genderIconCon.SetActive(false);
        }
    }

    // announces that the chracter has changed and now we need to do an refresh
    public void AvatarIsLoaded()
    {
        avLoaded = true;
    }
    
    // revert to initialize state
    public void ResetAvatar()
    {
        // Legs, eyes, nose, mouth and skin are left untouched.
        avatar.hairIndex = -1;
        avatar.headIndex = -1;
        avatar.bodyIndex = -1;
        avatar.glassesIndex = -1;
    }
    
    public void ResetAvatarPart()
    {
        SetPart(-1);
    }
    
    /// <summary>
    /// Ignored while AvatarCustomizationCtrl is initializing, so toggles set during setup do not
    /// write parts.
    /// </summary>
    public void SetAvatarPart()
    {
        if (!AvatarCustomizationCtrl.instance.isInitializing)
            SetPart(assetIndex);
    }

    public void SetPart(int index)
    {
        if (!avLoaded)
            return;

        // A switched-off toggle clears its part: for example, turning off hair with assetIndex 4
        // writes hairIndex -1.
        index = assetToggle.value ? index : -1;

        Vector3 psPos = Vector3.zero;

        switch (assetType)
        {
            case AssetType.Head:
                avatar.headIndex = index;
                // The star effect spawns at the center of the part's first renderer bounds.
                psPos = avatar.head[0].bounds.center;
            break;
            
            case AssetType.Body:    
                avatar.bodyIndex = index;
                psPos = avatar.body[0].bounds.center;
            break;
            
            case AssetType.Legs:    
                avatar.legsIndex = index;
                psPos = avatar.legs[0].bounds.center;
            break;

            case AssetType.Hair:
                avatar.hairIndex = index;
                
                // something must be wrong with logic in CharacterController...(addHair)
                // in order for it to work we need to subtract 1 from current accesory index
                // when I select new hair (different hair)
                // BAD HACK
              
                if (assetToggle.value)
                    avatar.hairAccessoryColor--;
                    
                // Hair and glasses may have no instance after the change, and then the effect
                // position falls back to the origin.
                psPos = (avatar.hairInstance != null) ? 
                            avatar.hairInstance.GetComponentInChildren<Renderer>().bounds.center : Vector3.zero;
            break;

            case AssetType.Eyes:
                avatar.eyesIndex = index;
                psPos = avatar.eyes[0].bounds.center;
            break;
            
            case AssetType.Nose:
                avatar.noseIndex = index;
                psPos = avatar.nose[0].bounds.center;
            break;

            case AssetType.Mouth:
                avatar.mouthIndex = index;
                psPos = avatar.mouth[0].bounds.center;
            break;

            case AssetType.Glasses:
                avatar.glassesIndex = index;
                    
                psPos = (avatar.glassesInstance != null) ? 
                            avatar.glassesInstance.GetComponentInChildren<Renderer>().bounds.center : Vector3.zero;
            break;
        }

        // Hair, glasses and eyes have color or material choices, so SetHairColor handlers under
        // the grandparent, such as AvatarColorToggle, reapply the selected one to the new part.
        if (assetType == AssetType.Hair
         || assetType == AssetType.Glasses
         || assetType == AssetType.Eyes)
            transform.parent.parent.BroadcastMessage("SetHairColor", SendMessageOptions.DontRequireReceiver);
    
        // No stars are spawned while a gender change replays the parts.
        if (assetToggle.value && !gendering)
        {
            Transform starPSObject = (Instantiate(starPSPrefab) as GameObject).transform;
            starPSObject.position = psPos;
            starPSObject.localScale = Vector3.one;
            
            // offset star ps for hair or glasses
            if (assetType == AssetType.Hair || assetType == AssetType.Glasses)
            {
                Vector3 offset = starPSObject.position;
                // The z is set outright to -0.5, while y is raised by 0.12 from the part's center.
                offset.z = -0.5f;
                offset.y += 0.12f;
                starPSObject.position = offset;
            }
            
            starPSObject.localRotation = Quaternion.identity;
        }
    }
    
    /// <summary>
    /// Replays this toggle's selection after a gender change. Gender tab toggles, off toggles and
    /// assets not matching the new gender are skipped, and for them only gendering is cleared.
    /// </summary>
    public void UpdateAvatarPart()
    {
        if (!transform.parent.name.ToLower().Contains("gender")
         &&  assetToggle.value 
         &&  isGenderCompatible)
        {
            StartCoroutine(UpdateAvatarPartCoroutine());
        }
        else
            gendering = false;
    }
    
    public void GenderUpdateAvatarPart()
    {
        // Set before the replay so SetPart skips its star effect; UpdateAvatarPartCoroutine or
        // UpdateAvatarPart clears it.
        gendering = true;
        UpdateAvatarPart();
    }
    
    /// <summary>
    /// Everything before the yield runs inside StartCoroutine, so the part is applied and gendering
    /// cleared before UpdateAvatarPart returns.
    /// </summary>
    private IEnumerator UpdateAvatarPartCoroutine()
    {
        if (assetType == AssetType.Skin)
            SetSkin();
        else
            SetAvatarPart();
        gendering = false;

        yield return null;
    }

    public void SetGender()
    {
        // be REALLY CAREFULL not to call this method from spots where it can rise multiple times
        if (AvatarCustomizationCtrl.instance.isInitializing || !avLoaded || !assetToggle.value)
            return;
            
        // The gender comes from the object name: any name containing female picks Female, and
        // every other name picks Male.
        CharacterAvatar.Gender avgender = name.ToLower().Contains("female") ? CharacterAvatar.Gender.Female : CharacterAvatar.Gender.Male;
        
        avatar.SetGender(avgender);
        ToggleTabIcon();

        StopCoroutine(UpdateAvatar());
        StartCoroutine(UpdateAvatar());
    }

    /// <summary>
    /// Runs the gender change over several frames: a 1.5 second spin, one frame per asset widget
    /// while parts are reset and replayed, then the restore of input and colliders.
    /// </summary>
    private IEnumerator UpdateAvatar()
    {
        Audio.manager.PlaySFX("sfx_avatar_gender");
        
        if (trailrRndr == null) 
            trailrRndr = avatar.GetComponentInChildren<TrailRenderer>();
        
        trailrRndr.enabled = true;

        if (uicam == null) 
            uicam = GameObject.FindWithTag("MainCamera").GetComponent<UICamera>();
        
        // UI input stays off until PleaseTornadoStop, reached when the spin tween completes and,
        // when a tornado particle system exists, again half a second after the replay.
        uicam.useMouse = uicam.useTouch = uicam.useKeyboard = false;

        float genderChangeTime = 1.50f;

        if (tornadoPS == null)
            tornadoPS = avatar.transform.parent.GetComponentInChildren<ParticleSystem>();
            
        if (tornadoPS != null)
        {
            tornadoPS.Stop();
            tornadoPS.Play();
        }

        float zRot = 180.0f;
        // Example: facing 90 degrees gives angleDiff 90, so the spin is 2.25 turns (or -1.75
        // turns the other way); the extra quarter turn makes the avatar end at 180.
        float angleDiff = zRot - avatar.transform.rotation.eulerAngles.y;

        // Random.Range(-1, 2) returns -1, 0 or 1, and Mathf.Sign maps 0 to 1, so the two extra
        // turns go the positive way in two of three cases.
        iTween.RotateBy(avatar.gameObject, iTween.Hash(
            "amount", Vector3.up * (Mathf.Sign(Random.Range(-1, 2)) * 2.0f + (angleDiff / 360.0f)),  // overspin @ n.n2 per added circle
            "time", genderChangeTime, 
            "oncompletetarget", gameObject,
            "oncomplete", "PleaseTornadoStop",
            "easetype", iTween.EaseType.easeOutCirc));
        
        // Colliders under the parent stay off during the replay so the gender toggles cannot be
        // hit again mid-change.
        BoxCollider[] genderToggleCols = transform.parent.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider col in genderToggleCols)
            col.enabled = false;
        
        if (assetLoadingUIS != null)
        {
            assetLoadingUIS.alpha = 0;
            assetLoadingUIS.alpha = 1;
        }
        
        // Hair, head, body and glasses go back to -1 before each widget reapplies its own
        // selection.
        ResetAvatar(); //reset to head

        foreach (Transform assetWidget in transform.parent.parent)
        {
            bool hidden = false;
            
            // BroadcastMessage skips inactive objects, so hidden widgets are shown just for their
            // broadcast and hidden again after.
            if (!assetWidget.gameObject.activeSelf)
            {
                hidden = true;
                assetWidget.gameObject.SetActive(true);
            }

            assetWidget.BroadcastMessage("GenderUpdateAvatarPart", SendMessageOptions.DontRequireReceiver);
            // One frame passes per widget before the next.
            yield return true;
            
            if (hidden)
                assetWidget.gameObject.SetActive(false);
        }
        
        if (assetLoadingUIS != null)
            assetLoadingUIS.alpha = 0;
            
        foreach (BoxCollider col in genderToggleCols)
            col.enabled = true;
        
        if (tornadoPS != null)
        {
            yield return new WaitForSeconds(0.5f);
            PleaseTornadoStop();
        }
        
        gendering = false;
    }
    
    private void PleaseTornadoStop()
    {
        trailrRndr.enabled = false;
        uicam.useKeyboard = uicam.useTouch = uicam.useMouse = true;
    }

    public void SetSkin()
    {
        // Skin applies only when the toggle is on; assetIndex is cast straight to the Skin value.
        if (assetToggle.value)
            avatar.SetSkin((CharacterAvatar.Skin)assetIndex);
    }

    // HAC(K)THON
    private void HairAccessoryColorChange()
    {
        // be CAREFULL to check if the current changed hair asset (accessories) is active
        if (avatar.hairIndex == assetIndex)
            avatar.hairAccessoryColor++;
    }
    
    // only UI ...no need to check the boolean state
    private void PlayUISound()
    {
        Audio.manager.PlaySFX("sfx_ui_button");
    }
    
    #endregion methods
}
