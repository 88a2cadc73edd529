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
            DestroyImmediate(this);
            return;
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
        string separator = " ";
                
        // Chinese has no spaces between words, so each character is treated as a word and can
        // wrap, joined with no space.
        if (Application.systemLanguage.ToString().ToLower() == "chinese")
        {
            separator = string.Empty;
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

            // The first word is kept untrimmed and counts toward the line length.
            if (i == 0) // this is the first word in the sentence
                currentRowLenght = (row = wordsInRow[0]).Length;
            else
            {
                // Example: with maxLineChars 35, a 34-character count plus a 4-letter word gives
                // 39, so the word starts a new line.
                currentRowLenght += trimmedWord.Length + separator.Length; // for the separator added bellow
                
                if (currentRowLenght <= maxLineChars)
                    row = row + separator + trimmedWord;
                else
                {
                    // The new line starts with the wrapped word's length.
                    currentRowLenght = trimmedWord.Length;
                    row = row + "\n" + trimmedWord;
                }
            }
        }
    }
}
