using UnityEngine;
using RENNOTIA.Save;
using DarkTonic.MasterAudio;
using Galtevel;

/// <summary>
/// These are audio settings shared across players and saved under fixed keys.
/// </summary>
public class GameDataSettings
{
    // Settings.
    private bool m_isMusicMuted;
    private bool m_isSfxMuted;
    private float m_musicVolume = 1;
    private float m_sfxVolume = 1;

    // PROPERTIES
    public float MusicVolume
    {
        get { return m_musicVolume; }
        set
        {
            // Only the upper bound is clamped. Values below 0 pass through.
            m_musicVolume = Mathf.Min(value, 1); // Ensure music does not get above 100% volume.

            MasterAudio.PlaylistMasterVolume = m_musicVolume;

            // Change the volume on the current song.
            if (GameManager.Instance != null)
            {
                GameManager.MusicComposer.SetVolume(m_musicVolume);
            }
            else if (RandomGuitar.Instance != null)
            {
                RandomGuitar.Instance.SetVolume(m_musicVolume);
            }
        }
    }

    public float SFXVolume
    {
        get { return m_sfxVolume; }
        set
        {
            m_sfxVolume = Mathf.Min(value, 1); // Ensure SFX does not get above 100% volume.

            MasterAudio.MasterVolumeLevel = m_sfxVolume;
        }
    }

    public bool IsMusicMuted
    {
        get { return m_isMusicMuted; }
        set
        {
            m_isMusicMuted = value;

            if (m_isMusicMuted == true)
            {
                MasterAudio.MutePlaylist();

                if (GameManager.Instance != null)
                {
                    GameManager.MusicComposer.PausePlaying();
                }
                else if (RandomGuitar.Instance != null)
                {
                    RandomGuitar.Instance.PausePlaying();
                }
            }
            else
            {
                MasterAudio.UnmutePlaylist();

                if (GameManager.Instance != null)
                {
                    GameManager.MusicComposer.ResumePlaying();
                }
                else if (RandomGuitar.Instance != null)
                {
                    RandomGuitar.Instance.ResumePlaying();
                }
            }
        }
    }

    public bool IsSfxMuted
    {
        get { return m_isSfxMuted; }
        set
        {
            m_isSfxMuted = value;

            if (m_isSfxMuted == true)
            {
                // Muting sound effects zeroes the master level but keeps m_sfxVolume, so unmuting
                // restores the previous level.
                MasterAudio.MasterVolumeLevel = 0;
            }
            else
            {
                MasterAudio.MasterVolumeLevel = m_sfxVolume;
            }
        }
    }

    // CLASS METHODS
    public GameDataSettings()
    {

    }

    // PUBLIC METHODS
    public void Load(SaveFile saveFile)
    {
        m_musicVolume = saveFile.Read<float>("GameDataSettings.MusicVolume", m_musicVolume); // Read music volume.
        m_sfxVolume = saveFile.Read<float>("GameDataSettings.SfxVolume", m_sfxVolume); // Read SFX volume.
        m_isMusicMuted = saveFile.Read<bool>("GameDataSettings.IsMusicMuted", m_isMusicMuted); // Read music muted.
        m_isSfxMuted = saveFile.Read<bool>("GameDataSettings.IsSfxMuted", m_isSfxMuted); // Read SFX muted.

        // The property setters push the values to MasterAudio and the music players. Assigning the
        // fields alone would only change stored state.
        MusicVolume = m_musicVolume; // Set music value.
        SFXVolume = m_sfxVolume; // Set SFX value.

        // Mute is applied after volume, so sound effects loaded as muted stay at level 0.
        IsMusicMuted = m_isMusicMuted; // Set music muted value.
        IsSfxMuted = m_isSfxMuted; // Set SFX muted value.
    }

    public void Save(SaveFile saveFile)
    {
        saveFile.Write<float>("GameDataSettings.MusicVolume", m_musicVolume); // Write music volume.
        saveFile.Write<float>("GameDataSettings.SfxVolume", m_sfxVolume); // Write SFX volume.
        saveFile.Write<bool>("GameDataSettings.IsMusicMuted", m_isMusicMuted); // Write music muted.
        saveFile.Write<bool>("GameDataSettings.IsSfxMuted", m_isSfxMuted); // Write SFX muted.
    }
}
