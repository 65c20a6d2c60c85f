using UnityEngine;
using UnityEngine.UI;

using DG.DeAudio;

/// <summary>
/// Shows the four scores of GameSession as stars on the state-of-mind panel
/// (TownSceneManager.StateOfMind), with the overall happiness and its face. Sits on an object that
/// stays active; the panel starts hidden.
/// </summary>
public class StateOfMindPanelManager : MonoBehaviour {

    public Image PlayerImage;

    public static StateOfMindPanelManager I;

    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization

    private void Awake() {

        if (I == null) {

            I = this;
        }
    }

    private void Start() {

        TownSceneManager.I.StateOfMind.gameObject.SetActive(false);
    }

    #endregion

    //-------------------------------------------------
    // Public Functions
    //-------------------------------------------------
    #region Public

    /// <summary>
    /// Refreshes stars, score and face; unless first, a score that rose or fell against its Old
    /// value plays its sound. Happiness below 0, all four scores at 0, loses the game.
    /// </summary>
    public void UpdateStateOfMind(bool first) {

        ShowScore(TownSceneManager.I.SoMSelf, GameSession.I.MySelf, GameSession.I.MySelfOld, first);
        ShowScore(TownSceneManager.I.SoMFamily, GameSession.I.Family, GameSession.I.FamilyOld, first);
        ShowScore(TownSceneManager.I.SoMFriends, GameSession.I.Friends, GameSession.I.FriendsOld, first);
        ShowScore(TownSceneManager.I.SoMSchool, GameSession.I.School, GameSession.I.SchoolOld, first);

        TownSceneManager.I.StateOfMindScore.text = GameSession.I.PercHappiness + "";

        // The faces run from the saddest to the happiest.
        Sprite[] faces = TownSceneManager.I.StateOfMinds;
        int face = Mathf.Max(0, Mathf.Min(faces.Length - 1, GameSession.I.PercHappiness * faces.Length / 100));
        TownSceneManager.I.StateOfMindButtonImage.sprite = faces[face];

        if (GameSession.I.PercHappiness < 0) {

            TownSceneManager.I.PlayState = TownSceneManager.GamePlayState.LOST;
        }
    }

    /// <summary>
    /// Its button does nothing while the town is frozen by another panel.
    /// </summary>
    public void OpenStateOfMind() {

        if (TownSceneManager.I.TownState == TownSceneManager.TownSceneState.FROZEN) return;

        TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;
        DeAudioManager.Play(TownSceneManager.I.SoMEnter);
        TownSceneManager.I.StateOfMind.gameObject.SetActive(true);
        UpdateStateOfMind(false);
    }

    /// <summary>
    /// Back to the town, or on to the ending once the game is won or lost.
    /// </summary>
    public void CloseStateOfMind() {

        DeAudioManager.Play(TownSceneManager.I.SoMExit);
        TownSceneManager.I.StateOfMind.gameObject.SetActive(false);

        if (TownSceneManager.I.PlayState == TownSceneManager.GamePlayState.WON) {

            EndingsManager.I.OpenWon();
        }
        else if (TownSceneManager.I.PlayState == TownSceneManager.GamePlayState.LOST) {

            EndingsManager.I.OpenLost();
        }
        else {

            TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
        }
    }

    #endregion

    //-------------------------------------------------
    // Private Functions
    //-------------------------------------------------
    #region Private

    /// <summary>
    /// The row's first score stars are shown, the rest hidden.
    /// </summary>
    private void ShowScore(RectTransform row, int score, int old, bool first) {

        for (int i = 0; i < row.childCount; i++) {

            row.GetChild(i).gameObject.SetActive(i < score);
        }

        if (!first && score > old) {

            DeAudioManager.Play(TownSceneManager.I.StarGainedClip);
        }
        else if (!first && score < old) {

            DeAudioManager.Play(TownSceneManager.I.StarLostClip);
        }
    }

    #endregion
}
