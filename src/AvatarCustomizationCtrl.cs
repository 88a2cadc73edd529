/*
 * Drives the avatar customization screen. At start it loads the saved "default" avatar or builds a
 * new one, then pushes the avatar's current choices to the toggle widgets through broadcast
 * messages. UpdateAvatarCard filters what is typed into the name field and copies it onto the
 * avatar. SaveAvatar checks that name, stores the avatar as "default" and then opens the store on
 * first creation or the main screen otherwise; a blank name shows a popup instead. isInitializing
 * stays true until the toggles have been set.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class AvatarCustomizationCtrl : MonoBehaviour
{
    public bool isInitializing;

    public UIInput avatarNameUII;
    public GameObject assetsContainer;
    public GameObject[] assetsWidgets;
    public UIRoot uiRoot;
    public UIPopUpHandler invalidAvatarName;
    public AudioClip gameBGM;

    CharacterAvatar _avatar;
    /// <summary>
    /// Found by the "Avatar" tag on first read and cached after that, so Awake can use it before
    /// Start runs.
    /// </summary>
    CharacterAvatar avatar
    {
        get
        {
            if (_avatar == null)
            {
                _avatar = GameObject.FindWithTag("Avatar").GetComponent<CharacterAvatar>();
            }
            return _avatar;
        }
        set
        {
            _avatar = value;
        }
    }

    // Singleton
    public static AvatarCustomizationCtrl instance = null;

    void Awake()
    {
        // The static reference points at the most recently awakened controller and is cleared in
        // OnDestroy.
        instance = this;

        isInitializing = true;

        Animator anim = avatar.GetComponentInChildren<Animator>();
        anim.SetBool("isAvCustomization", true);
        anim.Play("idle_creation");
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // Music loop
        Audio.manager.PlayMusic("Nokia_Music_Loop", true);

        // When no default avatar is saved, a fresh one is created with its skirt renderers hidden.
        if (CharacterAvatar.defaultPresent)
        {
            avatar.LoadAvatar("default");
        }
        else
        {
            avatar.CreateDefault();
            foreach (Renderer renderer in avatar.skirt)
                renderer.enabled = false;
        }

        UpdateTogglesAvatarData();
    }

    /// <summary>
    /// Raises the level was loaded event.
    /// </summary>
    /// <param name="i">The index.</param>
    void OnLevelWasLoaded(int i)
    {
        Audio.manager.PlayMusic(gameBGM, true);
    }

    /// <summary>
    /// Each message carries a type name and a value. Gender and skin are reduced to 0 or 1, hair
    /// color is sent as a string from Utils.FormatString, and the other color toggles receive plain
    /// indices.
    /// </summary>
    void UpdateTogglesAvatarData()
    {
        // Activate all the widgets so they can be initialized
        foreach (GameObject widget in assetsWidgets)
        {
            widget.gameObject.SetActive(true);
        }

        // Activate toggles on init
        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Gender.ToString(), (int)avatar.gender == 0 ? 0 : 1 },
            SendMessageOptions.DontRequireReceiver);
        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Skin.ToString(), (int)avatar.skin == 0 ? 0 : 1},
            SendMessageOptions.DontRequireReceiver);

        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Hair.ToString(), avatar.hairIndex},
            SendMessageOptions.DontRequireReceiver);
        assetsContainer.BroadcastMessage("ActivateColorToggle", new object[]
            {AvatarColorToggle.ColorToggle.HairColor.ToString(), Utils.FormatString(avatar.hairColor)},
            SendMessageOptions.DontRequireReceiver);

        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Body.ToString(), avatar.bodyIndex},
            SendMessageOptions.DontRequireReceiver);
        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Legs.ToString(), avatar.legsIndex},
            SendMessageOptions.DontRequireReceiver);

        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Head.ToString(), avatar.headIndex},
            SendMessageOptions.DontRequireReceiver);
        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Eyes.ToString(), avatar.eyesIndex},
            SendMessageOptions.DontRequireReceiver);
        assetsContainer.BroadcastMessage("ActivateColorToggle", new object[]
            {AvatarColorToggle.ColorToggle.EyesColor.ToString(), avatar.eyesColorIndex},
            SendMessageOptions.DontRequireReceiver);

        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Nose.ToString(), avatar.noseIndex},
            SendMessageOptions.DontRequireReceiver);

        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Mouth.ToString(), avatar.mouthIndex},
            SendMessageOptions.DontRequireReceiver);

        assetsContainer.BroadcastMessage("ActivateToggle", new object[]
            {AvatarAssetToggle.AssetType.Glasses.ToString(), avatar.glassesIndex},
            SendMessageOptions.DontRequireReceiver);
        assetsContainer.BroadcastMessage("ActivateColorToggle", new object[]
            {AvatarColorToggle.ColorToggle.GlassesMaterial.ToString(), avatar.glassesMaterialIndex},
            SendMessageOptions.DontRequireReceiver);



        // Update nickname
        avatarNameUII.value = avatar.username;

        // Hide except active panels
        for (int i = 1; i < assetsWidgets.Length; i++)
        {
            // The loop starts at index 1, so only the first widget panel stays visible after
            // setup.
            assetsWidgets[i].gameObject.SetActive(false);
        }

        // Prevent ctrl re-update
        isInitializing = false;

    }

    public void SaveAvatar()
    {
        if (ValidateUserName(avatar.username))
        {
            // This is read before saving so the next scene depends on whether a default existed
            // when Save was pressed. The achievement is granted only when an existing default is
            // edited.
            bool creatingNewDefault = !CharacterAvatar.defaultPresent;

            if (CharacterAvatar.defaultPresent)
            {
                UserDataSync.syncAgent.GrantAchievement(AchievementsV0.TimeForChanges);
            }
            avatar.SaveAvatar("default");
            
            if(creatingNewDefault)
                SceneLoader.instance.LoadStore();
            else
                SceneLoader.instance.LoadMainScreen();
        }
        else if (uiRoot != null && invalidAvatarName != null)
        {
            // The popup is parented under the UI root and reset to local identity, so it appears
            // centred at normal size.
            Transform popup = (Instantiate(invalidAvatarName) as UIPopUpHandler).transform;

            // Player UI component as a parent
            popup.parent = uiRoot.transform;
            popup.localPosition = Vector3.zero;
            popup.localScale = Vector3.one;
            popup.localRotation = Quaternion.identity;
        }
    }

    public void UpdateAvatarCard()
    {
        // First step of validation: remove invalid chars
        avatarNameUII.value = Regex.Replace(avatarNameUII.value, "[^a-zA-Z0-9\\s]", string.Empty);

        // Second step of validation: trim right whites if we have a non matching patter (this enables writting with whites)
        if (Regex.Matches(avatarNameUII.value, @"\s+").Count < 2) // Find only one streak of blanks
            avatarNameUII.value = Regex.Replace(avatarNameUII.value, @"\s+", " ");
        else
        {
            // Two or more whitespace runs: the first word is kept, followed by one space and the
            // rest with all whitespace removed. For example, "Ann Marie Lee" becomes "Ann
            // MarieLee", and "John Doe " becomes "John Doe". With fewer runs, each run is
            // collapsed to one space.
            Match match = Regex.Match(avatarNameUII.value, @"(\S+)\s+(.*)");
            avatarNameUII.value = match.Groups[1].Value + " " + Regex.Replace(match.Groups[2].Value, @"\s+", string.Empty); 
        }
            
        avatar.username = avatarNameUII.value;
    }

    bool ValidateUserName(string nickname)
    {
        // A name made only of whitespace counts as invalid.
        return !string.IsNullOrEmpty(nickname.Trim());
    }
}
