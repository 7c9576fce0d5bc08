using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static dialog shown for display only.
/// </summary>
public class Dialog_SupportUs : UIScreen
{
    // There is no functionality for this dialog. Display only
}
