/*
 * Handles character selection before play. It fades in the start screen, shows a bio when a
 * character is inspected, and on confirmation configures the player controller, problem generator
 * and state-of-mind panel for that character before opening the tutorial. The selected character
 * is the focusedPlayerId field, which GetBio sets as a side effect. OpenBio must therefore have
 * been called for a character before PickPlayer applies it; without any such call the id stays 0.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Experimental.UIElements;
using TMPro;
using DG.DeAudio;

public class PlayStartManager : MonoBehaviour {

    public CanvasGroup PickPlayerCanvas;

    [Header("Mini intro")]
    public CanvasGroup StartButton;
    public CanvasGroup PlayStart;


    public CanvasGroup PlayerBio;
    public TextMeshProUGUI PlayerBioText;


    int focusedPlayerId;

    public static PlayStartManager I;

    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization

    public void Awake() {

        if (I == null) {

            I = this;
        }

        PlayStart.alpha = 0.5f;
        // The start screen goes from half to full opacity in 0.5 s, then the start button fades
        // over 2 s. The button is set active only after that fade ends, about 2.5 s after Awake.
        PlayStart.DOFade(1f, 0.5f).OnComplete(() => {

            StartButton.DOFade(1f, 2f).OnComplete(() => {

                StartButton.gameObject.SetActive(true);
            });
        });
    }
    #endregion
    
    //-------------------------------------------------
    // Public Functions
    //-------------------------------------------------
    #region Public

    public void PickPlayer() {

        ProblemGenerator.I.PlayedSpecialProblemForCharacter = false;

        // The sprite comes from TownSceneManager's Players at the focused index and is copied to
        // the state-of-mind panel image.
        PlayerController.I.Sprite.sprite = TownSceneManager.I.Players[focusedPlayerId];
        StateOfMindPanelManager.I.PlayerImage.sprite = PlayerController.I.Sprite.sprite;

        // Ids 0 to 3 each set a name and a special problem type; any other id leaves the previous
        // name and problem type in place.
        switch (focusedPlayerId) {

            case 0:

                PlayerController.I.PlayerName = "Sushma";
                ProblemGenerator.I.SpecialProblemForCharacter = Problem.ProblemType.BEATEN_AT_HOME;
                break;
            case 1:

                PlayerController.I.PlayerName = "Nathan";
                ProblemGenerator.I.SpecialProblemForCharacter = Problem.ProblemType.HUNGRY;
                break;
            case 2:

                PlayerController.I.PlayerName = "Sarah";
                ProblemGenerator.I.SpecialProblemForCharacter = Problem.ProblemType.SEXUALLY_MOLESTED_AT_HOME;
                break;
            case 3:

                PlayerController.I.PlayerName = "Jay";
                ProblemGenerator.I.SpecialProblemForCharacter = Problem.ProblemType.FAMILY_BREAK_UP_AND_ABUSE;
                break;
        }
        // GetBio also reassigns focusedPlayerId here, to the value it already has.
        PlayerController.I.PlayerBio = GetBio(focusedPlayerId);

        DeAudioManager.Play(TownSceneManager.I.MessageEnter);
        PickPlayerCanvas.alpha = 0f;

        TownSceneManager.I.Tutorial.gameObject.SetActive(true);
        Tutorial.I.OpenStep(1, 0f);

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the fixed bio for ids 0 to 3 and an empty string for any other id. It also records
    /// the id as the focused character.
    /// </summary>
    private string GetBio(int playerId) {

        focusedPlayerId = playerId;
        string bio = string.Empty;

        switch (playerId) {

            case 0:

                bio = "Sushma is twelve.\n\nOnce she went to her friend’s house and lied to her parents about where she was. When her parents found out Sushma’s mum hit her. Sushma ended up with a black eye, several bruises and a cut from a ring. She’s scared of her mum.\n\nSo her life is not easy.";
                break;
            case 1:

                bio = "Nathan is eleven.\n\nHe lives with his dad and his life at home is not easy.\n\nHe is left on his own after school until 11pm and sometimes his dad doesn’t come home at all.\n\nSo his life is not easy.";
                break;
            case 2:

                bio = "Sarah is fifteen.\n\nShe has a difficult story. When she was younger her stepbrother, who was a few years older than her, touched her and made her do things to him. She can’t get it out of her head and the memories keep coming back.\n\nSo her life is not easy.";
                break;
            case 3:

                bio = "Jay is thirteen.\n\nHe lives in a difficult family.\n\nHis stepdad shouts at his mum for hours and smashes things. His mum has tried to leave but his stepdad won’t let her go. Jay is really worried as his mum is the only one he’s got.\n\nSo his life is not easy.";
                break;
        }

        return bio;
    }

    public void OpenBio(int playerNumber) {
        
        PlayerBioText.text = GetBio(playerNumber);

        // DOKill stops any running fade, including a CloseBio fade whose callback would otherwise
        // deactivate the panel just after it reopens.
        PlayerBio.DOKill();
        PlayerBio.alpha = 0f;
        PlayerBio.gameObject.SetActive(true);
        PlayerBio.DOFade(1f, 1f);
    }

    public void CloseBio() {

        PlayerBio.DOFade(0f, 1f).OnComplete(() => { PlayerBio.gameObject.SetActive(false); });
    }

    #endregion
}
