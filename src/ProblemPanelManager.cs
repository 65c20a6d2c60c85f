/*
 * Drives the problem balloon panel: it slides down to show a problem and back up to its parked
 * place, shows a new problem through three panels in turn, and keeps the short form, colours and
 * timer in step with ProblemGenerator.I.CurrentProblem. A new problem is shown on the intro panel
 * by UpdateDescriptionAndState, then ClickProblemIntro, ClickExplanation and ClickHints move
 * through the explanation and hint panels. ClickHints sets the problem to OPEN and closes the
 * panel. Opening the panel sets the town to FROZEN and closing sets it back to RUNNING, which
 * pauses or resumes the generator's timers. The moving flag drops open and close requests while a
 * slide is still running.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using DG.DeAudio;
using DG.Tweening.Core;
//-----------------------------------------------------------------------------------------
public class ProblemPanelManager : MonoBehaviour
{
	/// <summary>
	/// Singleton reference; only the first instance to wake sets it.
	/// </summary>
	public static ProblemPanelManager I;
	[Header("Extended form")]
	public CanvasGroup ProblemIntroPanel;
	public TextMeshProUGUI ProblemIntroTitle;
	public TextMeshProUGUI ProblemIntroDescription;

	public CanvasGroup ProblemExplanationPanel;
	public TextMeshProUGUI ProblemExplanationTitle;
	public TextMeshProUGUI ProblemExplanationDescription;

	public CanvasGroup ProblemHintsPanel;
	public TextMeshProUGUI ProblemHintsTitle;
	public TextMeshProUGUI ProblemHintsDescription;
	public TextMeshProUGUI ProblemHintsSpecificHint;
	public RectTransform ProblemHintsHints;

	[Header("Short Form")]
	public CanvasGroup ShortFormOpenProblemCanvas;
	public RectTransform ShortFormHints;
	public TextMeshProUGUI ShortFormProblemTitle;
	public TextMeshProUGUI ShortFormProblemDescription;
	public TextMeshProUGUI ShortFormProblemHint;	

	public Image BackgroundImage;
	public Image CoveringImage;
	public Color HintBuildingColor;

	[Header("Others")]
	public RectTransform NoProblem;

	/// <summary>
	/// Whether the balloon is down or asked to be down; it is set when a slide starts, not when it
	/// ends.
	/// </summary>
	bool isOpen = false;
	/// <summary>
	/// True while a slide tween is running; cleared in its OnComplete.
	/// </summary>
	bool moving = false;

	float realScreenHeight;
	float baloonheight;
	/// <summary>
	/// Parked Y position of the balloon, worked out on the first Update and used as the target when
	/// closing.
	/// </summary>
	float topBaloonPosition;

	RectTransform UICanvas;

	bool setupped = false;

	float LastTimeFlashed;
	//_____________________________________________________________________________________
	void Awake()
	{
		if (I == null)
			I = this;
	}
	//_______________________________________________________________________________________
	void Update()
	{
		if (!setupped)
		{
			setupped = true;
			realScreenHeight = TownSceneManager.I.Canvas.GetComponent<RectTransform>().rect.height;
			RectTransform rt = GetComponent<RectTransform>();
			baloonheight = GetComponent<RectTransform>().rect.height;			
			// Example: an anchored Y of 0, a canvas height of 1080 and a balloon height of 1080
			// give 0 + 1080 + 0 - 100 = 980.
			topBaloonPosition = rt.anchoredPosition.y + realScreenHeight + (baloonheight - realScreenHeight)/2f - 100f;
			// A zero-duration tween moves the balloon to its parked place at once.
			rt.DOAnchorPosY(topBaloonPosition, 0f);
		}
		if (ProblemGenerator.I.CurrentProblem != null
			&& ProblemGenerator.I.CurrentProblem.State == Problem.ProblemState.OPEN
			&& TownSceneManager.I.TownState == TownSceneManager.TownSceneState.RUNNING
		)
		{
			int currentGravity = (int) ProblemGenerator.I.CurrentProblem.Gravity;
			// The timer keeps updating at gravities below 3, and at gravity 3 until it is full;
			// after that it stays full.
			if (currentGravity < 3 || TownSceneManager.I.TimerFiller.fillAmount < 1f)
			{
				float fillmount = ProblemGenerator.I.LastTimeProblemsGotWorse / TownSceneManager.I.ProblemGetWorseTime;
				TownSceneManager.I.TimerFiller.fillAmount = fillmount;
				// Shows time left as a percentage: a fill of 0.25 shows 75.
				TownSceneManager.I.TimerText.text = (100 - ((int) (fillmount * 100f))) + "";
				// Every 2 seconds a click plays and the timer grows to 1.3 times its size, then
				// shrinks back, 0.2 seconds each way.
				if (Time.time - LastTimeFlashed > 2f)
				{
					LastTimeFlashed = Time.time;
					DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.ButtonClick);
					TownSceneManager.I.Timer.transform.DOScale(1.3f, 0.2f).OnComplete(() =>
	                {
	                    TownSceneManager.I.Timer.transform.DOScale(1.0f, 0.2f);
                	});
				}
			}
		}
	}
	//-----------------------------------------------------------------------------------------
	public void UpdateDescriptionAndState(bool firstIntro = false)
	{
		if (ProblemGenerator.I.CurrentProblem != null)
		{
			NoProblem.gameObject.SetActive(false);
			// While being introduced, only the intro panel is shown, faded in over 2 seconds, and
			// a sound plays; the other panels are hidden and made transparent.
			if (ProblemGenerator.I.CurrentProblem.State == Problem.ProblemState.BEING_INTRODUCED)
			{
				ProblemExplanationPanel.alpha = 0f;
				ProblemExplanationPanel.gameObject.SetActive(false);
				ProblemHintsPanel.alpha = 0f;
				ProblemHintsPanel.gameObject.SetActive(false);
				ShortFormOpenProblemCanvas.alpha = 0f;
				ShortFormOpenProblemCanvas.gameObject.SetActive(false);
				ProblemIntroPanel.alpha = 0f;
				ProblemIntroTitle.text = "There is a new problem in your life";
				ProblemIntroDescription.text = ProblemGenerator.I.CurrentProblem.Title;
				ProblemIntroPanel.gameObject.SetActive(true);
				ProblemIntroPanel.DOFade(1f, 2f);
				DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.NewProblem);
			}
			else
			{
				// The short-form texts and hint icons are filled only when asked, as ClickHints
				// does once; later refreshes only update the colours.
				if (firstIntro)
				{
					ShortFormProblemTitle.text = ProblemGenerator.I.CurrentProblem.Title;
					ShortFormProblemDescription.text = ProblemGenerator.I.CurrentProblem.GetDescription();
					ShortFormProblemHint.text = "Hint: " + ProblemGenerator.I.CurrentProblem.Hint;
					AddHints(ShortFormHints);
				}
				int g = (int) ProblemGenerator.I.CurrentProblem.Gravity;
				// The background takes the ProblemGravity colour for the current gravity; the
				// covering image and timer take the next gravity's colour, or red at gravity 3.
				BackgroundImage.color = (Color) typeof(TownSceneManager).GetField("ProblemGravity" + g).GetValue(TownSceneManager.I);
				if (g < 3)
				{
					Color cover = (Color) typeof(TownSceneManager).GetField("ProblemGravity" + (g+1)).GetValue(TownSceneManager.I);
					CoveringImage.color = cover;
					TownSceneManager.I.TimerInternalImage.color = cover;
				}
				else CoveringImage.color = Color.red;
			}
		}
		else
		{
			TownSceneManager.I.TimerFiller.fillAmount = 0f;
			TownSceneManager.I.TimerText.text = ":-)";
			NoProblem.gameObject.SetActive(true);
			ShortFormOpenProblemCanvas.alpha = 0f;
			// GetComponentsInChildren also returns an Image on the container itself, so only the
			// children are destroyed; this clears icons made by AddHints.
			foreach (var image in ShortFormHints.GetComponentsInChildren<Image>())
			{
				if (ShortFormHints.gameObject != image.gameObject)
					Destroy(image.gameObject);
			}
			ShortFormOpenProblemCanvas.gameObject.SetActive(false);
			foreach (var image in ProblemHintsHints.GetComponentsInChildren<Image>())
			{
				if (ProblemHintsHints.gameObject != image.gameObject)
					Destroy(image.gameObject);
			}
		}
		// Every refresh also rebuilds the generator's debug text.
		ProblemGenerator.I.UpdateDebug();
	}
	//-----------------------------------------------------------------------------------------
	void AddHints(RectTransform Father)
	{
		// Adds one 128-wide icon per involved NPC and then per involved location, skipping NONE;
		// building icons are tinted with HintBuildingColor.
		foreach (var character in ProblemGenerator.I.CurrentProblem.InvolvedNPCs)
		{
			if (character == NPC.NPCName.NONE)
				continue;
			var sprite = TownSceneManager.I.CharactersByname[character.ToString()];
			RectTransform image = Instantiate(TownSceneManager.I.UIImage);
			image.GetComponent<Image>().sprite = sprite;
			image.GetComponent<LayoutElement>().preferredWidth = 128;
			// Passing false for worldPositionStays keeps the icon's local layout under its new
			// parent.
			image.SetParent(Father, false);
		}
		foreach (var location in ProblemGenerator.I.CurrentProblem.InvolvedLocations)
		{
			if (location == TownMap.Location.NONE)
				continue;
			var builing = (SpriteRenderer) typeof(TownSceneManager).GetField(location.ToString()).GetValue(TownSceneManager.I);
			RectTransform image = Instantiate(TownSceneManager.I.UIImage);
			image.GetComponent<Image>().sprite = builing.sprite;
			image.GetComponent<Image>().color = HintBuildingColor;
			image.GetComponent<LayoutElement>().preferredWidth = 128;
			image.SetParent(Father, false);
		}
	}
	//________________________________________________________________________________________________
	public void OpenOrClose()
	{
		// Clicks during a slide are ignored.
		if (moving) return;
		DoOpenOrClose(!isOpen);
	}
	//________________________________________________________________________________________________
	public void DoOpenOrClose(bool doOpen)
	{
		// The no-problem marker is updated even when the request below is then dropped.
		if (ProblemGenerator.I.CurrentProblem != null)
		{
			NoProblem.gameObject.SetActive(false);
		}
		else
		{
			NoProblem.gameObject.SetActive(true);
		}
		if (moving) return;
		if (isOpen == doOpen) return;
		isOpen = doOpen;
		moving = true;
		if (!isOpen)
		{
			DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.MessageExit);
		}
		RectTransform rt = GetComponent<RectTransform>();
		if (doOpen)
		{
			// The town freezes as soon as opening starts, but it resumes only when the closing
			// slide has finished.
			TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;
			rt.DOAnchorPosY(0f, 0.6f).SetEase(Ease.OutBack).OnComplete(() =>
				{
					moving = false;
				}
			);
		}
		else
		{
			rt.DOAnchorPosY(topBaloonPosition, 0.6f).SetEase(Ease.OutBack).OnComplete(() =>
				{
					TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
					moving = false;
				}
			);
		}
	}
	//-----------------------------------------------------------------------------------------
	public void ClickProblemIntro()
	{
		DeAudioManager.Play(TownSceneManager.I.ButtonClick);
		ProblemExplanationPanel.alpha = 0f;
		// The explanation panel starts transparent and fades in only after the intro has faded
		// out.
		ProblemIntroPanel.DOFade(0f, 0.5f).OnComplete(() =>
		{
			ProblemIntroPanel.gameObject.SetActive(false);
			ProblemExplanationTitle.text = ProblemGenerator.I.CurrentProblem.Title;
			ProblemExplanationDescription.text = ProblemGenerator.I.CurrentProblem.GetDescription();
			ProblemExplanationPanel.gameObject.SetActive(true);
			ProblemExplanationPanel.DOFade(1f, 0.5f);
		});
	}
	//-----------------------------------------------------------------------------------------
	public void ClickExplanation()
	{
		DeAudioManager.Play(TownSceneManager.I.ButtonClick);
		// Icons are added to ProblemHintsHints each time this runs; UpdateDescriptionAndState
		// clears them once no problem is current.
		ProblemHintsPanel.alpha = 0f;
		ProblemExplanationPanel.DOFade(0f, 0.5f).OnComplete(() =>
		{
			ProblemExplanationPanel.gameObject.SetActive(false);
			ProblemHintsPanel.gameObject.SetActive(true);
			ProblemHintsSpecificHint.text = ProblemGenerator.I.CurrentProblem.Hint;
			AddHints(ProblemHintsHints);
			ProblemHintsPanel.DOFade(1f, 2f);
		});
	}
	//-----------------------------------------------------------------------------------------
	public void ClickLearnMore()
	{
		Application.OpenURL(ProblemGenerator.I.CurrentProblem.LearnMoreAdditional);
	}
	//-----------------------------------------------------------------------------------------
	public void ClickHints()
	{
		DeAudioManager.Play(TownSceneManager.I.ButtonClick);
		ShortFormOpenProblemCanvas.alpha = 0f;
		ProblemHintsPanel.DOFade(0f, 0.5f).OnComplete(() =>
		{
			ProblemHintsPanel.gameObject.SetActive(false);
			ShortFormOpenProblemCanvas.gameObject.SetActive(true);
			// The problem becomes OPEN before the refresh, so UpdateDescriptionAndState takes its
			// short-form branch; from now on player actions count.
			ProblemGenerator.I.CurrentProblem.State = Problem.ProblemState.OPEN;
			UpdateDescriptionAndState(true);
			ShortFormOpenProblemCanvas.DOFade(1f, 0.5f);
			// The balloon closes 1.2 seconds later, and the town resumes when that slide ends.
			DOVirtual.DelayedCall(1.2f, () =>
			{ // close the window
				DoOpenOrClose(false);
				Tutorial.I.FinishedReadingFirstProblem = Time.time;                    
			});
		});
	}
}
