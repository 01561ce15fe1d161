/*
 * Runs the in-game tutorial. Each step is a UITutorialStep stored in a dictionary under its ID,
 * holding a text key, an optional target to point at and offsets for the bubble and pointer.
 * setActive(true) builds the steps once, marking each as shown if TutorialState already has it
 * completed. showStep displays a step only if it hasn't been shown, and saves it as completed
 * right away. Showing a step places the bubble, points a pulsing pointer at the target and may
 * show a button overlay. hide stops the pulse and deactivates it all. The first three screens
 * chain through OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameAnalyticsSDK;
using com.velvovik.soliatire;
using com.velvovik.solitaire.utils;
using com.velvovik.solitaire.data.state;

namespace com.velvovik.solitaire.ui
{
    public class UITutorialManager : MonoBehaviour
    {
        public CanvasScaler tutorialCanvasScaler;
        public GameObject buttonOverlay;

        public GameObject bubble;
        public Text bubbleText;
        public GameObject pointer;

        /// <summary>
        /// Scene objects the pointer aims at. createSteps copies each one into its step, and a step
        /// left without one gets no pointer.
        /// </summary>
        public GameObject FirstWin2Target = null;
        public GameObject FirstWin3Target = null;
        public GameObject ProfileAchievementTarget = null;
        public GameObject ProfileMysteryBoxTarget = null;
        public GameObject ProfileWatchAdsTarget = null;
        public GameObject ProfileXTarget = null;
        public GameObject DailyChallengeTarget = null;
        
		/// <summary>
		/// Step IDs. Each one serves as the dictionary key, the TutorialState key, the analytics
		/// event suffix and the tracked client event.
		/// </summary>
		public const string FIRST_SCREEN_1 = "FIRST_SCREEN_1";
        public const string FIRST_SCREEN_2 = "FIRST_SCREEN_2";
        public const string FIRST_SCREEN_3 = "FIRST_SCREEN_3";
        public const string FIRST_WIN = "FIRST_WIN";
		public const string PROFILE_ACHIEVEMENT = "PROFILE_ACHIEVEMENT";
		public const string ACHIEVEMENTS_CLAIM = "ACHIEVEMENTS_CLAIM";
		public const string PROFILE_MYSTERY = "PROFILE_MYSTERY";
		public const string WATCH_ADS = "WATCH_ADS";
		public const string THEME_SELECT = "THEME_SELECT";
		public const string PROFILE_X = "PROFILE_X";
		public const string NEW_GAME_CHALLENGE = "NEW_GAME_CHALLENGE";
		public const string CHALLENGE_BAR = "CHALLENGE_BAR";

        /// <summary>
        /// Assigned in Start, so instance returns null before this component has started.
        /// </summary>
        private static UITutorialManager _instance;
        /// <summary>
        /// The step on screen, or null. hide clears it, and showStep's return value is read from
        /// it.
        /// </summary>
        private UITutorialStep _activeStep;
        private Dictionary<string, UITutorialStep> _dictSteps;
        private float _fScaleX = 1;
        private float _fScaleY = 1;
        /// <summary>
        /// Gate for showStep: no step is shown until setActive(true) has been called.
        /// </summary>
        private bool _isSetToActiveInConfig = false;

        /// <summary>
        /// Bubble world position captured in Start. Each step's offset is added to this base, so
        /// offsets never add up from one step to the next.
        /// </summary>
        Vector3 _v3BubblePos;
        Vector3 _v3PointerScale;

        #region properties
        public static UITutorialManager instance
        {
            get { return _instance; }
        } 
        #endregion

        /// <summary>
        /// Start creates the dictionary that createSteps fills, so setActive(true) must come after
        /// Start. Start ends by hiding the tutorial object, which stays hidden until a step is
        /// shown.
        /// </summary>
        void Start()
        {
            _instance = this;
            _dictSteps = new Dictionary<string, UITutorialStep>();

            _v3BubblePos = bubble != null ? bubble.transform.position : Vector3.zero;
            // The pointer's rest scale, which each pulse grows from.
            _v3PointerScale = pointer != null ? pointer.transform.localScale : Vector3.one;

			if (!Utils.isPhone)
			{
				gameObject.transform.localScale = MainGame.UIScale;
			}

            updateCanvasSettings();
            
            buttonOverlay.SetActive(false);
            gameObject.SetActive(false);
        }

        #region custom methods

        /// <summary>
        /// Copies the main canvas scaler settings so the tutorial overlay lines up with the main
        /// UI. showStep calls this again before each step.
        /// </summary>
        private void updateCanvasSettings()
        {
            // Needs to updated in case user resized canvas in long session
            tutorialCanvasScaler.referenceResolution = MainGame.instance.mainCanvasScaler.referenceResolution;
            tutorialCanvasScaler.matchWidthOrHeight = MainGame.instance.mainCanvasScaler.matchWidthOrHeight;
            tutorialCanvasScaler.scaleFactor = MainGame.instance.mainCanvas.scaleFactor;
        }

        public void setActive(bool active)
        {
            _isSetToActiveInConfig = active;

            if(_isSetToActiveInConfig)
            {
                //Size of canvas
                _fScaleX = (float)Screen.width / 640;
                // Example: on a 1280 x 2272 screen, both ratios are 2.
                _fScaleY = (float)Screen.height / 1136;

                // createSteps returns early if steps already exist, so a later setActive(true)
                // keeps the first set and its shown flags.
                createSteps();
            }
        }
        
        #region button events
        public void OnClick()
        {
            // The ID is read before hide because hide clears _activeStep. Only FIRST_SCREEN_1 and
            // FIRST_SCREEN_2 lead to another step; any other step just closes.
            string sCurrentID = _activeStep != null ? _activeStep.stepID : string.Empty;
            hide();

			if(sCurrentID == FIRST_SCREEN_1)
			{
				showStep(FIRST_SCREEN_2);
			} else if(sCurrentID == FIRST_SCREEN_2)
			{
				showStep(FIRST_SCREEN_3);
			}
        }
        #endregion

        public bool showStep(string id)
        {
            //Return if this step should not be activated
            if(!_isSetToActiveInConfig)
            {
                return false;
            }

            //Deactivate current step
            if(gameObject.activeSelf)
            {
                // This hide also runs the FIRST_SCREEN_3 side effects if that step was on screen.
                hide();
            }

            updateCanvasSettings();

            UITutorialStep step = null;
            _dictSteps.TryGetValue(id, out step);

            // Unknown IDs and steps already shown fall through to the else branch. Since
            // completion is recorded in TutorialState, a step built later as shown is never
            // displayed again.
            if(step != null && !step.hasBeenShown)
            {
                // Log that the tutorial step is run
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:" + id);

                _activeStep = step;
                step.hasBeenShown = true;
                
                //Serialize flag to disk
                TutorialState.setStepCompleted(id);
                
                // Setup the text and position it on the screen
                bubbleText.text = GameDictionary.instance.getKey(step.sTextID);
                positionBubble();
                
                // Position and rotate the pointer
                // If the pointer is activated, it will animate
                positionPointer();

                bubble.SetActive(true);
                gameObject.SetActive(true);
                // Only the three first-screen steps set showOverlay.
                buttonOverlay.SetActive(step.showOverlay);

                SolitaireClient.instance.TrackEvent(id);
            }
            else
            {
                hide();
            }
            
            // Returns true when the step was shown. Returns false when the tutorial is off, the ID
            // is unknown or the step was already shown, because hide nulls _activeStep in the last
            // two cases.
            return _activeStep != null;
        }

        public void hide()
        {
            hidePointer();
            
			UITutorialStep step = null;
			_dictSteps.TryGetValue(FIRST_SCREEN_3, out step);

			// Compares by reference against the FIRST_SCREEN_3 step. The offer flag is therefore
			// set whenever that step closes, whether through OnClick, another showStep or a direct
			// hide.
			if(step != null && _activeStep == step)
			{
				//start the offer window presentation first time
                PlayerPrefs.SetInt("ReadyToPresentOffer", 1);
				PlayerPrefs.Save();

				// The remove-ads popup opens only when UserState.showAds is set. The PlayerPrefs
				// flag is saved either way.
				if( UserState.showAds )
					UIRemoveAds._instance.Open();
			}

            _activeStep = null;
            buttonOverlay.SetActive(false);
            gameObject.SetActive(false);
        }

        private void positionBubble()
        {
            if (bubble != null && _activeStep != null)
            {
                Vector3 v3Offset = Vector3.zero;
                // A matchWidthOrHeight of 0 (match width) picks the portrait offset; any other
                // value picks the landscape one.
                if (tutorialCanvasScaler.matchWidthOrHeight == 0)
                {
                    v3Offset = _activeStep.bubbleOffsetPortrait;
                }
                else
                {
                v3Offset = _activeStep.bubbleOffsetLandscape;
                }
                // Example: an offset of (0, 30), with UIScale.y at 1 and scaleFactor at 2, puts
                // the bubble 60 units above its base.
                v3Offset.x *= MainGame.UIScale.x * tutorialCanvasScaler.scaleFactor;
                v3Offset.y *= MainGame.UIScale.y * tutorialCanvasScaler.scaleFactor;

                bubble.transform.position = _v3BubblePos + v3Offset;
            }
        }

        private void hidePointer()
        {
            if (pointer != null)
            {
                LeanTween.cancel(pointer);
                pointer.SetActive(false);
            }
        }

        private void positionPointer()
        {
            // A step with no target returns here, so the pointer is neither shown nor animated.
            if (pointer == null || _activeStep == null || _activeStep.goTarget == null)
            {
                return;
            }
            
			pointer.SetActive(true);
			pointer.transform.rotation = Quaternion.Euler(_activeStep.pointerRotation);
			
			//Offset position
			
			Vector3 v3TargetPos = _activeStep.goTarget.transform.position;

			// The offset is relative to the target. Example: FIRST_SCREEN_3's (100, 0), with
			// UIScale.x at 1 and scaleFactor at 1.5, places the pointer 150 units right of its
			// target.
			Vector3 v3Offset = _activeStep.pointerOffset;
			//Ofset should be omulitlplied by canvas scale (not device screen size)
			v3Offset.x *= MainGame.UIScale.x * tutorialCanvasScaler.scaleFactor;
			v3Offset.y *= MainGame.UIScale.y * tutorialCanvasScaler.scaleFactor;

			
			//Ignore z
			Vector3 v3PointerPos = pointer.transform.position;
			v3PointerPos.x = v3TargetPos.x + v3Offset.x;
			v3PointerPos.y = v3TargetPos.y + v3Offset.y;

			pointer.transform.position = v3PointerPos;
			
			// After placement, a local y beyond ±500 gets 250 added. For example, -600 becomes
			// -350 and 600 becomes 850.
			if (Mathf.Abs(pointer.transform.localPosition.y) > 500)
			{
				// Hack for objs that are out of range, move it up or down a bit (local coordinates)
				v3PointerPos = pointer.transform.localPosition;
				v3PointerPos.y += 250;
				pointer.transform.localPosition = v3PointerPos;
			}
			
            animate();
        }

        private void animate()
        {
            //Animate pointer
            if (pointer == null)
            {
                return;
            }

            // Each half of the pulse lasts 0.35 s, so growing by 10% and shrinking back takes 0.7
            // s.
            float fDuration = 0.35f;
            float fScaleAmount = 1.1f;
            
            // Cancelling first keeps repeated calls from stacking tweens, and a pulse cut short
            // goes back to the rest scale, so the scale never grows from one step to the next.
            LeanTween.cancel(pointer);
            pointer.transform.localScale = _v3PointerScale;
            Vector3 scaleCur = pointer.transform.localScale;
            Vector3 scaleBig = new Vector3(scaleCur.x * fScaleAmount, scaleCur.y * fScaleAmount, scaleCur.z * fScaleAmount);

            // Each shrink's completion calls animate again, so the pulse repeats until hidePointer
            // cancels the tweens on the pointer.
            LeanTween.scale(pointer, scaleBig, fDuration).setEase(LeanTweenType.easeInOutSine).setOnComplete(() => {

                LeanTween.scale(pointer, scaleCur, fDuration).setEase(LeanTweenType.easeInOutSine).setOnComplete(() => {

                    animate();

                });

            });
            
        }

		// Set up the steps for the tutorial
        private void createSteps()
        {
            // This guard makes the method run once. Without it, getStep's Dictionary.Add would
            // throw on the repeated IDs.
            if(_dictSteps.Count > 0)
            {
                return;
            }
            
			
            UITutorialStep step = getStep(FIRST_SCREEN_1, "TUTORIAL_FIRST_SCREEN_1");
            step.showOverlay = true;

            step = getStep(FIRST_SCREEN_2, "TUTORIAL_FIRST_SCREEN_2");
            step.showOverlay = true;
            step.goTarget = FirstWin2Target;
            step.pointerOffset = new Vector3(-77.0f, -104.0f, 0);
			step.pointerRotation = new Vector3(0, 0, 45);
			
            step = getStep(FIRST_SCREEN_3, "TUTORIAL_FIRST_SCREEN_3");
            step.showOverlay = true;
            step.goTarget = FirstWin3Target;
			step.pointerOffset = new Vector3(100, 0, 0);			
			step.pointerRotation = new Vector3(0, 0, -180);

			// FIRST_WIN, ACHIEVEMENTS_CLAIM, THEME_SELECT and CHALLENGE_BAR set no target, so they
			// show text only, with no pointer.
			step = getStep(FIRST_WIN, "TUTORIAL_FIRST_WIN");
			
			step = getStep(PROFILE_ACHIEVEMENT, "TUTORIAL_PROFILE_ACHIEVEMENT");
			step.goTarget = ProfileAchievementTarget;
			step.pointerOffset = new Vector3(0, -140.0f, 0);
			step.pointerRotation = new Vector3(0, 0, 0);
			step.bubbleOffsetPortrait = new Vector3(0, 30, 0);
			step.bubbleOffsetLandscape = new Vector3(0, 0, 0);

			step = getStep(ACHIEVEMENTS_CLAIM, "TUTORIAL_ACHIEVEMENTS_CLAIM");

			step = getStep(PROFILE_MYSTERY, "TUTORIAL_PROFILE_MYSTERY");
			step.goTarget = ProfileMysteryBoxTarget;
			step.pointerOffset = new Vector3(0, 180, 0);
			step.pointerRotation = new Vector3(0, 0, -90);
			step.bubbleOffsetPortrait = new Vector3(0, -30, 0);
			step.bubbleOffsetLandscape = new Vector3(0, 0, 0);

			step = getStep(WATCH_ADS, "TUTORIAL_WATCH_ADS");
			step.goTarget = ProfileWatchAdsTarget;
			step.pointerOffset = new Vector3(0, -140.0f, 0);
			step.pointerRotation = new Vector3(0, 0, -180);
			step.bubbleOffsetPortrait = new Vector3(0, 30, 0);
			step.bubbleOffsetLandscape = new Vector3(0, 0, 0);

			step = getStep(THEME_SELECT, "TUTORIAL_THEME_SELECT");
			step.bubbleOffsetPortrait = new Vector3(0, 50, 0);
			step.bubbleOffsetLandscape = new Vector3(0, 50, 0);
			
			step = getStep(PROFILE_X, "TUTORIAL_PROFILE_X");
			step.goTarget = ProfileXTarget;
			step.pointerOffset = new Vector3(0, -90.0f, 0);
			step.pointerRotation = new Vector3(0, 0, 90);
			step.bubbleOffsetPortrait = new Vector3(155, 0, 0);
			step.bubbleOffsetLandscape = new Vector3(130, -30, 0);
			
			step = getStep(NEW_GAME_CHALLENGE, "TUTORIAL_NEW_GAME_CHALLENGE");
			step.goTarget = DailyChallengeTarget;
			step.pointerOffset = new Vector3(-160, 0, 0.0f);
			step.pointerRotation = new Vector3(0, 0, 0);
			step.bubbleOffsetPortrait = new Vector3(0, 260, 0);
			step.bubbleOffsetLandscape = new Vector3(0, 150, 0);
			
			step = getStep(CHALLENGE_BAR, "TUTORIAL_CHALLENGE_BAR");
			step.bubbleOffsetPortrait = new Vector3(0, 290, 0);
			step.bubbleOffsetLandscape = new Vector3(0, 180, 0);
        }

        /// <summary>
        /// Builds a step, takes its completed flag from TutorialState and registers it under its
        /// ID. The ID must be new, or Add throws.
        /// </summary>
        private UITutorialStep getStep(string id, string textID)
        {
            bool shown = TutorialState.getStepCompleted(id);

            UITutorialStep step = new UITutorialStep(id, shown);
            step.sTextID = textID;
            _dictSteps.Add(id, step);

            return step;
        }
        #endregion
    }

    /// <summary>
    /// Plain data for one tutorial step. The constructor sets everything except the ID and shown
    /// flag to empty, false, null or zero, and createSteps fills in the rest.
    /// </summary>
    public class UITutorialStep
    {
        public string stepID;
        /// <summary>
        /// When true, showStep skips the step. It starts from TutorialState and is set once the
        /// step is shown.
        /// </summary>
        public bool hasBeenShown;

        public string sTextID;
        public bool showOverlay;
        
        public GameObject goTarget;
        public Vector3 pointerOffset;
        public Vector3 pointerRotation;
        public Vector3 bubbleOffsetPortrait;
        public Vector3 bubbleOffsetLandscape;

        public UITutorialStep(string id, bool shown)
        {
            stepID = id;
            hasBeenShown = shown;

            sTextID = string.Empty;
            showOverlay = false;
            goTarget = null;
            pointerOffset = Vector3.zero;
            pointerRotation = Vector3.zero;
            bubbleOffsetPortrait = Vector3.zero;
            bubbleOffsetLandscape = Vector3.zero;
        }
    }
}
