/*
 * Runs a slide-in panel that offers four activities plus a dismiss option. Activate freezes the
 * town and slides the panel in. Clicked turns the button's string into an activity; for each of
 * the four it plays that activity's sound, dims its tile, slides and fades the panel out and
 * resumes the town. Then, 4 s after the dim finishes, it restores the tile and reports the
 * matching location to the player controller. Each activity keeps its own last-click time, giving
 * it a 5 s cooldown.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using DG.Tweening;

public class PersonalSpaceManager : MonoBehaviour {

    enum Activity {

        None,
        SocialNetworkActivity,
        CurateMyLooks,
        UseSmartphone,
        MoviesMusicReading       
    }

    /// <summary>
    /// CanvasGroup of this panel, cached in Awake and faded on show and hide.
    /// </summary>
    CanvasGroup cg;

    public CanvasGroup SocialNetworkActivity;
    float SocialNetworkActivityClickedOn;

    public CanvasGroup CurateMyLooks;
    float CurateMyLooksClickedOn;

    public CanvasGroup UseSmartphone;
    float UseSmartphoneClickedOn;

    public CanvasGroup MoviesMusicReading;
    float MoviesMusicReadingClickedOn;

    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization
    private void Awake() {

        // The panel starts transparent, and Activate fades it in.
        cg = this.GetComponent<CanvasGroup>();
        cg.alpha = 0;
    }

    private void Start() {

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

    public void Clicked(string type) {

        RectTransform mprt = this.GetComponent<RectTransform>();

        // Enum.Parse needs the exact name of an Activity member and throws on any other string.
        // Button arguments must therefore match the enum names, including None.
        Activity a = (Activity)Enum.Parse(typeof(Activity), type);
        switch (a) {

            case Activity.SocialNetworkActivity:

                // A click counts only when more than 5 s have passed since this tile's last
                // accepted click. Because the stamp starts at 0, clicks in the first 5 s after
                // startup are ignored as well. Example: after a click accepted at 12.0 s, a click
                // at 16.5 s is ignored and one at 17.1 s is accepted.
                if (Time.time - SocialNetworkActivityClickedOn > 5f) {

                    DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.SocialNetworkActivityClip);

                    SocialNetworkActivityClickedOn = Time.time;

                    // Timeline: the tile dims over 1 s. The panel then slides to X 901 in 0.5 s
                    // while fading out over 1 s, after which it deactivates and the town resumes.
                    // The delayed call restores the tile and fires the location event about 5 s
                    // after the click.
                    SocialNetworkActivity.DOFade(0.2f, 1f).OnComplete(() => {

                        mprt.DOAnchorPosX(901f, 0.5f).SetEase(Ease.OutBounce);
                        cg.DOFade(0f, 1f).OnComplete(() => {

                            this.gameObject.SetActive(false);
                            TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
                        });

                        DOVirtual.DelayedCall(4f, () => {

                            SocialNetworkActivity.DOFade(1f, 1f);
                            PlayerController.I.PlayerEnteredBuilding(TownMap.Location.SOCIAL_NETWORK_ACTIVITY);
                        });
                    });
                }
                break;

            case Activity.CurateMyLooks:

                if (Time.time - CurateMyLooksClickedOn > 5f) {

                    DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.CurateMyLooksClip);

                    CurateMyLooksClickedOn = Time.time;

                    CurateMyLooks.DOFade(0.2f, 1f).OnComplete(() => {

                        mprt.DOAnchorPosX(901f, 0.5f).SetEase(Ease.OutBounce);
                        cg.DOFade(0f, 1f).OnComplete(() => {

                            this.gameObject.SetActive(false);
                            TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
                        });

                        DOVirtual.DelayedCall(4f, () => {

                            CurateMyLooks.DOFade(1f, 1f);
                            PlayerController.I.PlayerEnteredBuilding(TownMap.Location.CURATE_MY_LOOKS);
                        });
                    });
                }
                break;

            case Activity.MoviesMusicReading:

                if (Time.time - MoviesMusicReadingClickedOn > 5f) {

                    DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.MoviesMusicReadingClip);

                    MoviesMusicReadingClickedOn = Time.time;

                    MoviesMusicReading.DOFade(0.2f, 1f).OnComplete(() => {

                        mprt.DOAnchorPosX(901f, 0.5f).SetEase(Ease.OutBounce);
                        cg.DOFade(0f, 1f).OnComplete(() => {

                            this.gameObject.SetActive(false);
                            TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
                        });

                        DOVirtual.DelayedCall(4f, () => {

                            MoviesMusicReading.DOFade(1f, 1f);
                            PlayerController.I.PlayerEnteredBuilding(TownMap.Location.MOVIES_MUSIC_READING);
                        });
                    });
                }
                break;

            case Activity.UseSmartphone:

                if (Time.time - UseSmartphoneClickedOn > 5f) {

                    DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.UseSmartphoneClip);

                    UseSmartphoneClickedOn = Time.time;

                    UseSmartphone.DOFade(0.2f, 1f).OnComplete(() => {

                        mprt.DOAnchorPosX(901f, 0.5f).SetEase(Ease.OutBounce);
                        cg.DOFade(0f, 1f).OnComplete(() => {

                            this.gameObject.SetActive(false);
                            TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
                        });

                        DOVirtual.DelayedCall(4f, () => {

                            UseSmartphone.DOFade(1f, 1f);
                            PlayerController.I.PlayerEnteredBuilding(TownMap.Location.USE_SMARTPHONE);
                        });
                    });
                }
                break;

            // None only dismisses the panel: there is no cooldown, no tile change and no location
            // event, and the exit sound plays instead of an activity sound.
            case Activity.None:

                mprt.DOAnchorPosX(901f, 0.5f).SetEase(Ease.OutBounce);
                DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.MessageExit);
                cg.DOFade(0f, 1f).OnComplete(() => {

                    this.gameObject.SetActive(false);
                    TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
                });
                break;
        }
    }
    public void Activate() {

        // Freezing first stops MessageManager from showing queued messages while the panel is
        // open. Each Clicked path sets RUNNING again once the panel has faded out.
        TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;

        this.gameObject.SetActive(true);

        DG.DeAudio.DeAudioManager.Play(TownSceneManager.I.MessageEnter);

        // The four tiles are reactivated after 0.5 s, which is the length of the slide-in.
        DOVirtual.DelayedCall(0.5f, () => {

            SocialNetworkActivity.gameObject.SetActive(true);
            CurateMyLooks.gameObject.SetActive(true);
            UseSmartphone.gameObject.SetActive(true);
            MoviesMusicReading.gameObject.SetActive(true);
        });

        var rectTransform = this.GetComponent<RectTransform>();
 
        // X 0 is the shown position, and X 901 is the hidden position used by Clicked.
        rectTransform.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBounce);

        this.GetComponent<CanvasGroup>().DOFade(1f, 1f);
    }
    #endregion

    //-------------------------------------------------
    // Private Functions
    //-------------------------------------------------
    #region Private


    #endregion
}
