using System;
using UnityEngine;
using RENNOTIA.Save;

/// <summary>
/// A singleton walking the player through the zones in order. Each zone has its enemies, its
/// bosses and a number of days; the last day of a zone with bosses is a boss battle. Won days
/// count toward the zone, and the player moves on once all of them are won.
/// </summary>
public class ZonesManager : MonoBehaviour
{
    /// <summary>
    /// One zone of the campaign as set up in the inspector.
    /// </summary>
    [Serializable]
    public class Zone
    {
        [SerializeField] private Enemy[] m_enemies = null;
        [SerializeField] private Enemy[] m_bosses = null;
        [Tooltip("Days to win before moving on to the next zone")]
        [SerializeField] private int m_days = 1;

        public Enemy[] Enemies  { get { return m_enemies; } }
        public Enemy[] Bosses   { get { return m_bosses; } }
        public int Days         { get { return m_days; } }
    }

    //-------------------------------------------------
    #region Inspector variables
    //-------------------------------------------------

    [SerializeField] private Zone[] m_zones = null;

    #endregion


    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private static ZonesManager s_instance = null;
    private int m_currentZoneIndex = 0;
    private int m_daysWonInZone = 0;

    #endregion


    //-------------------------------------------------
    #region Accessors
    //-------------------------------------------------

    public static ZonesManager Instance { get { return s_instance; } }

    public Zone CurrentZone { get { return m_zones[m_currentZoneIndex]; } }

    /// <summary>
    /// True on the last day of a zone that has bosses.
    /// </summary>
    public bool IsBossBattle
    {
        get
        {
            Zone zone = CurrentZone;
            return zone.Bosses.Length > 0 && m_daysWonInZone >= zone.Days - 1;
        }
    }

    #endregion


    //-------------------------------------------------
    #region Monobehaviour Methods
    //-------------------------------------------------

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    #endregion


    //-------------------------------------------------
    #region Methods
    //-------------------------------------------------

    public void ResetData()
    {
        m_currentZoneIndex = 0;
        m_daysWonInZone = 0;
    }

    public void Load(SaveFile saveFile, string tag)
    {
        m_currentZoneIndex = saveFile.Read<int>(tag + ".ZonesManager.CurrentZone", m_currentZoneIndex);
        m_daysWonInZone = saveFile.Read<int>(tag + ".ZonesManager.DaysWonInZone", m_daysWonInZone);
    }

    public void Save(SaveFile saveFile, string tag)
    {
        saveFile.Write<int>(tag + ".ZonesManager.CurrentZone", m_currentZoneIndex);
        saveFile.Write<int>(tag + ".ZonesManager.DaysWonInZone", m_daysWonInZone);
    }

    /// <summary>
    /// A won day counts toward the current zone.
    /// </summary>
    public void OnGameSuccess()
    {
        m_daysWonInZone++;
    }

    /// <summary>
    /// A lost day is replayed, so the zone's progress stays as it is.
    /// </summary>
    public void OnGameFailed()
    {
    }

    /// <summary>
    /// Moves on once every day of the zone is won. The last zone is never left: its days start
    /// over, boss day included.
    /// </summary>
    public void MoveToNextZone()
    {
        if (m_daysWonInZone >= CurrentZone.Days)
        {
            if (m_currentZoneIndex < m_zones.Length - 1)
            {
                m_currentZoneIndex++;
            }
            m_daysWonInZone = 0;
        }
    }

    #endregion
}
