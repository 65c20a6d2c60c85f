/*
 * Drives the town scene: it holds inspector references to buildings, UI panels, colours, audio and
 * tuning values, and exposes them through the static I. It also owns the scene state that other
 * scripts read before acting. Awake indexes the sprite arrays by asset name. The first Update does
 * the one-time setup: it randomises the starting scores in GameSession, places the player at home,
 * starts background music and leaves the town FROZEN until something switches it to RUNNING. The
 * remaining public methods are button handlers for camera zoom, pause, quit and restart.
 */
using System;
using System.Collections.Generic;
using Gamelogic.Grids;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using DG.DeAudio;
using DG.Tweening;
using TMPro;

public class TownSceneManager : MonoBehaviour {

	/// <summary>
	/// Zoom levels stepped by ZoomPlus and ZoomMinus; the tweens below use orthographic sizes 4, 6
	/// and 7 for SMALL, MEDIUM and LARGE.
	/// </summary>
	public enum CameraZoomState
	{
		SMALL,
		MEDIUM,
		LARGE
	}

	/// <summary>
	/// TO_BE_SETUPPED triggers the one-time setup in Update; afterwards the scene toggles between
	/// RUNNING and FROZEN, and input handling and the tutorial check this value.
	/// </summary>
	public enum TownSceneState
	{
		TO_BE_SETUPPED,
		RUNNING,
		FROZEN
	}

	public enum GamePlayState
	{
		PLAYING,
		WON,
		LOST
	}

	[Header( "Scene Elements" )]
	public Transform Characters;

	Light MainLight;

	[Header( "Town Elements" )]
	public SpriteRenderer COMMERCIAL_CENTER;
	public SpriteRenderer SOCIAL_CENTER;
	public SpriteRenderer POLICE;
	public SpriteRenderer SPORT_YARD;
	public SpriteRenderer HOME;
	public SpriteRenderer PUB;
	public SpriteRenderer TOMS_HOUSE;
	public SpriteRenderer CINDYS_HOUSE;
	public SpriteRenderer DANNYS;
	public SpriteRenderer GRANNY;
	public SpriteRenderer COOL_GUY;
	public SpriteRenderer HOSPITAL;
	public SpriteRenderer SCHOOL;
	public SpriteRenderer SCHOOL_YARD;
	public SpriteRenderer PLAZA;

	public SpriteRenderer SOCIAL_NETWORK_ACTIVITY;
	public SpriteRenderer CURATE_MY_LOOKS;
	public SpriteRenderer USE_SMARTPHONE;
	public SpriteRenderer MOVIES_MUSIC_READING;

	[Header( "UI Elements" )]
	public CanvasGroup TownMessage;
	public TextMeshProUGUI TownMessageText;
	public ProblemPanelManager ProblemPanelManager;
	public PlayStartManager PlayStartManager;
	public MessageManager MessageManager;
	public RectTransform VersionLabel;
	public RectTransform UICanvas;
	public RectTransform SettingsPanel;
	public RectTransform StateOfMind;
	public Image StateOfMindBackgroundImage;
	public Image StateOfMindButtonImage;
	public TextMeshProUGUI StateOfMindScore;
	public CanvasGroup WorldInfoWrapper;
	public WorldInfoManager WorldInfoManager;
	public Image WorldInfoWrapperImage;
	public RectTransform Tutorial;
	public PersonalSpaceManager PersonalSpaceManager;
	public RectTransform SoMSelf;
	public RectTransform SoMFamily;
	public RectTransform SoMFriends;
	public RectTransform SoMSchool;
	public Sprite[] StateOfMinds;
	public RectTransform Timer;
	public Image TimerFiller;
	public Image TimerInternalImage;
	public TextMeshProUGUI TimerText;
	public Image PauseOrResumeGameImage;
	public Sprite PauseSprite;
	public Sprite PlaySprite;

	[Header( "UI colors" )]
	public Color SelectedButtonColor;
	public Color DefaultMessageBacgroundColor;
	public Color ProblemGravity0;
	public Color ProblemGravity1;
	public Color ProblemGravity2;
	public Color ProblemGravity3;

	[Header( "Game play colors" )]
	public Color ShadowColor;

	[Header( "Sprites" )]
	public Sprite[] characters;
	public Sprite[] Players;

