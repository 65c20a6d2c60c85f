/*
 * Carries a choice id set in the inspector and, when clicked, only writes that id to the Unity
 * console; it has no other state or effect.
 */
using UnityEngine;

public class StoryChoice : MonoBehaviour {
    // Inspector exposed variables

    public string ChoiceId;

    //-------------------------------------------------
    // Initialization Functions
    //-------------------------------------------------
    #region Initialization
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

    public void OnClick() {

        // Logs "Chosen " followed by the id, so an id of A logs "Chosen A".
        Debug.Log("Chosen " + ChoiceId);
    }
    #endregion

    //-------------------------------------------------
    // Private Functions
    //-------------------------------------------------
    #region Private


    #endregion
}
