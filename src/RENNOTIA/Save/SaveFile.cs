using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace RENNOTIA.Save
{
    /// <summary>
    /// A key/value save kept in one text file (a JSON object of strings) under
    /// Application.persistentDataPath. Values are held in memory: Load reads the file, Save writes
    /// it back. Reading a missing key gives the default passed in.
    /// </summary>
    public class SaveFile
    {
        #region Private Variables
        private readonly string m_filePath;
        private Dictionary<string, string> m_values = new Dictionary<string, string>();
        #endregion

        #region Public Methods
        /// <summary>
        /// The file lives at persistentDataPath/fileName; nothing is read until Load.
        /// </summary>
        public SaveFile( string fileName )
        {
            m_filePath = Path.Combine( Application.persistentDataPath, fileName );
        }

        /// <summary>
        /// Replaces the values in memory with the file's. Returns false (and keeps no values) when
        /// there is no file yet.
        /// </summary>
        public bool Load()
        {
            m_values = new Dictionary<string, string>();

            if( !File.Exists( m_filePath ) )
                return false;

            m_values = JsonSerializer.Deserialize<Dictionary<string, string>>( File.ReadAllText( m_filePath ) );
            return true;
        }

        /// <summary>
        /// Writes every value to the file.
        /// </summary>
        public void Save()
        {
            File.WriteAllText( m_filePath, JsonSerializer.Serialize( m_values, new JsonSerializerOptions { WriteIndented = true } ) );
        }

        /// <summary>
        /// Works for bool, int, long, float, double, string and enums (kept by name).
        /// </summary>
        public T Read<T>( string key, T defaultValue )
        {
            string text;
            if( !m_values.TryGetValue( key, out text ) )
                return defaultValue;

            if( typeof( T ).IsEnum )
                return (T)Enum.Parse( typeof( T ), text );

            return (T)Convert.ChangeType( text, typeof( T ), CultureInfo.InvariantCulture );
        }

        public void Write<T>( string key, T value )
        {
            m_values[key] = Convert.ToString( value, CultureInfo.InvariantCulture );
        }

        public DateTime ReadDateTime( string key, DateTime defaultValue )
        {
            string text;
            DateTime value;
            if( m_values.TryGetValue( key, out text ) && DateTime.TryParse( text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value ) )
                return value;

            return defaultValue;
        }

        public void WriteDateTime( string key, DateTime value )
        {
            m_values[key] = value.ToString( "o", CultureInfo.InvariantCulture );
        }
        #endregion
    }
}
