using UnityEngine;
using UnityEngine.UI;

public class SC_WebsiteBtn : MonoBehaviour
{
    //A Script that allows you to make a button go to a website, once clicked.
    //Must attach to an existing Button, since you generally have a button anyway.
    //used for both Online update stuff, e.g. a "Get Software" button, from the warning menu, or to a GDPR compliant website.
    public string website = "";
    public Button button;


    public void OpenWebPage()
    {
        Application.OpenURL(website);
    }

    /// <summary>
    /// Adding on enable and removing on disable keeps repeated enabling from stacking handlers.
    /// button must be assigned.
    /// </summary>
    private void OnEnable()
    {
        button.onClick.AddListener(OpenWebPage);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(OpenWebPage);
    }


}
