/*
 * Drives an info overlay and its two sub-panels, characters and towns, using DOTween fades and
 * slides. Opening the overlay freezes the town scene through TownSceneManager.I. Closing it sets
 * the scene back to running only after a two-second fade. Each sub-panel list slides one fixed
 * step left or right from a position captured in Start, and the arrow buttons are shown or hidden
 * to match. Each list therefore moves between its start and one offset on either side.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.DeAudio;

public class WorldInfoManager : MonoBehaviour
{

    // ///////////// Characters
    public CanvasGroup CharacterInfoPanel;
    public RectTransform CharacterInfoList;
    /// <summary>
    /// Captured in Start. The arrow handlers compare the live position against it with Vector3
    /// equality, which Unity treats as approximate, to decide whether the list is at its start.
    /// </summary>
    private Vector3 CharacterInfoListOriginalPos;
    public RectTransform CharacterLeftButton;
    public RectTransform CharacterRightButton;

    // ///////////// Towns
    public CanvasGroup TownInfoPanel;
    public RectTransform TownInfoList;
    private Vector3 TownInfoListOriginalPos;
    public RectTransform TownInfoLeftButton;
    public RectTransform TownInfoRightButton;

	/// <summary>
	/// Set by the first instance to wake. Any later instance leaves it pointing at the first.
	/// </summary>
	public static WorldInfoManager I;
    CanvasGroup cg;


    public void Awake() 
    {
		if (I == null) I = this;
        cg = GetComponent<CanvasGroup>();
    }

    public void Start()
    {
        CharacterInfoListOriginalPos = CharacterInfoList.transform.position;
        TownInfoListOriginalPos = TownInfoList.transform.position;
    }

    public void OpenClose()
    {
        // While the scene is frozen and the overlay is hidden, the click is ignored with no sound.
        // When the overlay is open, it can still close even though the scene is frozen.
        if ( TownSceneManager.I.TownState == TownSceneManager.TownSceneState.FROZEN && !gameObject.activeSelf ) return;
        DeAudioManager.Play(TownSceneManager.I.ButtonClick);
        if ( ! gameObject.activeSelf )
        {
            if ( TownSceneManager.I.TownState != TownSceneManager.TownSceneState.FROZEN )
            {
                TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;
                gameObject.SetActive(true);
                cg.DOFade(1f, 2f);
            }
        } else
        {
            // The scene stays frozen and the object stays active for the whole two-second
            // fade-out. RUNNING is restored only when the tween completes.
            cg.DOFade(0f, 2f).OnComplete(() => { TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING; gameObject.SetActive(false); });
        }
    }

    public void LearnMoreClick()
    {
        Application.OpenURL("http://info.example/learn-more/");
    }

    public void SendFeedbackClick()
    {
        Application.OpenURL("http://info.example/keep-me-safe-feedback/");
    }

    public void OpenCloseCharacter()
    {
        DeAudioManager.Play(TownSceneManager.I.ButtonClick);
        // This toggle plays the click sound but never checks or changes the town scene state.
        if ( ! CharacterInfoPanel.gameObject.activeSelf )
        {
            CharacterInfoPanel.gameObject.SetActive(true);
            CharacterInfoPanel.DOFade(1f, 2f);
        }
        else CharacterInfoPanel.DOFade(0f, 2f).OnComplete(() => { CharacterInfoPanel.gameObject.SetActive(false); });
    }

    public void LeftCharacterClick()
    {
        // From the start position, a left click slides the list 400 units right and hides the left
        // arrow. From any other position, including mid-slide, it returns the list to the start
        // and shows both arrows. Example: start x=0, a left click moves it to x=400, and another
        // click on either arrow moves it back to x=0.
        if ( CharacterInfoList.transform.position == CharacterInfoListOriginalPos )
        {
            CharacterLeftButton.gameObject.SetActive(false);
            CharacterRightButton.gameObject.SetActive(true);
            CharacterInfoList.transform.DOMove(CharacterInfoList.transform.position + new Vector3(400, 0), .5f);     
        } else
        {
            CharacterLeftButton.gameObject.SetActive(true);
            CharacterRightButton.gameObject.SetActive(true);
            CharacterInfoList.transform.DOMove(CharacterInfoListOriginalPos, .5f);     
        }
    }

    public void RightCharacterClick()
    {
        // This mirrors the left handler: from the start it slides 400 units left and hides the
        // right arrow.
        if ( CharacterInfoList.transform.position == CharacterInfoListOriginalPos )
        {
            CharacterLeftButton.gameObject.SetActive(true);
            CharacterRightButton.gameObject.SetActive(false);
            CharacterInfoList.transform.DOMove(CharacterInfoList.transform.position + new Vector3(-400, 0), .5f);     
        } else
        {
            CharacterLeftButton.gameObject.SetActive(true);
            CharacterRightButton.gameObject.SetActive(true);
            CharacterInfoList.transform.DOMove(CharacterInfoListOriginalPos, .5f);     
        }
    }

    public void OpenCloseTown()
    {
        DeAudioManager.Play(TownSceneManager.I.ButtonClick);
        if ( ! TownInfoPanel.gameObject.activeSelf )
        {
            TownInfoPanel.gameObject.SetActive(true);
            TownInfoPanel.DOFade(1f, 2f);
        }
        else TownInfoPanel.DOFade(0f, 2f).OnComplete(() => { TownInfoPanel.gameObject.SetActive(false); });
    }

    public void LeftTownClick()
    {
        // This uses the same scheme as the character list, with a 600-unit step instead of 400.
        if ( TownInfoList.transform.position == TownInfoListOriginalPos )
        {
            TownInfoLeftButton.gameObject.SetActive(false);
            TownInfoRightButton.gameObject.SetActive(true);
            TownInfoList.transform.DOMove(TownInfoList.transform.position + new Vector3(600, 0), .5f);     
        } else
        {
            TownInfoLeftButton.gameObject.SetActive(true);
            TownInfoRightButton.gameObject.SetActive(true);
            TownInfoList.transform.DOMove(TownInfoListOriginalPos, .5f);     
        }
    }

    public void RightTownClick()
    {
        if ( TownInfoList.transform.position == TownInfoListOriginalPos )
        {
            TownInfoLeftButton.gameObject.SetActive(true);
            TownInfoRightButton.gameObject.SetActive(false);
            TownInfoList.transform.DOMove(TownInfoList.transform.position + new Vector3(-600, 0), .5f);     
        } else
        {
            TownInfoLeftButton.gameObject.SetActive(true);
            TownInfoRightButton.gameObject.SetActive(true);
            TownInfoList.transform.DOMove(TownInfoListOriginalPos, .5f);     
        }
    }

    public void InfoOnTimer()
    {
    }
}
