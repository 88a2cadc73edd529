using System;
using System.Text.RegularExpressions;

using UnityEngine;

/// <summary>
/// Also runs in the editor, so wrapping can be seen without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class WrapTextMesh : MonoBehaviour
{
    private TextMesh textObject;
    
    public int maxLineChars = 35;
    
    public Color color
    {
        get
        {
            if (textObject == null)
                return Color.clear;
            return textObject.color;
        }
        
        set
        {
            if (textObject == null)
                return;
            
            textObject.color = value;
        }
    }
    
    public string text
    {
        get
        {
            if (textObject == null)
                return string.Empty;
            
            return textObject.text;
        }
    }
    
    void Awake()
    {
        textObject = GetComponent<TextMesh>();
        
        if (textObject == null)
        {
            // DestroyImmediate does not stop Awake, so UpdateText still runs here with a null
            // textObject.
            DestroyImmediate(this);
        }
            
        UpdateText();
    }
    
    public void UpdateText(string newText, Color newColor)
    {
        color = newColor;
        UpdateText(newText);
    }
    
    public void UpdateText(string newText)
    {
        (textObject ?? (textObject = GetComponentInChildren<TextMesh>())).text = newText;
        UpdateText(); 
    }
    
    public void UpdateText()
    {
        // Step 1 - divide by row
        string[] rows = textObject.text.Split(new string[] { "$NL$" }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < rows.Length; i++)
        {
            UpdateRow(ref rows[i]);
        }

        textObject.text = string.Join("\n", rows);
    }
    
    private void UpdateRow(ref string row)
    {
        int currentRowLenght = 0;

        string[] wordsInRow;
                
        // Chinese has no spaces between words, so each character is treated as a word and can
        // wrap.
        if (Application.systemLanguage.ToString().ToLower() == "chinese")
        {
            char[] charArray = row.ToCharArray();

            wordsInRow = new string[charArray.Length];
            
            for (int i = 0; i < charArray.Length; i++)
                wordsInRow[i] = string.Empty + charArray[i];
        }
        else
            wordsInRow = Regex.Split(row, @"[\s]+");

        // Step 2 - check lenght of words 
        for (int i = 0; i < wordsInRow.Length; i++)
        {   
            string trimmedWord = wordsInRow[i].Trim();

            // The first word is kept untrimmed and does not count toward the line length.
            if (i == 0) // this is the first word in the sentence
                row = wordsInRow[0];
            else
            {
                // Example: with maxLineChars 35, a 34-character count plus a 4-letter word gives
                // 39, so the word starts a new line.
                currentRowLenght += trimmedWord.Length + 1; // 1 for the char added bellow
                
                if (currentRowLenght <= maxLineChars)
                    row = row + " " + trimmedWord;
                else
                {
                    // The count resets to 0, not to the length of the wrapped word, so the new
                    // line may run past the limit.
                    currentRowLenght = 0;
                    row = row + "\n" + trimmedWord;
                }
            }
        }
    }
}
