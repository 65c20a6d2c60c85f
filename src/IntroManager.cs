/*
 * Drives the intro scene: a splash fades in, then the intro group gives way to a setup group. From
 * the setup group the player enters the town scene or opens an external page. Start runs the timed
 * hand-over, and IntroClicked performs the same switch at once when the player taps instead of
 * waiting.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.SceneManagement;

using DG.DeAudio;

public class IntroManager : MonoBehaviour {

    public CanvasGroup Intro;
    public CanvasGroup Splash;
    public RectTransform WorldElementList;

    public CanvasGroup Gradient;
    public CanvasGroup Setup;
    public CanvasGroup Settings;
    public CanvasGroup NewPlayer;

    public DeAudioClipData[] BackgroundsAudio;

    private float factor;


    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization

    private void Start() {

        Intro.gameObject.SetActive(true);
        Intro.alpha = 1f;
        Gradient.alpha = 0f;

        // Setup starts inactive and transparent, so it can't be clicked before the intro hands
        // over to it.
        Setup.gameObject.SetActive(false);
        Setup.alpha = 0f;

        Splash.alpha = 0f;
        // Timeline: the splash fades in over 2 s and a further 1 s delay passes. The intro then
        // fades out over 1 s while setup fades in over 0.6 s, starting about 3 s after Start.
        Splash.DOFade(1f, 2f).OnComplete(() => {

            DOVirtual.DelayedCall(1.0f, () => {

                Intro.DOFade(0f, 1f);
                Setup.gameObject.SetActive(true);
                Setup.DOFade(1, 0.6f);
            });        
        });
    }

   #endregion

    //-------------------------------------------------
    // Update Functions
    //-------------------------------------------------
    #region Update
    #endregion


    //-------------------------------------------------
    // Public Functions
    //-------------------------------------------------
    #region Public
    public void IntroClicked() {

        Intro.DOFade(0f, 1f);
        Setup.gameObject.SetActive(true);
        Setup.DOFade(1, 0.6f);
    }

    public void EnterTown() {

        Setup.DOFade(0f, 0.6f);
        SceneManager.LoadScene("Town");
    }

    public void LearnMore() {

        Application.OpenURL("http://game.example/learn-more/");
    }

    #endregion

    //-------------------------------------------------
    // Private Functions
    //-------------------------------------------------
    #region Private

    #endregion
}
