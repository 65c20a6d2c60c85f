using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class EndingsManager : MonoBehaviour {
    [Header("Won")]
    public CanvasGroup Won;
    public Image Wheel;
    public Image Player;
    public CanvasGroup Before;
    public CanvasGroup After;

    [Header("Lost")]
    public CanvasGroup Lost;

    public Image WheelLost;
    public Image PlayerLost;
    public CanvasGroup BeforeLost;
    public CanvasGroup AfterLost;

    [Header("HadEnough")]
    public CanvasGroup HadEnough;

    public static EndingsManager I;

    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization
    public void Awake() {

        if (I == null) {

            I = this;
        }
    }
    #endregion

    //-------------------------------------------------
    // Public Functions
    //-------------------------------------------------
    #region Public

    public void OpenWon() {

        // Alpha is set to zero before activation so the panel doesn't show fully opaque for a
        // frame before its 1 s fade begins.
        Won.alpha = 0f;
        Won.gameObject.SetActive(true);

        Player.sprite = PlayerController.I.Sprite.sprite;

        Wheel.DOFade(0.35f, 1f);
        Won.DOFade(1f, 1f);
        // LocalAxisAdd adds 360 degrees to the current Z rotation over 3 s, so the wheel makes one
        // full turn from wherever it stands. The before/after swap waits for that turn, so it
        // starts 3 s in and ends about 5 s in.
        Wheel.transform.DORotate(new Vector3(0, 0, 360), 3f, RotateMode.LocalAxisAdd).SetLoops(1).OnComplete(() => {

            Before.DOFade(0f, 1f).OnComplete(() => {

                After.alpha = 0f;
                After.gameObject.SetActive(true);
                After.DOFade(1f, 1f);
                Wheel.DOFade(0.15f, 1f);
            });
        });
    }

    public void OpenLost() {

        Lost.alpha = 0f;
        Lost.gameObject.SetActive(true);

        PlayerLost.sprite = PlayerController.I.Sprite.sprite;

        WheelLost.DOFade(0.35f, 1f);
        Lost.DOFade(1f, 1f);
        WheelLost.transform.DORotate(new Vector3(0, 0, 360), 3f, RotateMode.LocalAxisAdd).SetLoops(1).OnComplete(() => {

            BeforeLost.DOFade(0f, 1f).OnComplete(() => {

                AfterLost.alpha = 0f;
                AfterLost.gameObject.SetActive(true);
                AfterLost.DOFade(1f, 1f);
                WheelLost.DOFade(0.15f, 1f);
            });
        });
    }

    public void OpenHadEnough() {

        HadEnough.alpha = 0f;
        HadEnough.gameObject.SetActive(true);
        HadEnough.DOFade(1f, 1f);
    }

    public void CloseHadEnough() {

        HadEnough.DOFade(0f, 1f).OnComplete(()=> { HadEnough.gameObject.SetActive(false); });
    }
    #endregion

    //-------------------------------------------------
    // Private Functions
    //-------------------------------------------------
    #region Private


    #endregion
}