	[Header( "Prefabs" )]
	public Transform TownCellPrefab;
	public Transform NPCPrefab;
	public Transform Spotlight;
	public RectTransform UIImage;

	[Header( "Feel" )]
	public float PlayerWalkBasicSpeed = 0.1f;
	public float CharacterWalkBasicSpeed;
	public float FeelBasicCharacterCheckTime = 0.5f;
	public float NewProblemCheckTime = 5f;
	public float ProblemGetWorseTime = 15f;
	public int MinZoom = 3;
	public int MaxZoom = 9;
	public float UIPanelFadeTime = 0.3f; 
	public float CheckForPlayerInterval = 0.3f;

	[Header( "Global constants" )]
	public float ScreenReferenceWidth;
	public float ScreenReferenceHeight;

	[Header( "Global audio files" )]
	public DeAudioClipData[] BackgroundsAudio;
	public DeAudioClipData[] UIAudio;
	public DeAudioClipData[] CharactersAudio;
	public DeAudioClipData[] SceneAudio;
	public DeAudioClipData NewProblem;
	public DeAudioClipData PositiveStep;
	public DeAudioClipData NegativeEnding;
	public DeAudioClipData PositiveEnding;
	public DeAudioClipData MessageEnter;
	public DeAudioClipData MessageExit;
	public DeAudioClipData SoMEnter;
	public DeAudioClipData SoMExit;
	public DeAudioClipData SocialNetworkActivityClip;
	public DeAudioClipData CurateMyLooksClip;
	public DeAudioClipData MoviesMusicReadingClip;
	public DeAudioClipData UseSmartphoneClip;
	public DeAudioClipData StarGainedClip;
	public DeAudioClipData StarLostClip;
	public DeAudioClipData BuildingSelect;
	public DeAudioClipData ButtonClick;

	[Header( "Config" )]
	public GameSettings Settings;

	[Header( "Others / don't set" )]
	public TownSceneState TownState;
	public GamePlayState PlayState;
	public TownSceneState TownStateBeforeInfo;
	/// <summary>
	/// Singleton reference set by the first instance to wake; a later instance leaves it pointing
	/// at the first.
	/// </summary>
	public static TownSceneManager I;
	public Canvas Canvas;
	public CanvasScaler CanvasScaler;
	public CameraZoomState CameraZoom;

	public Dictionary<string, Sprite> SoMByname = new Dictionary<string, Sprite>();
	public Dictionary<string, Sprite> CharactersByname = new Dictionary<string, Sprite>();
	public Dictionary<string, Sprite> PlayersByname = new Dictionary<string, Sprite>();

