/*
 * Runs the shop's conversation screen. Public start methods and button handlers build a list of
 * DialogueSteps, and Update drains that list in order: it starts iTween animations for the bar,
 * caption box, portraits and action panel, types caption lines, and fires the suspend, complete,
 * reaction and tutorial callbacks. A step flagged to wait stops the draining until an iTween
 * oncomplete callback or a click calls AdvanceDialogueStep, the only place updateOnHold is
 * cleared. Each customer's progress (remaining questions and devices, attempts left, happiness) is
 * kept by customer id, so a suspended dialogue can be resumed. A static tutorial mode narrows
 * which buttons and list entries are enabled and inserts store-manager captions between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueSystem : MonoBehaviour
{
    /// <summary>
    /// Used by CloseBar both as the gradient fade-out length and as the delay before the bar slides
    /// away, so the gradient is gone before the bar starts moving; with .5f the bar exit begins
    /// half a second after the step runs.
    /// </summary>
    private const float PORTRAIT_TO_CAPTION_TIMING = .5f;
    
    /// <summary>
    /// Prefab the player portrait is cloned from in InitializeAvatar; its username becomes the
    /// speaker name on every player caption.
    /// </summary>
    public CharacterAvatar playerAvatar;

    /// <summary>
    /// Its sprite alpha is faded in when the bar opens and faded out when the bar closes.
    /// </summary>
    public GameObject portraitGradientRef;

    /// <summary>
    /// Parent transform for every portrait model created by InstantiatePortraitModel.
    /// </summary>
    public GameObject portraitRootRef;
    /// <summary>
    /// World position that portraits slide to in an EnterPortrait step.
    /// </summary>
    public GameObject onScreenLocatorRef;
    /// <summary>
    /// World position where new portraits are placed, and where they slide back to in an
    /// ExitPortrait step.
    /// </summary>
    public GameObject outOfScreenLocatorRef;
    /// <summary>
    /// Its sprite's relative top anchor is tweened between 0 (closed, as set in Start) and 0.2
    /// (open); Awake activates it so the sprite can be fetched.
    /// </summary>
    public GameObject dialogueBarRef;
    public GameObject dialogueBoxRef;
    /// <summary>
    /// Its relative top anchor rises to 0.55 for the action and list selections and returns to 0
    /// when the panel closes.
    /// </summary>
    public GameObject interfacePanelRef;
    /// <summary>
    /// Holds the three action buttons; it stays inactive whenever the buttons are faded out.
    /// </summary>
    public GameObject panelButtons;
    public GameObject panelScrollView;
    /// <summary>
    /// Question and device entries are instantiated under this object's UIPanel and cleared from it
    /// before each list is rebuilt.
    /// </summary>
    public GameObject panelScrollViewRoot;
    public GameObject buttonQuestionsRef;
    public GameObject buttonDeviceRef;
    public GameObject buttonWaitRef;
    /// <summary>
    /// List entry prefabs: each clone needs a QuestionHolderController or DeviceHolderController, a
    /// UILabel and a child named BarGray, and device entries also need a UITexture.
    /// </summary>
    public GameObject scrollViewQuestionPrefab;
    public GameObject scrollViewDevicePrefab;
    /// <summary>
    /// Faded in and out together with the list panel.
    /// </summary>
    public GameObject scrollViewBackButton;

    /// <summary>
    /// Seconds for a portrait slide; half of it is also the usual caption-open delay, so with the
    /// default 1 the caption starts growing 0.5 s into the slide.
    /// </summary>
    [Range(0.25f, 1.5f)]
    public float portraitTransitionTime = 1f;
    /// <summary>
    /// Seconds for the bar slide; GradientShow uses half as its delay and half as its fade, so with
    /// 1.5 the gradient waits 0.75 s and then fades in over 0.75 s.
    /// </summary>
    [Range(0.5f, 2f)]
    public float dialogueBarTransitionTime = 1.5f;
    /// <summary>
    /// Seconds for the caption box to grow or shrink.
    /// </summary>
    [Range(0.25f, 1.5f)]
    public float dialogueTransitionTime = 0.75f;
    /// <summary>
    /// Seconds for the panel slide and for the button and list fades.
    /// </summary>
    [Range(0.25f, 1.5f)]
    public float interfaceTransitionTime = 0.75f;
    /// <summary>
    /// Lowest happiness below 1 that still counts as a Good result; anything lower is Bad. At 0
    /// every non-perfect proposal is Good, since EvaluatePhoneProposal never returns a negative
    /// value.
    /// </summary>
    [Range(0f, 1f)]
    public float dislikeThreshold;
    /// <summary>
    /// Extra factor applied only to Good results; with 0.66 a Good result gets about two thirds of
    /// what a perfect one with the same attempt modifier would, rounded up.
    /// </summary>
    [Range(0.1f, 1f)]
    public float imperfectProposalMultiplier = 0.66f;
    /// <summary>
    /// Percent chance, tested in AddAdvertisement, that the player says an advertisement line
    /// before a dialogue closes.
    /// </summary>
    [Range(0, 100)]
    public int advertisementRate;

    /// <summary>
    /// Base amounts for CalculateScore, each multiplied by the attempt modifier and rounded up;
    /// Perfect and Good use the Gained pair, Bad uses the Losed pair as configured, with no sign
    /// change here.
    /// </summary>
    public int maxPointGained;
    public int maxSatisfGained;
    public int maxPointLosed;
    public int maxSatisfLosed;

    [HideInInspector]
    public bool isTutorialSkippable;

    #region private references

    // Instantiated player avatar
    private GameObject playerAvatarInstance;
    // Instantiated current customer model
    private GameObject currentCustomerInstance;

    /// <summary>
    /// Created by StartingTutorialDialogue and destroyed by EndingTutorialDialogue; outside the
    /// tutorial it is null, so the animator calls on it are wrapped in try/catch.
    /// </summary>
    private GameObject storeManagerInstance;

    // Sprite references

    private UISprite portraitGradientSprite;
    /// <summary>
    /// Cached in Awake; the tween update callbacks write anchors and alpha through these.
    /// </summary>
    private UISprite dialogueBarSprite;
    private UISprite captionBoxSprite;
    private UISprite interfacePanelSprite;
    /// <summary>
    /// Types caption lines; whether it is still animating decides if a click finishes the line or
    /// moves on.
    /// </summary>
    private AnimatedText captionText;

    // Action panel references

    private UIWidget panelButtonsWidget;
    /// <summary>
    /// Its alpha fades the question and device list in and out.
    /// </summary>
    private UIWidget panelScrollViewPanel;
    private UIButton buttonQuestions;
    private UIButton buttonDevice;
    private UIButton buttonWait;
    /// <summary>
    /// Its transform is the parent of every list entry.
    /// </summary>
    private UIPanel scrollViewRoot;
    private UIWidget scrollViewBackButtonWidget;

    #endregion

    /// <summary>
    /// The order of questionsList defines the index used to look up answers, and each new customer
    /// gets a copy of it.
    /// </summary>
    private QuestionPool questions;
    private SentencePool sentences;
    private TutorialPool tutorial;

    /// <summary>
    /// Status of every customer whose dialogue was started but not completed, keyed by uniqueId;
    /// completion removes the entry, suspension keeps it so StartDialogue resumes it.
    /// </summary>
    private Dictionary<string, CustomerDialogueStatus> activeDialoguesList;

    // Dialogue system control variables
    private List<DialogueSteps> pendingDialogueSteps;
    /// <summary>
    /// Set when a selection step runs and cleared first by each button handler, so only the first
    /// click on a shown panel is acted on.
    /// </summary>
    private bool isInputEnabled;
    /// <summary>
    /// True while a caption line is on screen; any left click, read in Update, finishes or
    /// dismisses it.
    /// </summary>
    private bool isEverywhereInputEnabled;
    /// <summary>
    /// Update drains the queue only while this is false; only AdvanceDialogueStep clears it.
    /// </summary>
    private bool updateOnHold;
    /// <summary>
    /// Makes the start methods refuse a second dialogue; only the suspend and complete handlers
    /// clear it.
    /// </summary>
    private bool isDialogueOnGoing;

    // Misc variables

    private string playerAvatarName;
    /// <summary>
    /// Speaker name for ShowTutorialDialogue captions, taken from the store manager passed to
    /// StartingTutorialDialogue.
    /// </summary>
    private string tutorName;

    /// <summary>
    /// Status of the customer on screen; read by scoring, answering, button setup and list
    /// building.
    /// </summary>
    private CustomerDialogueStatus currentCustomerStatus;

    /// <summary>
    /// Static, so tutorial mode is shared by every instance and readable everywhere, but only this
    /// class can change it.
    /// </summary>
    private static bool _tutorialEnabled;
    public static bool tutorialEnabled { get{ return _tutorialEnabled; } private set{ _tutorialEnabled = value; } }
    /// <summary>
    /// Counts ActionButtonsEnable calls in tutorial mode: at 0 only questions are enabled, at 1
    /// only wait, at 2 only device, and from 3 on no action button.
    /// </summary>
    private int tutorialSelectStep;

    #region Events

    // This is the delegate that will be called by this system for when the tutorial completes
    public DialogueCompletedDelegate onTutorialCompleted = new DialogueCompletedDelegate(delegate(DialogueResult r){});
    // This is the delegate that will be called by this system for when dialogues get suspended.
    public DialogueSuspendedDelegate onDialogueSuspended = new DialogueSuspendedDelegate(delegate(){});
    // This is the delegate that will be called by this system's method.
    public DialogueCompletedDelegate onDialogueCompleted = new DialogueCompletedDelegate(delegate(DialogueResult r){});
    /// <summary>
    /// Each callback starts as an empty delegate, so Invoke works before anyone subscribes; this
    /// one receives the state carried by a Send_React step.
    /// </summary>
    public CustomerReactionChangeDelegate onCustomerReactionChange = new CustomerReactionChangeDelegate(delegate(CustomerState c){});


    #endregion

    /// <summary>
    /// Read when a WriteText step runs, not when it is queued, and played by name on the customer
    /// portrait's Animator; SelectAction and the start methods reset it to talk.
    /// </summary>
    private TalkAnimation nextTalkAnimation;
    /// <summary>
    /// Perfect proposals in a row across customers; any non-perfect proposal resets it to 0.
    /// </summary>
    private int perfectRow;
 
    /// <summary>
    /// Stored by StartingLookingDialogue and called when its EndLookingDialogue step runs.
    /// </summary>
    private Action onLookingDialogueCompleted;

    /// <summary>
    /// Caches components from the inspector objects and from the pools on this GameObject; Start
    /// and the tween callbacks rely on these.
    /// </summary>
    private void Awake()
    {
        dialogueBarRef.SetActive(true);

        portraitGradientSprite = portraitGradientRef.GetComponent<UISprite>();
        dialogueBarSprite = dialogueBarRef.GetComponent<UISprite>();
        captionBoxSprite = dialogueBoxRef.GetComponent<UISprite>();
        interfacePanelSprite = interfacePanelRef.GetComponent<UISprite>();

        captionText = dialogueBoxRef.GetComponentInChildren<AnimatedText>();
        panelButtonsWidget = panelButtons.GetComponent<UIWidget>();
        panelScrollViewPanel = panelScrollView.GetComponent<UIWidget>();
        buttonQuestions = buttonQuestionsRef.GetComponent<UIButton>();
        buttonDevice = buttonDeviceRef.GetComponent<UIButton>();
        buttonWait = buttonWaitRef.GetComponent<UIButton>();
        scrollViewRoot = panelScrollViewRoot.GetComponent<UIPanel>();
        scrollViewBackButtonWidget = scrollViewBackButton.GetComponent<UIWidget>();

        sentences = gameObject.GetComponent<SentencePool>();
        questions = gameObject.GetComponent<QuestionPool>();
        tutorial = gameObject.GetComponent<TutorialPool>();
    }

    /// <summary>
    /// Lays out the closed state: bar and panel at relative top 0, caption box collapsed and
    /// transparent, buttons hidden and inactive, list invisible. updateOnHold starts true, so
    /// Update does nothing until a start method calls AdvanceDialogueStep.
    /// </summary>
    private void Start()
    {
        isDialogueOnGoing = false;
        isInputEnabled = false;
        isEverywhereInputEnabled = false;
        updateOnHold = true;
        tutorialEnabled = false;
        tutorialSelectStep = 0;

        pendingDialogueSteps = new List<DialogueSteps>();
        activeDialoguesList = new Dictionary<string, CustomerDialogueStatus>();

        // Relative 0 with a -8 offset is the closed position the exit tweens also return to.
        dialogueBarSprite.topAnchor.Set(0f, -8f);

        captionBoxSprite.rightAnchor.Set(0f, 0f);
        captionBoxSprite.alpha = 0;

        interfacePanelSprite.topAnchor.Set(0f, -8f);

        panelButtonsWidget.alpha = 0;
        panelButtons.SetActive(false);

        panelScrollViewPanel.alpha = 0;

        // The player portrait appears 0.15 s later; steps capture the portrait reference when
        // queued, so a dialogue must not start before InitializeAvatar has run, or its steps would
        // hold a null player portrait.
        Invoke("InitializeAvatar", .15f);
    }

    /// <summary>
    /// Clones the player portrait and records the player's name for captions.
    /// </summary>
    private void InitializeAvatar()
    {
        playerAvatarInstance = InstantiatePortraitModel(playerAvatar);
        playerAvatarName = playerAvatar.username;

        StartCoroutine(DestroyWalkerFromInstance(playerAvatarInstance.gameObject));
    }

    /// <summary>
    /// Clicks are checked before the hold test so a caption line can be advanced while the queue is
    /// paused.
    /// </summary>
    private void Update()
    {
        if(isEverywhereInputEnabled && Input.GetMouseButtonDown(0))
        {
            OnCustomDialogueAdvanceClicked();
        }

        if(updateOnHold)
        {
            return;
        }

        // An empty queue leaves updateOnHold false; that is the state while the player chooses on
        // a panel, which is why the button handlers set the hold again before queuing.
        if(pendingDialogueSteps.Count == 0)
        {
            return;
        }

        // Hold again before draining; a waiting step keeps the hold, and only AdvanceDialogueStep
        // releases it.
        updateOnHold = true;

        // React to queue processes until the first 'wait for completion' is found
        while(pendingDialogueSteps.Count > 0)
        {
            // Grab the first pending dialogue step from the queue
            var pendingDialogueRef = pendingDialogueSteps[0];
            // Pop it
            pendingDialogueSteps.RemoveAt(0);

            // Steps that don't wait are started and the loop goes on in the same frame, so an
            // ExitPortrait followed by an EnterPortrait slide at the same time.
            var waitForCompletion = pendingDialogueRef.waitUntilCompleted;

            switch(pendingDialogueRef.state)
            {
                // The gradient fades in during the second half of the bar's entry; only the bar
                // tween can resume the queue.
                case DialogueState.OpenBar:
                    GradientShow();
                    DialogueBarEnter(waitForCompletion);
                    break;
                // The gradient fades out over PORTRAIT_TO_CAPTION_TIMING while the bar waits that
                // long before sliding away.
                case DialogueState.CloseBar:
                    GradientHide(PORTRAIT_TO_CAPTION_TIMING);
                    DialogueBarExit(waitForCompletion, PORTRAIT_TO_CAPTION_TIMING);
                    break;
                // The open tween calls AdvanceDialogueStep on completion whatever the step's wait
                // flag is; a negative delay is clamped to 0.
                case DialogueState.OpenCaption:
                    CaptionBoxOpen(Mathf.Max(0f, pendingDialogueRef.delay));
                    break;
                // Closing also advances the queue, through TweenComplete_CaptionBox.
                case DialogueState.CloseCaption:
                    CaptionBoxClose();
                    break;
                // Portrait slides resume the queue only if their step waits; the steps queued here
                // never set that flag, so the slides overlap the steps that follow.
                case DialogueState.EnterPortrait:
                    PortraitEnter(pendingDialogueRef.gameObjectParameter, waitForCompletion);
                    break;
                case DialogueState.ExitPortrait:
                    PortraitExit(pendingDialogueRef.gameObjectParameter, waitForCompletion);
                    break;
                // A text line always waits, and it is resumed by a click through
                // OnCustomDialogueAdvanceClicked rather than by an animation.
                case DialogueState.WriteText:
                    waitForCompletion = true;

                    playerAvatarInstance.GetComponent<Animator>().Play("talk");

                    // The customer portrait may be null or destroyed here, and the store manager
                    // exists only in the tutorial; failures from either call are caught and
                    // ignored, so the line is still written.
                    try
                    {
                        currentCustomerInstance.GetComponent<Animator>().Play(nextTalkAnimation.ToString());
                    }
                    catch
                    {
                    }

                    try
                    {
                        storeManagerInstance.GetComponent<Animator>().Play("talk");
                    }
                    catch
                    {
                    }

                    captionText.SetText(pendingDialogueRef.phraseParameter.name, pendingDialogueRef.phraseParameter.text);
                    // Lets the next left click anywhere finish or dismiss this line.
                    isEverywhereInputEnabled = true;
                    break;
                // Resets the customer talk animation, slides the panel up to 0.55 and fades the
                // action buttons in; the slide's completion clears the hold, and the queue stays
                // empty while the player chooses.
                case DialogueState.SelectAction:
                    nextTalkAnimation = TalkAnimation.talk;
                    isInputEnabled = true;
                    UserInterfaceOpen(0.55f, waitForCompletion);
                    ActionButtonsEnable();
                    break;
                // The entries were built by the handler that queued this step; ScrollViewEnable
                // only resizes them and fades them in.
                case DialogueState.SelectQuestion:
                    isInputEnabled = true;
                    UserInterfaceOpen(0.55f, waitForCompletion);
                    ScrollViewEnable();
                    break;
                case DialogueState.SelectDevice:
                    isInputEnabled = true;
                    UserInterfaceOpen(0.55f, waitForCompletion);
                    ScrollViewEnable();
                    break;
                // These ending steps return without clearing the hold, and their handlers empty
                // the queue, so Update stays idle until the next start method calls
                // AdvanceDialogueStep.
                case DialogueState.Send_Complete:
                    DoCompleteDialogue();
                    return;
                case DialogueState.Send_Suspend:
                    DoSuspendDialogue();
                    return;
                // Never waits, so the reaction event fires in the same frame as the text line
                // queued after it.
                case DialogueState.Send_React:
                    DoUpdateCustomerReaction(pendingDialogueRef.customerParameter);
                    break;
                case DialogueState.EndLookingDialogue:
                    DoCompleteLookingDialogue();
                    return;
                case DialogueState.EndTutorialDialogueStep:
                    DoCompleteTutorialStep(false);
                    return;
                case DialogueState.EndTutorialWithScore:
                    DoCompleteTutorialStep(true);
                    return;
                // An unhandled state raises ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The rest of the queue runs after the waited-for animation or click calls
            // AdvanceDialogueStep.
            if(waitForCompletion)
                return;
        }
    }

    #region Dialogue system animation methods
    
    /// <summary>
    /// Moves the bar's relative top anchor from -0.2 to 0.2 with an elastic ease, so it overshoots
    /// before settling; with addCallbackOnComplete set, completion resumes the queue.
    /// </summary>
    private void DialogueBarEnter(bool addCallbackOnComplete)
    {
        var ht = iTween.Hash(
            "from", 
            -0.2f, 
            "to",
            0.2f,
            "time",
            dialogueBarTransitionTime,
            "easetype",
            iTween.EaseType.easeOutElastic,
            "onupdate",
            "TweenUpdate_DialogueBar",
            "onupdatetarget",
            gameObject);

        if(addCallbackOnComplete)
        {
            ht.Add("oncomplete", "AdvanceDialogueStep");
            ht.Add("oncompletetarget", gameObject);
        }

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Returns the anchor to 0, the closed layout from Start, after delay seconds, with an
    /// exponential ease.
    /// </summary>
    private void DialogueBarExit(bool addCallbackOnComplete, float delay)
    {
        var ht = iTween.Hash(
            "from",
            0.2f,
            "to",
            0f,
            "delay",
            delay,
            "time",
            dialogueBarTransitionTime,
            "easetype",
            iTween.EaseType.easeOutExpo,
            "onupdate",
            "TweenUpdate_DialogueBar",
            "onupdatetarget",
            gameObject);

        if(addCallbackOnComplete)
        {
            ht.Add("oncomplete", "AdvanceDialogueStep");
            ht.Add("oncompletetarget", gameObject);
        }

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Called each tween frame with the current value; the -8 pixel offset stays fixed.
    /// </summary>
    private void TweenUpdate_DialogueBar(float value)
    {
        dialogueBarSprite.topAnchor.Set(value, -8f);
    }
    
    /// <summary>
    /// Grows the caption box from 0 to 1 after delay seconds, and always resumes the queue when
    /// done.
    /// </summary>
    private void CaptionBoxOpen(float delay)
    {
        var ht = iTween.Hash(
            "from",
            0,
            "to",
            1f,
            "time",
            dialogueTransitionTime,
            "delay",
            delay,
            "easetype",
            iTween.EaseType.easeOutQuint,
            "onupdate",
            "TweenUpdate_CaptionBox",
            "onupdatetarget",
            gameObject,
            "oncomplete",
            "AdvanceDialogueStep",
            "oncompletetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Puts every portrait back to idle before shrinking the box; TweenComplete_CaptionBox then
    /// hides the box and resumes the queue.
    /// </summary>
    private void CaptionBoxClose()
    {
        // Stop talking
        playerAvatarInstance.GetComponent<Animator>().Play("idle");

        try
        {
            currentCustomerInstance.GetComponent<Animator>().Play("idle");
        }
        catch
        {
        }

        try
        {
            storeManagerInstance.GetComponent<Animator>().Play("idle");
        }
        catch
        {
     
        }

        var ht = iTween.Hash(
            "from",
            1f,
            "to",
            0,
            "time",
            dialogueTransitionTime,
            "easetype",
            iTween.EaseType.easeOutQuint,
            "onupdate",
            "TweenUpdate_CaptionBox",
            "onupdatetarget",
            gameObject,
            "oncomplete",
            "TweenComplete_CaptionBox",
            "oncompletetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Maps 0..1 to anchors: right edge at value, top lerped 0.5 to 1, bottom 0.5 to 0, so the box
    /// opens from the middle of the left edge; at 0.5 it spans right 0.5, top 0.75, bottom 0.25.
    /// Alpha is forced to 1 on every frame of either direction.
    /// </summary>
    private void TweenUpdate_CaptionBox(float value)
    {
        captionBoxSprite.rightAnchor.Set(value, 0f);

        captionBoxSprite.topAnchor.Set(Mathf.Lerp(0.5f, 1f, value), 0);
        captionBoxSprite.bottomAnchor.Set(Mathf.Lerp(0.5f, 0f, value), 0);
        captionBoxSprite.alpha = 1f;
    }

    /// <summary>
    /// A collapsed box is also made transparent, matching the state Start sets.
    /// </summary>
    private void TweenComplete_CaptionBox()
    {
        captionBoxSprite.alpha = 0;

        AdvanceDialogueStep();
    }

    /// <summary>
    /// Raises the panel's relative top anchor from 0 to height.
    /// </summary>
    private void UserInterfaceOpen(float height, bool addCallbackOnComplete)
    {
        var ht = iTween.Hash(
            "from",
            0,
            "to",
            height,
            "time",
            interfaceTransitionTime,
            "easetype",
            iTween.EaseType.easeOutCubic,
            "onupdate",
            "TweenUpdate_UserInterface",
            "onupdatetarget",
            gameObject);

        if(addCallbackOnComplete)
        {
            ht.Add("oncomplete", "AdvanceDialogueStep");
            ht.Add("oncompletetarget", gameObject);
        }

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Starts from the anchor's current value, not a fixed height, so the panel closes smoothly
    /// from wherever it is.
    /// </summary>
    private void UserInterfaceClose(bool addCallbackOnComplete)
    {
        var ht = iTween.Hash(
            "from",
            interfacePanelSprite.topAnchor.relative,
            "to",
            0,
            "time",
            interfaceTransitionTime,
            "easetype",
            iTween.EaseType.easeOutCubic,
            "onupdate",
            "TweenUpdate_UserInterface",
            "onupdatetarget",
            gameObject);

        if(addCallbackOnComplete)
        {
            ht.Add("oncomplete", "AdvanceDialogueStep");
            ht.Add("oncompletetarget", gameObject);
        }

        iTween.ValueTo(gameObject, ht);
    }

    private void TweenUpdate_UserInterface(float value)
    {
        interfacePanelSprite.topAnchor.Set(value, -8f);
    }
    #endregion

    #region Action panel methods

    /// <summary>
    /// Activates the buttons at zero alpha, sets which ones are clickable, then fades them in.
    /// </summary>
    private void ActionButtonsEnable()
    {
        panelButtons.SetActive(true);
        panelButtonsWidget.alpha = 0f;

        // Questions stay enabled at 0 remaining attempts, so one extra question can be asked; it
        // drops the count to -1 and gets a sorry line instead of an answer. Easy example: three
        // answers, then a fourth click gets sorry, then the button is disabled.
        ActionButtonSetup(currentCustomerStatus.availableQuestionAttempt >= 0, true, true);

        var ht = iTween.Hash(
            "from",
            0,
            "to",
            1f,
            "time",
            interfaceTransitionTime,
            "easetype",
            iTween.EaseType.easeInCubic,
            "onupdate",
            "TweenUpdate_ActionButtonsAlpha",
            "onupdatetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Fades the buttons out; the completion callback deactivates them.
    /// </summary>
    private void ActionButtonsDisable()
    {
        var ht = iTween.Hash(
            "from",
            1f,
            "to",
            0,
            "time",
            interfaceTransitionTime,
            "easetype",
            iTween.EaseType.easeOutCubic,
            "onupdate",
            "TweenUpdate_ActionButtonsAlpha",
            "onupdatetarget",
            gameObject,
            "oncomplete",
            "TweenComplete_ActionButtonsAlpha",
            "oncompletetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// In tutorial mode the arguments are ignored: exactly one button follows tutorialSelectStep,
    /// which advances on every call.
    /// </summary>
    private void ActionButtonSetup(bool enableQuestion, bool enableDevice, bool enableWait)
    {
        if(tutorialEnabled)
        {
            buttonQuestions.isEnabled = tutorialSelectStep == 0;
            buttonDevice.isEnabled = tutorialSelectStep == 2;
            buttonWait.isEnabled = tutorialSelectStep == 1;
            tutorialSelectStep++;
        }
        else
        {
            buttonQuestions.isEnabled = enableQuestion;
            buttonDevice.isEnabled = enableDevice;
            buttonWait.isEnabled = enableWait;
        }
    }

    private void TweenUpdate_ActionButtonsAlpha(float value)
    {
        panelButtonsWidget.alpha = value;
    }

    /// <summary>
    /// The panel is deactivated only after the fade, so the fade stays visible.
    /// </summary>
    private void TweenComplete_ActionButtonsAlpha()
    {
        panelButtonsWidget.alpha = 0f;
        panelButtons.SetActive(false);
    }

    #endregion

    #region Scrollview panel methods

    /// <summary>
    /// Resizes the entries first, then fades the list and back button in from 0.
    /// </summary>
    private void ScrollViewEnable()
    {
        ScrollViewAdjust();

        panelScrollViewPanel.alpha = 0;
        scrollViewBackButtonWidget.alpha = 0;

        var ht = iTween.Hash(
            "from",
            0,
            "to",
            1f,
            "time",
            interfaceTransitionTime,
            "easetype",
            iTween.EaseType.easeInCubic,
            "onupdate",
            "TweenUpdate_ScrollViewAlpha",
            "onupdatetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Fades the list out; the completion callback sets both alphas to 0.
    /// </summary>
    private void ScrollViewDisable()
    {
        var ht = iTween.Hash(
            "from",
            1f,
            "to",
            0,
            "time",
            interfaceTransitionTime,
            "easetype",
            iTween.EaseType.easeOutCubic,
            "onupdate",
            "TweenUpdate_ScrollViewAlpha",
            "onupdatetarget",
            gameObject,
            "oncomplete",
            "TweenComplete_ScrollViewAlpha",
            "oncompletetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// UpdateAnchors runs first so GetViewSize reports the current layout; every question and
    /// device entry is resized to that width, and the scroll view is reset to its start.
    /// </summary>
    private void ScrollViewAdjust()
    {
        if(panelScrollViewRoot != null)
        {
            panelScrollViewRoot.GetComponent<UIPanel>().UpdateAnchors();

            var newWidth = panelScrollViewRoot.GetComponent<UIPanel>().GetViewSize().x;

            var questionHolderControllers = panelScrollViewRoot.GetComponentsInChildren<QuestionHolderController>();
            foreach(var questionHolderCont in questionHolderControllers)
                questionHolderCont.Resize(newWidth);
            var deviceHolderControllers = panelScrollViewRoot.GetComponentsInChildren<DeviceHolderController>();
            foreach(var deviceHolderCont in deviceHolderControllers)
                deviceHolderCont.Resize(newWidth);

            var scrollView = panelScrollViewRoot.GetComponentInChildren<UIScrollView>();
            if(scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }
    }

    private void TweenUpdate_ScrollViewAlpha(float value)
    {
        panelScrollViewPanel.alpha = value;
        scrollViewBackButtonWidget.alpha = value;
    }

    private void TweenComplete_ScrollViewAlpha()
    {
        scrollViewBackButtonWidget.alpha = 0;
        panelScrollViewPanel.alpha = 0;
    }

    #endregion

    #region Portrait scene methods

    /// <summary>
    /// Fades the gradient in over the second half of the bar entry, so both finish together.
    /// </summary>
    private void GradientShow()
    {
        var ht = iTween.Hash(
             "from",
            0,
            "to",
            1f,
            "delay",
            dialogueBarTransitionTime * .5f,
            "time",
            dialogueBarTransitionTime * .5f,
            "easetype",
            iTween.EaseType.easeOutCubic,
            "onupdate",
            "TweenUpdate_GradientAlpha",
            "onupdatetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// Fades the gradient out over duration seconds with no delay.
    /// </summary>
    private void GradientHide(float duration)
    {
        var ht = iTween.Hash(
             "from",
            1f,
            "to",
            0,
            "time",
            duration,
            "easetype",
            iTween.EaseType.easeOutCubic,
            "onupdate",
            "TweenUpdate_GradientAlpha",
            "onupdatetarget",
            gameObject);

        iTween.ValueTo(gameObject, ht);
    }

    private void TweenUpdate_GradientAlpha(float value)
    {
        portraitGradientSprite.alpha = value;
    }

    /// <summary>
    /// Tweens the portrait's world position to the on-screen locator; with addCallbackOnComplete
    /// set, arrival resumes the queue.
    /// </summary>
    private void PortraitEnter(GameObject portrait, bool addCallbackOnComplete)
    {
        var ht = iTween.Hash(
            "position",
            onScreenLocatorRef.transform.position,
            "time",
            portraitTransitionTime,
            "easetype",
            iTween.EaseType.easeOutCubic);

        if(addCallbackOnComplete)
        {
            ht.Add("oncomplete", "AdvanceDialogueStep");
            ht.Add("oncompletetarget", gameObject);
        }

        iTween.MoveTo(portrait, ht);
    }

    /// <summary>
    /// Tweens the portrait back to the off-screen locator; the object is not destroyed.
    /// </summary>
    private void PortraitExit(GameObject portrait, bool addCallbackOnComplete)
    {
        var ht = iTween.Hash(
            "position",
            outOfScreenLocatorRef.transform.position,
            "time",
            portraitTransitionTime,
            "easetype",
            iTween.EaseType.easeOutCubic);

        if(addCallbackOnComplete)
        {
            ht.Add("oncomplete", "AdvanceDialogueStep");
            ht.Add("oncompletetarget", gameObject);
        }

        iTween.MoveTo(portrait, ht);
    }

    #endregion

    /// <summary>
    /// Releases the hold; Update drains the next steps on its following frame. Tween completions
    /// and the click handler call this.
    /// </summary>
    private void AdvanceDialogueStep()
    {
        updateOnHold = false;
    }

    #region Dialogue related methods

    /// <summary>
    /// Picks a random starting hint of the target device; "..." when it has none. The integer
    /// Random.Range excludes its max, so every index from 0 to Count-1 can be chosen.
    /// </summary>
    private string SelectStartingHint()
    {
        var hints = currentCustomerStatus.info.targetDevice.startingHint;

        if(hints == null || hints.Count == 0)
        {
            return "...";
        }

        return hints[UnityEngine.Random.Range(0, hints.Count)];
    }

    /// <summary>
    /// Finds the question's position in questionsList and uses it as the key into the answers for
    /// the customer's difficulty, then picks one answer at random; "..." when the question isn't in
    /// the pool or no answers exist.
    /// </summary>
    private string AnswerQuestion(string currentQuestion)
    {
        var index = questions.questionsList.IndexOf(currentQuestion);
        Dictionary<int, List<string>> targetDevAnswers;

        switch(currentCustomerStatus.info.difficulty)
        {
            case CustomerDifficulty.Easy:
                targetDevAnswers = currentCustomerStatus.info.targetDevice.questionAnswer_Easy;
                break;
            case CustomerDifficulty.Medium:
                targetDevAnswers = currentCustomerStatus.info.targetDevice.questionAnswer_Medium;
                break;
            case CustomerDifficulty.Hard:
                targetDevAnswers = currentCustomerStatus.info.targetDevice.questionAnswer_Hard;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if(index < 0 || targetDevAnswers == null || targetDevAnswers.Count == 0)
        {
            return "...";
        }

        // The dictionary needs an entry for each question index that can be asked, and each list
        // needs at least one answer; otherwise the lookup throws.
        return targetDevAnswers[index][UnityEngine.Random.Range(0, targetDevAnswers[index].Count)];
    }

    /// <summary>
    /// Returns 1 for the same model; otherwise the share of the target's features that the proposal
    /// has with the same value, ignoring case. Example: target with 4 features, 3 matching, gives
    /// 0.75; extra features on the proposal don't count.
    /// </summary>
    private float EvaluatePhoneProposal(Device proposedDeviceRef)
    {
        if(proposedDeviceRef.modelName.Equals(currentCustomerStatus.info.targetDevice.modelName))
        {
            return 1f;
        }

        var refDict = new Dictionary<string, string>();
        // featureKeys and featureValues are parallel arrays; keys must be unique within a device,
        // because Dictionary.Add throws on a duplicate.
        for(var i = 0; i < currentCustomerStatus.info.targetDevice.featureKeys.Length; i++)
        {
            refDict.Add(currentCustomerStatus.info.targetDevice.featureKeys[i], currentCustomerStatus.info.targetDevice.featureValues[i]);
        }

        var prooposedDict = new Dictionary<string, string>();
        for(var i = 0; i < proposedDeviceRef.featureKeys.Length; i++)
        {
            prooposedDict.Add(proposedDeviceRef.featureKeys[i], proposedDeviceRef.featureValues[i]);
        }

        var hits = 0;
        foreach(var key in refDict.Keys)
        {
            if(prooposedDict.ContainsKey(key))
            {
                if(prooposedDict[key].Equals(refDict[key], StringComparison.OrdinalIgnoreCase))
                {
                    hits++;
                }
                else
                {
                    // wrong value
                }
            }
            else
            {
                // different key
            }
        }

        // A target without features scores 0 for every other model.
        if(refDict.Keys.Count > 0)
        {
            return hits/(float)(refDict.Keys.Count);
        }
        Debug.Log("An error occurred while evaluating a proposal; phone with no properties found.");
        return 0f;
    }

    /// <summary>
    /// Turns the last proposal's happiness and the attempts used into points and satisfaction; the
    /// modifier ranges from 0.5 (everything used) to 1 (no questions, first proposal).
    /// </summary>
    private DialogueResult CalculateScore(float happyness)
    {
        var result = new DialogueResult();

        result.customer = currentCustomerStatus.info.customerAvatar;

        var questionsMax = GetMaxQuestionAttempt(currentCustomerStatus.info.difficulty);
        var proposalsMax = GetMaxProposalAttempt(currentCustomerStatus.info.difficulty);

        // Clamped because the count can reach -1 after the extra question, so questionsUsed never
        // exceeds questionsMax.
        var questionsUsed = questionsMax - Mathf.Max(0, currentCustomerStatus.availableQuestionAttempt);
        var proposalUsed = proposalsMax - currentCustomerStatus.availableProposalAttempt;

        var quesionsModifier = 1f - ((float)questionsUsed/questionsMax);
        // The first proposal costs nothing: one proposal used gives 1. With only one proposal
        // allowed (Hard) the factor is always 1, which also avoids dividing by zero.
        var proposalModifier = proposalsMax > 1 ? 1f - (((proposalUsed - 1f))/(proposalsMax - 1)) : 1f;

        // Easy example: 1 of 3 questions used gives 0.667, 2 of 5 proposals give 1 - 1/4 = 0.75,
        // so 0.5 + 0.133 + 0.225 = 0.858; a perfect result with maxPointGained 100 scores
        // CeilToInt(85.8) = 86.
        var appliedModifier = (.5f + (.20f * quesionsModifier) + (.30f * proposalModifier));

        // Exactly 1 only comes from a model match or from every target feature matching.
        if(happyness == 1f)
        {
            result.score = Mathf.CeilToInt(maxPointGained * appliedModifier);
            result.satisfaction = Mathf.CeilToInt(maxSatisfGained * appliedModifier);
            result.resultType = DialogueResultType.Perfect;
        }
        else if(happyness >= dislikeThreshold)
        {
            result.score = Mathf.CeilToInt(maxPointGained * appliedModifier * imperfectProposalMultiplier);
            result.satisfaction = Mathf.CeilToInt(maxSatisfGained * appliedModifier * imperfectProposalMultiplier);
            result.resultType = DialogueResultType.Good;
        }
        else
        {
            result.score = Mathf.CeilToInt(maxPointLosed * appliedModifier);
            result.satisfaction = Mathf.CeilToInt(maxSatisfLosed * appliedModifier);
            result.resultType = DialogueResultType.Bad;
        }

        return result;
    }

    #endregion

    /// <summary>
    /// Waits until the end of the frame, then destroys the first Walker component in the instance
    /// or its children; errors from a missing or destroyed instance are caught and ignored.
    /// </summary>
    public IEnumerator DestroyWalkerFromInstance(GameObject instance)
    {
        yield return new WaitForEndOfFrame();

        try
        {
            Destroy(instance.GetComponentInChildren<Walker>());
        }
        catch
        {
        }

    }

    /// <summary>
    /// Returns false while a dialogue runs. A customer id with a stored status resumes that
    /// dialogue; any other id gets a new status. Either way the steps are queued and draining
    /// starts.
    /// </summary>
    public bool StartDialogue(CustomerInfo customer)
    {
        if(isDialogueOnGoing)
        {
            return false;
        }
        nextTalkAnimation = TalkAnimation.talk;

        CustomerDialogueStatus status;

        if(activeDialoguesList.ContainsKey(customer.uniqueId))
        {
            currentCustomerStatus = activeDialoguesList[customer.uniqueId];

            currentCustomerInstance = InstantiatePortraitModel(customer.customerAvatar);

            StartCoroutine(DestroyWalkerFromInstance(currentCustomerInstance.gameObject));

            // Granted each time a stored dialogue is resumed.
            UserDataSync.syncAgent.GrantAchievement(AchievementsV0.BRB);

            // A default-constructed step leads the sequence; its state and wait flag are whatever
            // DialogueSteps defaults to.
            pendingDialogueSteps.Add(new DialogueSteps());
            // In this path the player portrait stays on screen up to SelectAction.
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});

            // With shortMessages on, player small-talk captions are skipped, except in the
            // tutorial.
            if(!Registry.shortMessages || tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(playerAvatarName, sentences.GetRandom(sentences.userContinueDialogue));
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
            }

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.SelectAction, waitUntilCompleted = true});

            AdvanceDialogueStep();
        }
        else
        {
            status = new CustomerDialogueStatus();
            status.info = customer;
            // A copy, so removing asked questions leaves the shared pool unchanged.
            status.remainingQuestionsList = new List<string>(questions.questionsList);


            status.remainingDeviceList = new List<string>();

            // Starts with every registered model; each proposal removes one, so a device can be
            // proposed once per customer.
            foreach(var device in Registry.devices)
            {
                status.remainingDeviceList.Add(device.modelName);
            }

            // Easy allows 3 questions and 5 proposals, Medium 2 and 3, Hard 1 and 1.
            status.availableProposalAttempt = GetMaxProposalAttempt(customer.difficulty);
            status.availableQuestionAttempt = GetMaxQuestionAttempt(customer.difficulty);

            activeDialoguesList.Add(customer.uniqueId, status);

            currentCustomerStatus = status;

            currentCustomerInstance = InstantiatePortraitModel(currentCustomerStatus.info.customerAvatar);

            StartCoroutine(DestroyWalkerFromInstance(currentCustomerInstance.gameObject));

            // Order: player welcome, tutorial hint, customer's starting hint, second tutorial
            // hint, then the player returns for the action choice.
            pendingDialogueSteps.Add(new DialogueSteps());

            if(!Registry.shortMessages || tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(playerAvatarName, sentences.GetRandom(sentences.userWelcome));
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance});
            }

            // Tutorial step: StoreManager comments the initial phrase
            if(tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(tutorial.tutorialStoreManagerName, tutorial.tutorialBeforeClientHint);
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = storeManagerInstance});
            }

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = currentCustomerInstance});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});

            AddCaptionTextToPendingDialogue(currentCustomerStatus.info.name, SelectStartingHint());

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = currentCustomerInstance});

            // Tutorial step: StoreManager comments some more stuff before passing to action select
            if(tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(tutorial.tutorialStoreManagerName, tutorial.tutorialBeforeActionSelect);
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = storeManagerInstance});
            }

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.SelectAction, waitUntilCompleted = true});

            AdvanceDialogueStep();
        }

        // Set only after the queue is built and draining has been released.
        isDialogueOnGoing = true;

        return true;
    }

    /// <summary>
    /// A short exchange with a browsing customer: an optional player line, a line picked by the
    /// customer's state, then the bar closes and the callback runs. No status is stored.
    /// </summary>
    public bool StartingLookingDialogue(CustomerInfo customer, Action callback)
    {
        if(isDialogueOnGoing)
        {
            return false;
        }

        nextTalkAnimation = TalkAnimation.talk;
        onLookingDialogueCompleted = callback;

        string sentence;

        // Happy picks the looking-for-help line. Any other unlisted state returns false before
        // anything is queued or instantiated, though the callback has already been stored.
        switch(customer.state)
        {
            case CustomerState.Normal:
                sentence = sentences.GetRandom(sentences.customerLookingDevices);
                break;
            case CustomerState.Happy:
                sentence = sentences.GetRandom(sentences.customerLookingForHelp);
                break;
            case CustomerState.Angry:
                sentence = sentences.GetRandom(sentences.customerLookingDevicesAngry);
                break;
            case CustomerState.Bored:
                sentence = sentences.GetRandom(sentences.customerLookingDevicesBored);
                break;
            default:
                return false;
        }


        // This portrait is destroyed by DoCompleteLookingDialogue.
        currentCustomerInstance = InstantiatePortraitModel(customer.customerAvatar);

        pendingDialogueSteps.Add(new DialogueSteps());

        if (!Registry.shortMessages || tutorialEnabled)
        {
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance });
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true });
            AddCaptionTextToPendingDialogue(playerAvatarName, sentences.GetRandom(sentences.userNeedHelp));
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.CloseCaption, waitUntilCompleted = true });
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance });
        }

        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = currentCustomerInstance});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});

        AddCaptionTextToPendingDialogue(customer.name, sentence);

        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = currentCustomerInstance});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseBar, waitUntilCompleted = true});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EndLookingDialogue, waitUntilCompleted = true});

        AdvanceDialogueStep();

        isDialogueOnGoing = true;

        return true;
    }

    /// <summary>
    /// Drops a stored status for a customer in the background; returns false for the customer being
    /// talked to or an unknown id. currentCustomerStatus must already be set.
    /// </summary>
    public bool ShutDownDialogue(string customerId)
    {
        if(customerId == currentCustomerStatus.info.uniqueId)
        {
            return false;
        }


        // Shut down a give dialogue
        // A parameter for targeting is mandatory since NPCs behind the desk could have dialogues running in background
        if(activeDialoguesList.ContainsKey(customerId))
        {
            activeDialoguesList.Remove(customerId);
            return true;
        }
        return false;
    }

    public bool IsDialogueOnGoing
    {
        get { return isDialogueOnGoing; }
    }

    /// <summary>
    /// Enters tutorial mode: stores the callback and tutor name, creates the store manager portrait
    /// and resets the button sequence, but queues nothing. Returns false while a dialogue runs or
    /// if the tutorial is already on.
    /// </summary>
    public bool StartingTutorialDialogue(CustomerInfo storeManager, DialogueCompletedDelegate callback)
    {
        if(isDialogueOnGoing)
        {
            return false;
        }

        if (tutorialEnabled)
        {
            return false;
        }

        // This is overriden anyway before dialogue completion
        onTutorialCompleted = callback;

        tutorName = storeManager.name;

        storeManagerInstance = InstantiatePortraitModel(storeManager.customerAvatar);
        
        tutorialEnabled = true;
        tutorialSelectStep = 0;

        return true;
    }

    /// <summary>
    /// Shows one store manager text (split on '|' into lines), then closes the bar and reports
    /// completion with a null result. Works only in tutorial mode while no dialogue runs.
    /// </summary>
    public bool ShowTutorialDialogue(string formattedText)
    {
        if(isDialogueOnGoing)
        {
            return false;
        }

        if(!tutorialEnabled)
        {
            return false;
        }

        pendingDialogueSteps.Add(new DialogueSteps());
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = storeManagerInstance});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});

        AddCaptionTextToPendingDialogue(tutorName, formattedText);

        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = storeManagerInstance});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseBar, waitUntilCompleted = true});
        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EndTutorialDialogueStep, waitUntilCompleted = true});

        tutorialEnabled = true;
        isDialogueOnGoing = true;

        AdvanceDialogueStep();
        return true;
    }

    /// <summary>
    /// Leaves tutorial mode and destroys the store manager portrait; after this, ActionButtonSetup
    /// follows real availability again.
    /// </summary>
    public bool EndingTutorialDialogue()
    {
        if(isDialogueOnGoing)
        {
            return false;
        }

        if(!tutorialEnabled)
        {
            return false;
        }

        DestroyObject(storeManagerInstance);

        tutorialEnabled = false;

        return true;
    }

    /// <summary>
    /// Runs on a Send_Suspend step; the status stays stored so StartDialogue can resume it.
    /// </summary>
    private void DoSuspendDialogue()
    {
        // Flush dialogue queue
        pendingDialogueSteps.Clear();

        // Add to the stashed dialogues
        activeDialoguesList[currentCustomerStatus.info.uniqueId] = currentCustomerStatus;

        // Destroy its portrait
        DestroyObject(currentCustomerInstance);

        //Invoke callback
        onDialogueSuspended.Invoke();

        isDialogueOnGoing = false;
    }

    /// <summary>
    /// Runs on a Send_Complete step; the stored status is removed, so the same id would start
    /// fresh.
    /// </summary>
    private void DoCompleteDialogue()
    {
        // Flush dialogue queue
        pendingDialogueSteps.Clear();

        // Remove finished from active dialogues
        activeDialoguesList.Remove(currentCustomerStatus.info.uniqueId);

        // Destroy its portrait
        DestroyObject(currentCustomerInstance);

        // Grab score and satisfaction
        var result = CalculateScore(currentCustomerStatus.happyness);

        //Invoke callback
        onDialogueCompleted.Invoke(result);

        isDialogueOnGoing = false;

    }

    private void DoCompleteLookingDialogue()
    {
        // Flush dialogue queue
        pendingDialogueSteps.Clear();

        // Destroy its portrait
        DestroyObject(currentCustomerInstance);

        //Invoke callback
        onLookingDialogueCompleted.Invoke();

        isDialogueOnGoing = false;
    }

    /// <summary>
    /// onTutorialCompleted is replaced by the caller's callback, which may be null, hence the
    /// check.
    /// </summary>
    private void DoCompleteTutorialStep(bool sendScore)
    {
        // Flush dialogue queue
        pendingDialogueSteps.Clear();

        if(onTutorialCompleted != null)
        {
            // Invoke callback
            if(sendScore)
            {
                // The score uses currentCustomerStatus, so a tutorial customer dialogue must have
                // been run through StartDialogue first.
                onTutorialCompleted.Invoke(CalculateScore(currentCustomerStatus.happyness));
            }
            else
            {
                onTutorialCompleted.Invoke(null);
            }
        }

        isDialogueOnGoing = false;
    }

    private void DoUpdateCustomerReaction(CustomerState newState)
    {
        onCustomerReactionChange.Invoke(newState);
    }

    #region Button interactions

    /// <summary>
    /// The flag is cleared first so one click is taken once; finishing the typing turns it back on,
    /// while dismissing leaves it off until the next WriteText step.
    /// </summary>
    public void OnCustomDialogueAdvanceClicked()
    {
        isEverywhereInputEnabled = false;

        // If the caption text is still being written, skip to the end
        if(captionText.IsAnimating())
        {
            captionText.ShowFullText();

            isEverywhereInputEnabled = true;
        }
        // Otherwise, hide it and advance to the next step
        else
        {
            captionText.ClearText();

            AdvanceDialogueStep();
        }
    }

    /// <summary>
    /// In tutorial mode the store manager speaks first. The list is built now and SelectQuestion is
    /// queued; the panel close tween resumes the queue, while the buttons fade out at the same
    /// time.
    /// </summary>
    public void OnMakeQuestionClicked()
    {
        if(isInputEnabled)
        {
            isInputEnabled = false;
            // The queue was left empty with the hold cleared while the player chose; without
            // holding again here, the new steps would start on the next frame, before the panel
            // has closed.
            updateOnHold = true;

            // Tutorial step: StoreManager comments the need for questioning
            if(tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(tutorial.tutorialStoreManagerName, tutorial.tutorialBeforeQuestionSelect);
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});
            }

            // Built before the queue resumes, so ScrollViewAdjust in SelectQuestion finds the
            // entries.
            PopulateQuestionList();
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.SelectQuestion, waitUntilCompleted = true});

            UserInterfaceClose(true);
            ActionButtonsDisable();
        }
    }

    /// <summary>
    /// Same flow as the question button, for the device list; the tutorial line is formatted with
    /// the target device's name.
    /// </summary>
    public void OnMakeProposalClicked()
    {
        if(isInputEnabled)
        {
            isInputEnabled = false;
            updateOnHold = true;

            // Tutorial step: StoreManager waits user proposing the right device
            if(tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(tutorial.tutorialStoreManagerName, string.Format(tutorial.tutorialBeforeDeviceSelect, currentCustomerStatus.info.targetDevice.name));
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});
            }

            PopulateDeviceList();
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.SelectDevice, waitUntilCompleted = true});

            UserInterfaceClose(true);
            ActionButtonsDisable();
        }
    }

    /// <summary>
    /// Goes back to the action choice; disabled during the tutorial.
    /// </summary>
    public void OnBackButtonClicked()
    {
        if(isInputEnabled && !tutorialEnabled)
        {
            isInputEnabled = false;
            updateOnHold = true;

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.SelectAction, waitUntilCompleted = true});

            UserInterfaceClose(true);
            ScrollViewDisable();
        }
    }

    /// <summary>
    /// Player says an optional line, leaves, the bar closes and the dialogue is suspended; this
    /// caption opens with no delay because the player portrait is already on screen.
    /// </summary>
    public void OnPleaseWaitClicked()
    {
        if(isInputEnabled)
        {
            isInputEnabled = false;
            updateOnHold = true;

            if(!Registry.shortMessages || tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(playerAvatarName, sentences.GetRandom(sentences.userPleaseWait));
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
            }

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseBar, waitUntilCompleted = true});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.Send_Suspend, waitUntilCompleted = true});

            UserInterfaceClose(true);
            ActionButtonsDisable();

        }
    }

    /// <summary>
    /// Handles a click on a question entry; in tutorial mode only entries flagged for it are
    /// accepted.
    /// </summary>
    public void OnQuestionSelected(string questionRef, bool enabledForTutorial)
    {
        if(tutorialEnabled && !enabledForTutorial)
        {
            return;
        }

        if(isInputEnabled)
        {
            isInputEnabled = false;
            updateOnHold = true;

            // The question is not listed again, and the attempt is spent even when the reply is
            // the sorry line.
            currentCustomerStatus.remainingQuestionsList.Remove(questionRef);
            currentCustomerStatus.availableQuestionAttempt--;

            // No more questions available
            var answerText = currentCustomerStatus.availableQuestionAttempt < 0 ? sentences.GetRandom(sentences.customerSorryNoMoreDetails) : AnswerQuestion(questionRef);

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = currentCustomerInstance});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
            AddCaptionTextToPendingDialogue(currentCustomerStatus.info.name, answerText);
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = currentCustomerInstance});

            // Tutorial step: StoreManager asks user to wait until the next step
            if(tutorialEnabled && tutorialSelectStep == 1)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(tutorial.tutorialStoreManagerName, tutorial.tutorialBeforeWaitSelect);
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = storeManagerInstance});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});
            }

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.SelectAction, waitUntilCompleted = true});

            UserInterfaceClose(true);
            ScrollViewDisable();
        }
    }

    /// <summary>
    /// Handles a click on a device entry; in tutorial mode only the target device is accepted.
    /// </summary>
    public void OnDeviceSelected(Device deviceRef)
    {
        if(tutorialEnabled && !deviceRef.modelName.Equals(currentCustomerStatus.info.targetDevice.modelName))
        {
            return;
        }

        if(isInputEnabled)
        {
            isInputEnabled = false;
            updateOnHold = true;

            // Both changes happen before evaluation, so the branches below see the proposals left
            // after this one.
            currentCustomerStatus.remainingDeviceList.Remove(deviceRef.modelName);
            currentCustomerStatus.availableProposalAttempt--;

            // Player asks the device
            if(!Registry.shortMessages || tutorialEnabled)
            {
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, waitUntilCompleted = true});
                AddCaptionTextToPendingDialogue(playerAvatarName, string.Format(sentences.GetRandom(sentences.userDoYouLikeThis), deviceRef.name));
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
            }

            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance});
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = currentCustomerInstance});
            // The customer's caption opens before the outcome is known; each branch below adds the
            // reaction and the text lines.
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
            // Stored on the status, so CalculateScore later scores this latest proposal.
            currentCustomerStatus.happyness = EvaluatePhoneProposal(deviceRef);

            // Same count as in CalculateScore; with no question asked it is 0.
            var questionsUsed = GetMaxQuestionAttempt(currentCustomerStatus.info.difficulty) - Mathf.Max(0, currentCustomerStatus.availableQuestionAttempt);
            if(questionsUsed == 0)
            {
                // No need for further analysis.
                UserDataSync.syncAgent.GrantAchievement(AchievementsV0.NoTimeForQuestions);
            }
            else if(currentCustomerStatus.availableQuestionAttempt <= 0)
            {
                UserDataSync.syncAgent.GrantAchievement(AchievementsV0.Investigator);
            }
            // Answer!
            if(currentCustomerStatus.happyness == 1f)
            {
                // Read when each WriteText step runs, so it also applies to the player's question
                // line queued above.
                nextTalkAnimation = TalkAnimation.happy;

                if(questionsUsed == 0)
                {
                    UserDataSync.syncAgent.GrantAchievement(AchievementsV0.SellsGuru);
                }
                UserDataSync.syncAgent.GrantAchievement(AchievementsV0.MadeForEachOther);

                // Compared with ==, so it is granted only when the run reaches exactly 5.
                if(++perfectRow == 5)
                {
                    UserDataSync.syncAgent.GrantAchievement(AchievementsV0.DontStopMeNow);
                }

                // The shared count is raised on every perfect proposal; the achievement fires at
                // exactly 50.
                if(++Registry.totalPerfectDevices == 50)
                {
                    UserDataSync.syncAgent.GrantAchievement(AchievementsV0.KingOfSales);
                }

                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.Send_React, customerParameter = CustomerState.Happy});
                AddCaptionTextToPendingDialogue(currentCustomerStatus.info.name, sentences.GetRandom(sentences.customerItIsPerfect));
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = currentCustomerInstance});

                // Tutorial step: StoreManager commmends finalizing the tutorial and then closes it
                if(tutorialEnabled)
                {
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = storeManagerInstance});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                    AddCaptionTextToPendingDialogue(tutorial.tutorialStoreManagerName, tutorial.tutorialConclusion);
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = storeManagerInstance});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseBar, waitUntilCompleted = true});
                    // The tutorial ends with a scored step instead of Send_Complete, so
                    // onTutorialCompleted receives the result.
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EndTutorialWithScore, waitUntilCompleted = true});
                }
                else
                {
                    AddAdvertisement();

                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseBar, waitUntilCompleted = true});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.Send_Complete, waitUntilCompleted = true});
                }

                GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Gameplay:Customers:HappyHappy" });

                ScoreUIManager.moreHappyCount++;

            }
            // Good but could be better
            else if(currentCustomerStatus.happyness >= dislikeThreshold)
            {
                perfectRow = 0;

                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.Send_React, customerParameter = CustomerState.Perplexed});
                AddCaptionTextToPendingDialogue(currentCustomerStatus.info.name, sentences.GetRandom(sentences.customerThinkingAbout));

                // Set after its lines are queued, but read only when they run, so it still applies
                // to them.
                nextTalkAnimation = TalkAnimation.happy;
                
                UserDataSync.syncAgent.GrantAchievement(AchievementsV0.BetterCanBeDone);

                AddCaptionTextToPendingDialogue(currentCustomerStatus.info.name, sentences.GetRandom(sentences.customerFollowYourSuggestion));

                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = currentCustomerInstance});

                AddAdvertisement();

                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseBar, waitUntilCompleted = true});
                pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.Send_Complete, waitUntilCompleted = true});

                GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Gameplay:Customers:Happy" });

                ScoreUIManager.happyCount++;

            }
            // Did not like at all
            else
            {
                perfectRow = 0;

                // Bad result: the line is queued before knowing whether a retry is possible.
                AddCaptionTextToPendingDialogue(currentCustomerStatus.info.name, sentences.GetRandom(sentences.customerDoNotLikeThisPhone));

                // Still can choose another phone
                if(currentCustomerStatus.availableProposalAttempt > 0)
                {
                    nextTalkAnimation = TalkAnimation.discontent;
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = currentCustomerInstance});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance});

                    if(!Registry.shortMessages || tutorialEnabled)
                    {
                        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true});
                        AddCaptionTextToPendingDialogue(playerAvatarName, sentences.GetRandom(sentences.userLookForAlternative));
                        pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                    }

                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.SelectAction, waitUntilCompleted = true});

                }
                // Game over
                else
                {
                    // No proposals left: the customer leaves unhappy and the dialogue completes
                    // with a Bad result.
                    nextTalkAnimation = TalkAnimation.angry;

                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.Send_React, customerParameter = CustomerState.Unhappy});
                    AddCaptionTextToPendingDialogue(currentCustomerStatus.info.name, sentences.GetRandom(sentences.customerEnoughLeaveThisShop));

                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseCaption, waitUntilCompleted = true});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.ExitPortrait, gameObjectParameter = currentCustomerInstance});

                    AddAdvertisement();

                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.CloseBar, waitUntilCompleted = true});
                    pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.Send_Complete, waitUntilCompleted = true});

                    GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Gameplay:Customers:UnhappyUnhappy" });

                    ScoreUIManager.moreUnhappyCount++;
                }
            }

            // Panel and list close; the panel's completion resumes the queue.
            UserInterfaceClose(true);
            ScrollViewDisable();
        }
    }

    /// <summary>
    /// Integer Random.Range(1, 99) gives 1 to 98, so rate 0 never passes, rate 50 passes for 49 of
    /// 98 values (half), and rate 99 or 100 always passes.
    /// </summary>
    private void AddAdvertisement()
    {
        if (UnityEngine.Random.Range(1, 99) < advertisementRate)
        {
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.EnterPortrait, gameObjectParameter = playerAvatarInstance });
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.OpenCaption, delay = portraitTransitionTime * .5f, waitUntilCompleted = true });
            AddCaptionTextToPendingDialogue(playerAvatarName, sentences.GetRandom(sentences.userAdvertisement));
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.CloseCaption, waitUntilCompleted = true });
            pendingDialogueSteps.Add(new DialogueSteps { state = DialogueState.ExitPortrait, gameObjectParameter = playerAvatarInstance });
        }
    }
    
    /// <summary>
    /// Converted with ToString and played as Animator states on the customer portrait, so the names
    /// must match those states.
    /// </summary>
    enum TalkAnimation
    {
        talk,
        happy,
        discontent,
        angry
    }
        
    #endregion

    /// <summary>
    /// Clones a character prefab as a portrait: Walker removed at end of frame, renderers moved to
    /// the UI layer, toon shaders swapped for NGUI camera variants, placed under the portrait root
    /// at the off-screen locator.
    /// </summary>
    private GameObject InstantiatePortraitModel(CharacterAvatar prefab)
    {
        var instance = Instantiate(prefab.gameObject) as GameObject;
        StartCoroutine(DestroyWalkerFromInstance(instance));

        var portraitLayer = LayerMask.NameToLayer("UI");
        var portraitRenderers = instance.GetComponentsInChildren<Renderer>();

        for (var i = 0; i < portraitRenderers.Length; i++)
        {
            portraitRenderers[i].gameObject.layer = portraitLayer;

            // Reading .material gives each renderer its own material instance, so the swap doesn't
            // touch the prefab's shared material; renderers whose name contains "head" get the No
            // Color variant.
            if (portraitRenderers[i].material.shader.name.ToLower().Contains("toon"))
            {
                portraitRenderers[i].material.shader = Shader.Find(
                    portraitRenderers[i].gameObject.name.ToLower().Contains("head") ? "Toon/NGUI Camera No Color" : "Toon/NGUI Camera");
            }
        }

        instance.tag = "Untagged";
        // Parented first, then given a world position, so it starts exactly at the off-screen
        // locator whatever the root's transform.
        instance.transform.parent = portraitRootRef.transform;
        instance.transform.position = outOfScreenLocatorRef.transform.position;
        instance.transform.rotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;

        return instance;
    }

    /// <summary>
    /// Rebuilds the list from the remaining questions, one entry per question, 207.5 units apart
    /// downward (the third at -415). The first entry hides its BarGray child, and in tutorial mode
    /// every entry after the first is disabled.
    /// </summary>
    private void PopulateQuestionList()
    {
        ClearScrollView();

        var posCount = 0f;
        foreach(var question in currentCustomerStatus.remainingQuestionsList)
        {
            var questionRef = Instantiate(scrollViewQuestionPrefab) as GameObject;

            if(posCount == 0)
            {
                questionRef.transform.FindChild("BarGray").gameObject.SetActive(false);
            }

            questionRef.GetComponentInChildren<UILabel>().text = question;
            questionRef.GetComponent<QuestionHolderController>().SetReference(question);
            if(tutorialEnabled && posCount > 0)
            {
                questionRef.GetComponent<QuestionHolderController>().SetDisabled();
            }
            questionRef.transform.parent = scrollViewRoot.transform;
            questionRef.transform.localPosition = Vector3.down * posCount;
            questionRef.transform.localRotation = Quaternion.identity;
            questionRef.transform.localScale = Vector3.one;

            posCount += 207.5f;
        }
    }

    /// <summary>
    /// Walks Registry.devices in order, showing only models still available; the offset grows only
    /// for shown entries, so there are no gaps.
    /// </summary>
    private void PopulateDeviceList()
    {
        ClearScrollView();

        var posCount = 0f;
        foreach(var device in Registry.devices)
        {
            if(currentCustomerStatus.remainingDeviceList.Contains(device.modelName))
            {
                var deviceRef = Instantiate(scrollViewDevicePrefab) as GameObject;

                if(posCount == 0)
                {
                    deviceRef.transform.FindChild("BarGray").gameObject.SetActive(false);
                }

                deviceRef.GetComponent<DeviceHolderController>().SetHighlights(device.highligths);
                deviceRef.GetComponentInChildren<UILabel>().text = device.modelName;
                deviceRef.GetComponentInChildren<UITexture>().mainTexture = device.deviceImageLQ;
                deviceRef.GetComponent<DeviceHolderController>().SetReference(device);
                if(tutorialEnabled && !device.modelName.Equals(currentCustomerStatus.info.targetDevice.modelName))
                {
                    deviceRef.GetComponent<DeviceHolderController>().SetDisabled();
                }
                deviceRef.transform.parent = scrollViewRoot.transform;
                deviceRef.transform.localPosition = Vector3.down * posCount;
                deviceRef.transform.localRotation = Quaternion.identity;
                deviceRef.transform.localScale = Vector3.one;

                posCount += 207.5f;
            }
        }

    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount doesn't shrink during the loop
    /// and every old entry is removed; the old entries stay in the hierarchy alongside the new ones
    /// until then.
    /// </summary>
    private void ClearScrollView()
    {
        for(var i = 0; i < scrollViewRoot.transform.childCount; i++)
        {
            Destroy(scrollViewRoot.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Questions allowed per difficulty; unknown values throw.
    /// </summary>
    private int GetMaxQuestionAttempt(CustomerDifficulty diff)
    {
        switch(diff)
        {
            case CustomerDifficulty.Easy:
                return 3;
            case CustomerDifficulty.Medium:
                return 2;
            case CustomerDifficulty.Hard:
                return 1;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    /// <summary>
    /// Proposals allowed per difficulty; unknown values throw.
    /// </summary>
    private int GetMaxProposalAttempt(CustomerDifficulty diff)
    {

        switch(diff)
        {
            case CustomerDifficulty.Easy:
                return 5;
            case CustomerDifficulty.Medium:
                return 3;
            case CustomerDifficulty.Hard:
                return 1;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void AddCaptionTextToPendingDialogue(string speakerName, string fullText)
    {
        var texts = fullText.Split('|');

        for(var i = 0; i < texts.Length; i++)
        {
            pendingDialogueSteps.Add(new DialogueSteps{state = DialogueState.WriteText, phraseParameter = new DialoguePhrase{name = speakerName, text = texts[i]}, waitUntilCompleted = true});
        }
    }
}
