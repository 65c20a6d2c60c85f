/*
 * Runs the tutorial overlay. OpenStep freezes the town and shows one of seven canvas-group steps,
 * cross-fading from any step already open. CloseTutorial fades the current step out, resumes the
 * town and holds back the next generated problem. While the town runs, Update checks whether the
 * player has solved a step since reading the first problem. If not, it briefly freezes play to
 * flash the CheckHints panel, with ever longer gaps between reminders.
 */
using UnityEngine;
using Piedone;
using DG.Tweening;
using UnityEngine.UI;
using Gamelogic.Grids;
using TMPro;
using DG.DeAudio;
using Piedone.Tweening;
using TouchScript.Gestures;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TouchScript.Utils.Geom;

public class Tutorial : MonoBehaviour {

	[Header( "YouAreHere" )]
	public CanvasGroup YouAreHere;
	public Image YouAreHerePlayerImage;
	public TextMeshProUGUI YouAreHereTitle;
	public TextMeshProUGUI YouAreHereDescription;
	[Header( "TapToPlay" )]
	public CanvasGroup IntroTap;
	public Image Building;
	[Header("Problems")]
	public CanvasGroup Problems;
	public TextMeshProUGUI ProblemsDescription;
	[Header( "Solutions" )]
	public CanvasGroup Solutions;
	[Header( "PersonalSolutions" )]
	public CanvasGroup PersonalSolutions;
	[Header( "StateOfMind" )]
	public CanvasGroup StateOfMind;
	[Header( "TutorialEnd" )]
	public CanvasGroup TutorialEnd;
	[Header( "CheckHints" )]
	public CanvasGroup CheckHints;

	/// <summary>
	/// Both are set from outside; FinishedReadingFirstProblem stays at -1 until a time is recorded,
	/// which keeps the reminder off.
	/// </summary>
	public bool SolvedAtLeastOneStep;
	public float FinishedReadingFirstProblem = -1f;
	/// <summary>
	/// Extra seconds added before the next reminder; doubled after each one.
	/// </summary>
	int delay = 5;
	public static Tutorial I;
	CanvasGroup CurrentOpen;

	void Awake() {
		if( I == null ) {
			I = this;
		}
	}

    void Update() {
		if( TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING ) { return; }
		// Worked case: with FinishedReadingFirstProblem at 100, the reminder fires once Time.time
		// passes 117; at 117.1 with delay 5 it becomes 122.1, so the next reminder needs Time.time
		// past 139.1, and delay becomes 10.
		if( SolvedAtLeastOneStep == false && FinishedReadingFirstProblem > 0 && ( ProblemGenerator.I.CurrentProblem != null ) && ( Time.time - FinishedReadingFirstProblem ) > 17f ) {
			if( TownSceneManager.I.TownState != TownSceneManager.TownSceneState.FROZEN ) {
				FinishedReadingFirstProblem = Time.time + delay;
				delay = delay * 2;
				// The town stays frozen for the whole fade, punch, wait and fade sequence and is
				// set RUNNING again only in the last callback.
				TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;
				CheckHints.gameObject.SetActive( true );
				CheckHints.DOFade( .8f, .5f ).OnComplete( () => {
					CheckHints.transform.DOPunchPosition( new Vector3( 0f, 100f, 0f ), 2f, 3, .3f );
					// The trailing true makes the 2-second wait ignore Time.timeScale.
					DOVirtual.DelayedCall( 2f, () => {
						CheckHints.DOFade( 0f, .8f ).OnComplete( () => {
							CheckHints.gameObject.SetActive( false );
							TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
							return;
						} );
						return;
					}, true );
					return;
				} );
			}
		}
		return;
	}

	public void OpenStep( int step ) {
		OpenStep( step, 1f );
	}
	/// <summary>
	/// fade is the fade-in time of the new step; a step already open first fades to 0.7 alpha over
	/// half a second and is hidden, and only then is the new one opened.
	/// </summary>
	public void OpenStep( int step, float fade ) {
		TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;
		this.gameObject.SetActive( true );
		if( CurrentOpen != null ) {
			CurrentOpen.DOFade( 0.7f, .5f ).OnComplete( () => {
				CurrentOpen.gameObject.SetActive( false );
				CurrentOpen = null;
				DoOpen( step, fade );
				return;
			} );
		} else {
			DoOpen( step, fade );
		}
	}

	private void DoOpen( int step, float fade ) {
		// Each case picks the canvas group for the step and fills any text from the player's name
		// and sprite; step 2 punches the Building image upward five times.
		switch( step ) {
			case 1:
				CurrentOpen = YouAreHere;
				YouAreHereTitle.text = "Welcome " + PlayerController.I.PlayerName;
				YouAreHereDescription.text = "You now live in this town and things will happen in your life.\n\nLearn how to deal with new people, places and situations in order to maintain your health and wellbeing. ";
				YouAreHerePlayerImage.sprite = PlayerController.I.Sprite.sprite;
				break;
			case 2:
				CurrentOpen = IntroTap;
				var tImage = Building.transform.DOPunchPosition( new Vector3( 0f, 100f, 0f ), 2f, 3, .3f ).SetLoops( 5 );
				break;
			case 3:
				CurrentOpen = Problems;
				ProblemsDescription.text = "The game will generate new problems for " + PlayerController.I.PlayerName + " all the time. Try to solve them going to the right places and people!\n\nRight and wrong places and people where to go are shown here as HINTS.";
				break;
			case 4:
				CurrentOpen = Solutions;
				break;
			case 5:
				CurrentOpen = PersonalSolutions;
				break;
			case 6:
				CurrentOpen = StateOfMind;
				break;
			case 7:
				CurrentOpen = TutorialEnd;
				break;
		}
		// Every step starts at alpha 0.2, so it fades in from partly visible.
		CurrentOpen.alpha = 0.2f;
		CurrentOpen.gameObject.SetActive( true );
		CurrentOpen.DOFade( 1f, fade );
	}

	/// <summary>
	/// Plays the exit sound, then fades the open step out over half a second; CurrentOpen keeps
	/// pointing at the hidden step.
	/// </summary>
	public void CloseTutorial() {
		DeAudioManager.Play( TownSceneManager.I.MessageExit );
		CurrentOpen.DOFade( 0f, .5f ).OnComplete( () => {
			// Only the step hides: the tutorial stays active so that its Update can nudge towards the hints.
			CurrentOpen.gameObject.SetActive( false );
			ProblemGenerator.I.LastTimeGeneratedProblem = Time.time - TownSceneManager.I.NewProblemCheckTime + 5f; // wait for 5 seconds to new problems
			TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
			return;
		} );
		return;
	}
}
