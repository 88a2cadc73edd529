/*
 * Reveals a caption on the UILabel of the same object one character per AnimatingSpeed seconds,
 * wraps the visible prefix in a color tag built from StandardTextColor, and plays a sound on each
 * step. SetText starts a run, Update advances it each frame, ShowFullText ends it early and
 * ClearText empties both labels. Each of these entry points resets the shared index and timer.
 */
using UnityEngine;

public class AnimatedText : MonoBehaviour {

    public Color32 StandardTextColor;
    public UILabel CaptionNameLabel;

    [Range(0.01f, 0.5f)]
    public float AnimatingSpeed = 0.1f;

    private string colorTextLabel;
    private UILabel UILabelReference;

    private int currentTextIndex = 0;
    private string speakerText;

    private float timer = 0;
    
	private bool isAnimating = false;
    
	// Use this for initialization
	void Awake () {

        UILabelReference = GetComponent<UILabel>();

	}

    // Use this for initialization
    void Start()
    {

        // Builds the six-digit hex used inside the color tag, with alpha left out; for example
        // (255, 128, 0) gives "FF8000".
        colorTextLabel = StandardTextColor.r.ToString("X2") +
                        StandardTextColor.g.ToString("X2") +
                        StandardTextColor.b.ToString("X2");

        ClearText();

    }
	
	// Update is called once per frame
	void Update () {

        if (UILabelReference != null && isAnimating)
        {
            timer -= Time.deltaTime;

            if (timer < 0)
            {
                // A '[' marks an inline tag that is revealed as a whole: it skips 3 characters
                // when followed by '-', the "[-]" closer, and otherwise skips 9, an
                // eight-character color tag such as "[FF8000]" plus the first character after it.
                if (speakerText[currentTextIndex].Equals('['))
                    currentTextIndex += speakerText[currentTextIndex + 1].Equals('-') ? 3 : 9;
                else
                    currentTextIndex++;

                UILabelReference.text = string.Format("[{0}]{1}[-]", colorTextLabel, speakerText.Substring(0, currentTextIndex));
                Audio.manager.PlaySFX("sfx_ui_button");

                // When the index reaches the text length the whole caption is showing, so the
                // state is reset and IsAnimating returns false from then on.
                if(currentTextIndex < speakerText.Length)
                    timer = AnimatingSpeed;
                else
                {
                    isAnimating = false;
                    timer = 0;
                    currentTextIndex = 0;
                }
            }
        }

	}

    public void SetText(string name, string text)
    {
        CaptionNameLabel.text = string.Format("{0}:",name.ToUpper());
        speakerText = text;
        isAnimating = true;
        timer = AnimatingSpeed;
        currentTextIndex = 0;

        UILabelReference.text = string.Empty;
    }

    public void ClearText()
    {
        CaptionNameLabel.text = string.Empty;
        speakerText = string.Empty;
        isAnimating = false;
        timer = 0;
        currentTextIndex = 0;

        UILabelReference.text = string.Empty;
    }

    public void ShowFullText()
    {
        isAnimating = false;
        timer = 0;
        currentTextIndex = 0;

        // The full text is shown at once in the same color wrapper that Update uses.
        UILabelReference.text = string.Format("[{0}]{1}[-]", colorTextLabel, speakerText);
    }

    public bool IsAnimating()
    {
        return isAnimating;
    }
}
