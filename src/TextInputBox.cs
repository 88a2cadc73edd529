using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class TextInputBox : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty delegate, so raising the event needs no null check.
    /// </summary>
    public event System.Action<string>    OnTextInputCompleted = delegate(string text) { };

    public int      maxLenght         = -1;
    public string   stripOnRegexMatch = string.Empty;
    public float    maxWidth;
	
	/// <summary>
	/// The single box being edited; a box that loses it ends its edit.
	/// </summary>
	private static TextInputBox activeInputBox = null;
    
    public TextMesh textField;
	
    private bool    editing;
    private bool    downState;
    private string  _text = string.Empty;
    private Transform cacheT;

	private Vector3 initialScale;
    
    public string text { get { return _text; } }


    void Awake()
    {
        if (textField == null)
        {
            if ((textField = GetComponentInChildren<TextMesh>()) == null)
            {
                DestroyImmediate(this);
                return;
            }
        }

        _text = textField.text;
        initialScale = textField.transform.localScale;
    }

    void Update()
    {
        // The press is forgotten once no finger or mouse button is down, so a tap must start and
        // end on this box to open editing.
        if (Input.touches.Length == 0 && !Input.GetMouseButton(0))
            downState = false;
        
	    if (!editing)
	            return;
    
        // The caret blinks with a two-second period: it shows for the first second of each period
        // and is hidden for the second.
        textField.text = _text + ((Time.time % 2) < 1 ? "|" : string.Empty);
    }
    
    public IEnumerator UpdateText()
    {
        editing = true;
        activeInputBox = this;
        
        // Polls until the keyboard reports done, is hidden, or is gone, or another box takes it.
        // One frame is yielded per pass.
        while (activeInputBox == this && TextInputManager.keyboard != null && !TextInputManager.keyboard.done && TouchScreenKeyboard.visible)
        {
            // A match is removed from the keyboard's own text, so the user sees the stripped text
            // as well.
            if (!string.IsNullOrEmpty(stripOnRegexMatch) 
        	    && Regex.IsMatch(TextInputManager.keyboard.text, stripOnRegexMatch))
        		TextInputManager.keyboard.text = Regex.Replace(TextInputManager.keyboard.text, stripOnRegexMatch, string.Empty);
				_text = TextInputManager.keyboard.text;
            	
            yield return new WaitForEndOfFrame();
        }        
        
        Debug.Log("_test: " + _text);
        textField.text = _text;
		
	    // Raised once per edit session, before editing is cleared.
	    OnTextInputCompleted(_text);
        
	    editing = false;
    }
    
    public void Select()
    {
        TextInputManager.GetInput(this);
    }

    void MouseDown()
    {
        downState = true;
    }
    
    void MouseUp()
    {
        // A new session starts only after a matching press, and never while one is already
        // running.
        if (editing || !downState)
            return;
        
        downState = false;
        Select();
    }
}