	void Awake() {
		if( I == null ) {
			I = this;
		}
		TownState = TownSceneState.TO_BE_SETUPPED;
		// UICanvas must carry both a Canvas and a CanvasScaler; the scaler's reference resolution
		// overwrites any inspector value of ScreenReferenceWidth and ScreenReferenceHeight.
		Canvas = UICanvas.GetComponent<Canvas>();
		CanvasScaler = UICanvas.GetComponent<CanvasScaler>();
		ScreenReferenceWidth = CanvasScaler.referenceResolution.x;
		ScreenReferenceHeight = CanvasScaler.referenceResolution.y;

		// Dictionary.Add throws on a repeated key, so sprite names must be unique within each
		// array.
		for( int i = 0; i < StateOfMinds.Length; i++ ) {
			SoMByname.Add( StateOfMinds[i].name, StateOfMinds[i] );
		}
		for( int i = 0; i < characters.Length; i++ ) {
			CharactersByname.Add( characters[i].name, characters[i] );
		}
		for( int i = 0; i < Players.Length; i++ ) {
			PlayersByname.Add( Players[i].name, Players[i] );
		}
	}
	//
	// Update is called once per frame
	//
	void Update() {
		// Runs once, because the state leaves TO_BE_SETUPPED straight away; doing this in Update
		// rather than Awake means the Awake of every object loaded with the scene has already run.
		if( TownState == TownSceneState.TO_BE_SETUPPED ) {
			CameraZoom = CameraZoomState.MEDIUM;
			// The town starts FROZEN; play begins only when another script or PauseOrResumeGame
			// sets it to RUNNING.
			TownState = TownSceneState.FROZEN;
			// Builds text such as "Name 1.2.3" from VersionName, MajorVersion, MinorVersion and
			// Build.
			VersionLabel.GetComponent<TextMeshProUGUI>().text = Settings.VersionName + " " + Settings.MajorVersion + "." + Settings.MinorVersion + "." + Settings.Build;
			// enable stuff //
			NPCPlots.I.Setup();
			// Random.Range with int arguments excludes the upper bound, so each offset is 0 to 4:
			// Family and MySelf start at 3–7, Friends and School at 2–6.
			GameSession.I.Family = 3 + UnityEngine.Random.Range( 0, 5 );
			GameSession.I.Friends = 2 + UnityEngine.Random.Range( 0, 5 );
			GameSession.I.MySelf = 3 + UnityEngine.Random.Range( 0, 5 );
			GameSession.I.School = 2 + UnityEngine.Random.Range( 0, 5 );
			PlayerController.I.Setup( TownMap.Home() );

			// Panels are set active or inactive explicitly here; world info, personal space and
			// the tutorial start hidden.
			ProblemPanelManager.gameObject.SetActive( true );
			ProblemPanelManager.GetComponent<ProblemPanelManager>().UpdateDescriptionAndState( false );
			MessageManager.gameObject.SetActive( true );
			WorldInfoWrapper.gameObject.SetActive( false );
			PersonalSpaceManager.gameObject.SetActive( false );
			Tutorial.gameObject.SetActive( false );
			StateOfMindPanelManager.I.UpdateStateOfMind( true );
			// game start //
			DeAudioManager.Play( DeAudioGroupId.Generic_A, BackgroundsAudio[UnityEngine.Random.Range( 0, BackgroundsAudio.Length )].clip, 1.0f, 1.0f, true );
			PlayStartManager.gameObject.SetActive( true );
		}
	}
	#region Quick Actions
	/// <summary>
	/// Zooms in one level over 2 seconds: LARGE goes to MEDIUM and MEDIUM to SMALL; at SMALL
	/// nothing happens.
	/// </summary>
	public void ZoomPlus() {
		switch( CameraZoom ) {
			case CameraZoomState.MEDIUM:
			UnityEngine.Camera.main.DOOrthoSize( 4f, 2f );
			CameraZoom = CameraZoomState.SMALL;
			break;
			case CameraZoomState.LARGE:
			UnityEngine.Camera.main.DOOrthoSize( 6f, 2f );
			CameraZoom = CameraZoomState.MEDIUM;
			break;
		}

	}

	/// <summary>
	/// Zooms out one level and recentres the camera on the world origin over 1 second, keeping its
	/// z so its depth is unchanged; at LARGE nothing happens.
	/// </summary>
	public void ZoomMinus() {
		switch( CameraZoom ) {
			case CameraZoomState.MEDIUM:
			CameraZoom = CameraZoomState.LARGE;
			UnityEngine.Camera.main.DOOrthoSize( 7f, 2f );
			UnityEngine.Camera.main.transform.DOMove( new Vector3( 0f,0f,UnityEngine.Camera.main.transform.position.z ),1f,false );
			break;
			case CameraZoomState.SMALL:
			CameraZoom = CameraZoomState.MEDIUM;
			UnityEngine.Camera.main.DOOrthoSize( 6f, 2f );
			UnityEngine.Camera.main.transform.DOMove( new Vector3( 0f, 0f, UnityEngine.Camera.main.transform.position.z ), 1f, false );
			break;
		}
	}

	/// <summary>
	/// Toggles only between RUNNING and FROZEN, so it does nothing before setup; while frozen the
	/// button shows PauseSprite, while running PlaySprite.
	/// </summary>
	public void PauseOrResumeGame() {
		if( TownState == TownSceneState.RUNNING ) {
			TownState = TownSceneState.FROZEN;
			PauseOrResumeGameImage.sprite = PauseSprite;
		}
		else if( TownState == TownSceneState.FROZEN ) {
			TownState = TownSceneState.RUNNING;
			PauseOrResumeGameImage.sprite = PlaySprite;
		}
	}

	public void Quit() {
		Application.Quit();
	}

	public void Restart() {
		// Loads the scene by name, so a scene called Intro must be in the build settings.
		SceneManager.LoadScene( "Intro" );
	}
	#endregion
}
