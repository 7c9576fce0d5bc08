/*
 * Pause dialog whose Close also resumes the game, so RestartGame and QuitGame resume play through
 * Close before GameManager restarts or quits.
 */
using RENNOTIA.SceneManager;
using UnityEngine;

public class Dialog_PauseMenu : UIScreen
{    
    public override void Close(System.Action onClosed = null)
    {
        base.Close(onClosed);
        GameManager.Instance.ResumeGame();
    }

    public void RestartGame()
    {
        Close();
        GameManager.Instance.RestartGame();
    }

    public void QuitGame()
    {
        Close();
        GameManager.Instance.QuitGame();
    }

    // DEV ONLY
    public void DEV_Win()
    {
    }
}
