using System;

/// <summary>
/// Runs once in Awake: the label or text mesh text is taken as a lookup key, replaced by its
/// localized string, and then this component removes itself.
/// </summary>
[UnityEngine.AddComponentMenu("Localization/Localized Label")]
public class LocalizedLabel : UnityEngine.MonoBehaviour
{
//// <summary>
//// Sets localized text to a UILabel
//// </summary>
	
	#region public members
	public bool		setUpperCase;
	#endregion /public members

    #region mb methods
    private void
    Awake()
    {
        // ugly hack for labels
        UILabel ourUILabel = GetComponent<UILabel>();
        if(ourUILabel != null)
            ourUILabel.text = setUpperCase ? 
            	LocalizationService.GetString(ourUILabel.text).ToUpper() : LocalizationService.GetString(ourUILabel.text);

        // ugly hack for 3d textMesh(note those labels are not covered by dynamic labels) 
        UnityEngine.TextMesh ourTextMesh = GetComponent<UnityEngine.TextMesh>();
        if (ourTextMesh != null)
            ourTextMesh.text = setUpperCase ? 
            	LocalizationService.GetString(ourTextMesh.text).ToUpper() : LocalizationService.GetString(ourTextMesh.text);

        // DestroyImmediate can throw in some contexts, so the deferred Destroy is used as a
        // fallback.
        try 
	        { UnityEngine.Object.DestroyImmediate(this);} 
	    catch	
		    { UnityEngine.Object.Destroy(this);}
    }
    #endregion /mb methods
}
