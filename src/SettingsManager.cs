/*
 * Toggles the settings panel, freezing the town while it is open, and shows the build number. It
 * also offers external links, quitting, and a restart that reloads the Intro scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;
using DG.DeAudio;

public class SettingsManager : MonoBehaviour {

    public CanvasGroup SettingsPanel;
    public TextMeshProUGUI Build;

    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization
    public void Awake() {

        Build.text = "Build: " + TownSceneManager.I.Settings.Build;
    }
    #endregion

    //-------------------------------------------------
    // Public Functions
    //-------------------------------------------------
    #region Public 
    public void OpenCloseSettings() {

        DeAudioManager.Play(TownSceneManager.I.ButtonClick); 

        // The panel's active flag decides the direction. On close, the town resumes and the panel
        // deactivates only after the 2 s fade-out. Opening does not reset alpha, so it relies on
        // that fade having left alpha at 0.
        if (!SettingsPanel.gameObject.activeSelf) {

            TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;
            SettingsPanel.gameObject.SetActive(true);
            SettingsPanel.DOFade(1, 2f);

        }
        else {

            SettingsPanel.DOFade(0, 2f).OnComplete(() => {

                TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
                SettingsPanel.gameObject.SetActive(false);
            });
        }
    }

    public void LearnMoreClick() {

        Application.OpenURL("http://maker.example/");
    }

    public void AboutClick() {

        Application.OpenURL("http://game.example/about");
    }

    public void Quit() {

        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }

    public void Restart() {

        SceneManager.LoadScene("Intro");
    }

    #endregion
}
