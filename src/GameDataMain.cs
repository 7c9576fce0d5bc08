using System.Collections;
using UnityEngine;
using RENNOTIA.Save;

/// <summary>
/// The start of the game's data. Sits in the persistent scene with ZonesManager and QuestsManager:
/// once both exist it creates the player and the settings, loads them from the save file, and saves
/// them when the game is paused or quits.
/// </summary>
public class GameDataMain : MonoBehaviour
{
    /// <summary>
    /// QuestsManager migrates the quests of saves older than this (and the spell quests of saves
    /// older than 3).
    /// </summary>
    public const int CURRENT_GAME_DATA_VERSION = 4;
    /// <summary>
    /// The version a save had before versions were written.
    /// </summary>
    private const int FIRST_GAME_DATA_VERSION = 1;
    private const string SAVE_FILE_NAME = "savegame.json";
    private const string VERSION_KEY = "GameDataMain.GameDataVersion";

    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private static GameDataPlayer s_playerData = null;
    private static GameDataSettings s_settings = null;
    private static int s_gameDataVersion = CURRENT_GAME_DATA_VERSION;

    private SaveFile m_saveFile;

    #endregion


    //-------------------------------------------------
    #region Accessors
    //-------------------------------------------------

    public static GameDataPlayer PlayerData     { get { return s_playerData; } }
    public static GameDataSettings Settings     { get { return s_settings; } }
    /// <summary>
    /// The version of the save being loaded; once loading (and quest migration) is over the data
    /// is at the current version.
    /// </summary>
    public static int GameDataVersion           { get { return s_gameDataVersion; } }
    /// <summary>
    /// Set once a battle has been won in this session.
    /// </summary>
    public static bool CompletedGameplay        { get; set; }

    #endregion


    //-------------------------------------------------
    #region Monobehaviour Methods
    //-------------------------------------------------

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        StartCoroutine(CreateDataWhenReady());
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            SaveData();
        }
    }

    private void OnApplicationQuit()
    {
        SaveData();
    }

    #endregion


    //-------------------------------------------------
    #region Methods
    //-------------------------------------------------

    /// <summary>
    /// The player's data resets the zones and its loading initialises the quests, so both managers
    /// must be awake first.
    /// </summary>
    private IEnumerator CreateDataWhenReady()
    {
        while (ZonesManager.Instance == null || QuestsManager.Instance == null)
        {
            yield return null;
        }

        m_saveFile = new SaveFile(SAVE_FILE_NAME);
        bool saveExists = m_saveFile.Load();
        s_gameDataVersion = saveExists ? m_saveFile.Read<int>(VERSION_KEY, FIRST_GAME_DATA_VERSION) : CURRENT_GAME_DATA_VERSION;

        // PlayerData is published before loading, because loading initialises the quests, which
        // read it.
        s_settings = new GameDataSettings();
        s_playerData = new GameDataPlayerRanger();
        s_playerData.Load(m_saveFile);
        s_settings.Load(m_saveFile);

        s_gameDataVersion = CURRENT_GAME_DATA_VERSION;
    }

    private void SaveData()
    {
        // Nothing is saved before the data has been created.
        if (m_saveFile == null)
        {
            return;
        }

        s_playerData.Save(m_saveFile);
        s_settings.Save(m_saveFile);
        m_saveFile.Write<int>(VERSION_KEY, CURRENT_GAME_DATA_VERSION);
        m_saveFile.Save();
    }

    #endregion
}
