/*
 * Shows the app version with a "v" prefix on every show, so 1.2.0 becomes v1.2.0, and offers three
 * buttons that each open a fixed external web page through Application.OpenURL.
 */
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;

public class Dialog_Settings : UIScreen
{
    [SerializeField] private Text m_versionNumber = null;

    public override void OnShowStart()
    {
        base.OnShowStart();
        m_versionNumber.text = "v" + Application.version;
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL("https://www.facebook.com/placeholderdev/");
    }

    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/PlaceholderDev");
    }

    public void OpenMoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Placeholder+Dev");
    }
}
