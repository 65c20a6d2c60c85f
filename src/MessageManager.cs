/*
 * Shows queued messages one at a time in a balloon that slides down from a parked position and
 * back, with the town frozen while a message is up. Other code enqueues through the static
 * Message, and Update dequeues only while the town is RUNNING and nothing is showing. CloseIt then
 * either steps the message through cover, first part, second part and finale, or parks the balloon
 * and resumes the town. The Showing flag and the message field connect Update and CloseIt.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using DG.Tweening;
using DG.DeAudio;
using TMPro;

public class MessageManager : MonoBehaviour {

    bool Showing;
    public Image MessageObject;
    public TextMeshProUGUI MessageObjectLabel;
    public TextMeshProUGUI Text;
    public RectTransform LearnMore;
    public RectTransform OkButton;
    public TextMeshProUGUI ButtonText;
    public Image BackgroundTopColor;

    Queue<KMSMessage> Messages = new Queue<KMSMessage>();

    KMSMessage message;

    float realScreenHeight;
    float baloonheight;
    float topBaloonPosition;

    public static MessageManager I;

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
       
       realScreenHeight = TownSceneManager.I.Canvas.transform.GetComponent<RectTransform>().rect.height;

        RectTransform rectTransform = this.GetComponent<RectTransform>();

        baloonheight = this.transform.GetComponent<RectTransform>().rect.height;
        // The parked Y is the current Y minus (screen height + (balloon height − screen height) /
        // 2). For example, at Y 0 with a 1080-high canvas and a 600-high balloon, it is 0 − (1080
        // − 240) = −840. A zero-length tween then snaps the balloon there.
        topBaloonPosition = rectTransform.anchoredPosition.y - (realScreenHeight + (baloonheight - realScreenHeight) / 2f);

        rectTransform.DOAnchorPosY(topBaloonPosition, 0);
    }

    #endregion

    //-------------------------------------------------
    // Update Functions
    //-------------------------------------------------
    #region Update

    private void Update() {

        // Any other town state blocks dequeuing, including the FROZEN state set while a message is
        // open, so only one message is on screen at a time.
        if (TownSceneManager.I.TownState != TownSceneManager.TownSceneState.RUNNING)
            return;

        if (Messages.Count > 0 && !Showing) {

            TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;

            OkButton.gameObject.SetActive(true);
            LearnMore.gameObject.SetActive(false);

            Showing = true;
            message = Messages.Dequeue();

            BackgroundTopColor.color = message.BackgroundTopColor;

            // Generic messages open on their description. Any other type opens on its cover text
            // and is marked SHOWING_COVER, so CloseIt moves to the description first.
            if (message.KMSMessageType == KMSMessage.Type.GENERIC)
                Text.text = message.Description;
            else {
                Text.text = message.Cover;
                message.KMSMessageState = KMSMessage.State.SHOWING_COVER;
            }

            if (message.MesssageObject != null)
                MessageObject.sprite = message.MesssageObject;
            else
                MessageObject.sprite = null;


            if (message.MesssageObjectLabel != null && message.MesssageObjectLabel.Ex()) {

                string showText = message.MesssageObjectLabel;
                showText = showText.Replace("_", " ");

                MessageObjectLabel.text = showText;
            }
            else {

                MessageObjectLabel.text = string.Empty;
            }

            if (message.Clip == null)
                DeAudioManager.Play(TownSceneManager.I.MessageEnter);
            else
                DeAudioManager.Play(message.Clip, 1, 1, false);

            var rectTransform = this.GetComponent<RectTransform>();
            // The balloon slides to Y 0 over 0.8 s with a slight overshoot (OutBack), and the
            // callback sets FROZEN again at the end of the slide.
            rectTransform.DOAnchorPosY(0, 0.8f).SetEase(Ease.OutBack).OnComplete(() => {

                TownSceneManager.I.TownState = TownSceneManager.TownSceneState.FROZEN;
            });
        }
    }
    #endregion

    //-------------------------------------------------
    // Public Functions
    //-------------------------------------------------
    #region Public

    public void CloseIt() {

        // The balloon closes when there is no message, when the first part shows and no second
        // message exists, when the second part shows and no finale exists, or when the finale
        // shows. Every other state advances one step, so a message on its cover always shows its
        // description before it can close.
        bool proceedToClose = message == null || (message.KMSMessageState == KMSMessage.State.SHOWING_FIRST_PART && string.IsNullOrEmpty(message.SecondMessage))
                || (message.KMSMessageState == KMSMessage.State.SHOWING_SECOND_PART && string.IsNullOrEmpty(message.Finale)) || message.KMSMessageState == KMSMessage.State.SHOWING_FINALE;

        if (proceedToClose) {

            DeAudioManager.Play(TownSceneManager.I.MessageExit);
            var rectTransform = this.GetComponent<RectTransform>();
            // With zero duration the ease has no effect and the balloon jumps straight back to the
            // parked position. Clearing Showing in the callback lets a later Update dequeue the
            // next message once the town is RUNNING.
            rectTransform.DOAnchorPosY(topBaloonPosition, 0f).SetEase(Ease.OutBounce).OnComplete(() => {

                Showing = false;

                if (message.GotoSoM) {

                    TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;
                    StateOfMindPanelManager.I.OpenStateOfMind();
                }
                else {

                    TownSceneManager.I.TownState = TownSceneManager.TownSceneState.RUNNING;

                }

            });
        }
        else {

            DeAudioManager.Play(TownSceneManager.I.ButtonClick);
            base.transform.DOShakePosition(0.5f, new Vector2(50f, 0f), 10, 90f);

            if (message.KMSMessageState == KMSMessage.State.SHOWING_COVER) {

                message.KMSMessageState = KMSMessage.State.SHOWING_FIRST_PART;
                Text.text = message.Description;
            }
            else if (message.KMSMessageState == KMSMessage.State.SHOWING_FIRST_PART ) {

                message.KMSMessageState = KMSMessage.State.SHOWING_SECOND_PART;
                Text.text = message.SecondMessage;
            }
            else if (message.KMSMessageState == KMSMessage.State.SHOWING_SECOND_PART) {

                message.KMSMessageState = KMSMessage.State.SHOWING_FINALE;

                if (message.KMSMessageType == KMSMessage.Type.GENERIC) {

                    Text.text = message.Finale;
                }
                else {

                    Text.text = "Conclusion: \"" + message.Finale + "\"";
                }

                if (!string.IsNullOrEmpty(message.LearnMoreLink)) {

                    LearnMore.gameObject.SetActive(true);
                }
            }
        }
    }

    public static void Message(KMSMessage kmsm) {

        I.Messages.Enqueue(kmsm);
    }

    public void LearnMoreButton() {

        // Opens the link of the message currently or most recently shown, since the message field
        // is not cleared on close.
        Application.OpenURL(message.LearnMoreLink);
    }
    #endregion

    //-------------------------------------------------
    // Private Functions
    //-------------------------------------------------
    #region Private


    #endregion
}
