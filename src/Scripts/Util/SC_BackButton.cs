/*
 * Sends the app back to the main menu on back-button clicks, listening only while this component
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SC_BackButton : MonoBehaviour
{
    public Button backBtn;

    public void BackBtnClicked()
    {
        SC_SceneControl.ReturnToMainMenu();
    }

    void OnEnable()
    {
        if (backBtn != null) backBtn.onClick.AddListener(BackBtnClicked);

    }

    /// <summary>
    /// Removing the listener pairs with OnEnable, so re-enabling does not stack a second click
    /// handler.
    /// </summary>
    void OnDisable()
    {
        if (backBtn != null) backBtn.onClick.RemoveListener(BackBtnClicked);
    }

}
