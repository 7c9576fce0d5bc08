/*
 * Unity component with debug actions that edit the shared player data: granting both currencies,
 * adding next-level experience, and advancing the survival day.
 */
using UnityEngine;

public class DebugCheats : MonoBehaviour
{
    public void MakeRich()
    {
        GameDataMain.PlayerData.AddCurrency(GameDataPlayer.ECurrency.Soft, 999999);
        GameDataMain.PlayerData.AddCurrency(GameDataPlayer.ECurrency.Hard, 9999);
        // Redraws the top bar so it shows the new balances.
        Overlay_TopBar.Instance.UpdateCurrency(false);
    }

    public void LevelUp()
    {
        GameDataMain.PlayerData.AddExperience(GameDataMain.PlayerData.GetNextLevelExperienceRequired());
    }

    public void SetNextDay()
    {
        GameDataMain.PlayerData.SetNextDayToSurvive();
    }
}
