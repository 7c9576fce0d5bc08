// Stand-in for the Unity engine's Debug, Application, SystemInfo, inspector attributes and
// ParticleSystem (not the real engine). Host-side extras (not Unity API) are marked as such.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    #region Debug

    public enum LogType { Error = 0, Warning = 2, Log = 3 }

    /// <summary>The engine's console: every message goes to Console.Out and to Application.logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log( object message ) { Write( LogType.Log, message ); }
        public static void LogWarning( object message ) { Write( LogType.Warning, message ); }
        public static void LogError( object message ) { Write( LogType.Error, message ); }

        private static void Write( LogType type, object message )
        {
            string text = message == null ? "Null" : message.ToString();
            switch( type )
            {
                case LogType.Warning: Console.Out.WriteLine( "[Warning] " + text ); break;
                case LogType.Log: Console.Out.WriteLine( text ); break;
                default: Console.Out.WriteLine( "[" + type + "] " + text ); break;
            }
            Application.RaiseLogMessage( text, type );
        }
    }
    #endregion

    #region Application

    public static class Application
    {
        public delegate void LogCallback( string condition, string stackTrace, LogType type );

        /// <summary>Raised for every Debug message.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>Host side (not Unity API): the last URL given to OpenURL; no browser is opened.</summary>
        public static string LastOpenedURL { get; set; }

        /// <summary>The entry assembly's version (without a source-revision suffix), else "1.0".</summary>
        public static string version
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                string v = entry?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if( string.IsNullOrEmpty( v ) )
                    v = entry?.GetName().Version?.ToString();
                if( string.IsNullOrEmpty( v ) )
                    return "1.0";
                int plus = v.IndexOf( '+' );
                return plus >= 0 ? v.Substring( 0, plus ) : v;
            }
        }

        /// <summary>$UNITY_PERSISTENT_DATA_PATH if set, else a folder under the system temp folder; created on use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable( "UNITY_PERSISTENT_DATA_PATH" );
                if( string.IsNullOrEmpty( path ) )
                    path = Path.Combine( Path.GetTempPath(), "unity3d", Assembly.GetEntryAssembly()?.GetName().Name ?? "Game" );
                Directory.CreateDirectory( path );
                return path;
            }
        }

        public static void OpenURL( string url ) { LastOpenedURL = url; }

        internal static void RaiseLogMessage( string text, LogType type )
        {
            logMessageReceived?.Invoke( text, "", type );
        }
    }
    #endregion

    #region SystemInfo

    /// <summary>The machine's description, read from this machine once (the host may override it).</summary>
    public static class SystemInfo
    {
        private static string s_deviceModel;
        private static int s_systemMemorySize = -1;
        private static int s_processorCount = -1;

        public static string deviceModel
        {
            get
            {
                if( s_deviceModel == null )
                {
                    const string dmi = "/sys/class/dmi/id/product_name";
                    try { s_deviceModel = File.Exists( dmi ) ? File.ReadAllText( dmi ).Trim() : ""; }
                    catch( Exception ) { s_deviceModel = ""; }
                    if( s_deviceModel.Length == 0 )
                        s_deviceModel = Environment.MachineName;
                }
                return s_deviceModel;
            }
        }

        /// <summary>In megabytes.</summary>
        public static int systemMemorySize
        {
            get
            {
                if( s_systemMemorySize < 0 )
                    s_systemMemorySize = (int)( GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / ( 1024 * 1024 ) );
                return s_systemMemorySize;
            }
        }

        public static int processorCount
        {
            get
            {
                if( s_processorCount < 0 )
                    s_processorCount = Environment.ProcessorCount;
                return s_processorCount;
            }
        }

        /// <summary>Host side (not Unity API): pretend to be another device; null/-1 keeps this machine's value.</summary>
        public static void SetDevice( string deviceModel, int systemMemorySize, int processorCount )
        {
            s_deviceModel = deviceModel;
            s_systemMemorySize = systemMemorySize;
            s_processorCount = processorCount;
        }
    }
    #endregion

    #region Attributes

    [AttributeUsage( AttributeTargets.Field, Inherited = true, AllowMultiple = false )]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class SerializeField : Attribute {}

    public sealed class HideInInspector : Attribute {}

    [AttributeUsage( AttributeTargets.Field, Inherited = true, AllowMultiple = true )]
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute( string header ) {}
    }

    [AttributeUsage( AttributeTargets.Field, Inherited = true, AllowMultiple = false )]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute( float min, float max ) {}
    }

    [AttributeUsage( AttributeTargets.Field, Inherited = true, AllowMultiple = false )]
    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute( string tooltip ) {}
    }

    [AttributeUsage( AttributeTargets.Class, Inherited = false, AllowMultiple = false )]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    /// <summary>AddComponent adds the named components first when the GameObject lacks them.</summary>
    [AttributeUsage( AttributeTargets.Class, Inherited = true, AllowMultiple = true )]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent( Type requiredComponent ) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage( AttributeTargets.Class, Inherited = false, AllowMultiple = false )]
    public sealed class ExecuteInEditMode : Attribute {}
    #endregion

    #region ParticleSystem

    /// <summary>
    /// A particle effect reduced to its lifetime: alive while playing until its duration has passed on
    /// scaled time (or while playing when looping). With play-on-awake it starts whenever its
    /// GameObject becomes active, and it stops when the GameObject goes inactive.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_duration = 5f;
        [SerializeField] private bool m_looping;
        [SerializeField] private bool m_playOnAwake = true;

        [NonSerialized] private bool m_playing;
        [NonSerialized] private float m_startTime;

        public void Play( bool withChildren )
        {
            m_playing = true;
            m_startTime = Time.time;
            if( withChildren )
                foreach( ParticleSystem child in GetComponentsInChildren<ParticleSystem>() )
                    if( child != this )
                        child.Play( false );
        }

        public bool IsAlive( bool withChildren )
        {
            if( IsAliveSelf() )
                return true;
            if( withChildren )
                foreach( ParticleSystem child in GetComponentsInChildren<ParticleSystem>() )
                    if( child != this && child.IsAliveSelf() )
                        return true;
            return false;
        }

        private bool IsAliveSelf()
        {
            return m_playing && ( m_looping || Time.time - m_startTime < m_duration );
        }

        internal override void OnBecameActive()
        {
            if( m_playOnAwake )
                Play( false );
        }

        internal override void OnBecameInactive()
        {
            m_playing = false;
        }
    }
    #endregion
}
