/*
 * Holds the content and settings of one in-game message: text pieces, an image with its label, a
 * link string, an audio clip, a top background color and two flags, plus enums naming its display
 * stage and kind.
 */
using UnityEngine;


public class KMSMessage
{
    public enum State
    {
        SHOWING_COVER, 
        SHOWING_FIRST_PART,
        SHOWING_SECOND_PART,
        SHOWING_FINALE
    }

    public enum Type
    {
        POSITIVE_STEP,
        WRONG_STEP,
        NEGATIVE_COMPLETION, 
        POSITIVE_COMPLETION,
        GENERIC
    }

    public string Cover;
    public string Description;
    public string MesssageObjectLabel;
    public Sprite MesssageObject;
    public string SecondMessage;
    public string Finale;

    public State KMSMessageState = State.SHOWING_FIRST_PART;
    public Type KMSMessageType = Type.GENERIC;

    public string LearnMoreLink;
    public Color BackgroundTopColor;

    public bool SuspendPlay = false;
    public bool GotoSoM = false;

    public AudioClip Clip;

    /// <summary>
    /// Reads the default color from the TownSceneManager singleton, so TownSceneManager.I must be
    /// set before any message is constructed, or this throws.
    /// </summary>
    public KMSMessage()
    {
        BackgroundTopColor = TownSceneManager.I.DefaultMessageBacgroundColor;
    }
     
}
