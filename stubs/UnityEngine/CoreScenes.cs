// Stand-in for the Unity engine's scene loading and Resources (not the real engine). A scene is what
// the host registered under its name (Host.RegisterScene); it loads additively or alone, its objects
// wake up when the load completes in the next frame, and unloading destroys them. Resources reads the
// assets of the project's Resources folder: one JSON file an asset, "type" and its serialized fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action m_work;
        public bool isDone { get; internal set; }

        internal void Complete()
        {
            m_work?.Invoke();
            isDone = true;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>The Resources folder: beside the program, else src/Resources above the working folder.</summary>
        public static string RootPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable( "UNITY_RESOURCES_PATH" );
                if( !string.IsNullOrEmpty( env ) )
                    return env;
                string local = Path.Combine( AppContext.BaseDirectory, "Resources" );
                if( Directory.Exists( local ) )
                    return local;
                for( string dir = Directory.GetCurrentDirectory(); dir != null; dir = Path.GetDirectoryName( dir ) )
                    if( Directory.Exists( Path.Combine( dir, "src", "Resources" ) ) )
                        return Path.Combine( dir, "src", "Resources" );
                return local;
            }
        }

        public static Object[] LoadAll( string path ) { return LoadAll( path, typeof( Object ) ); }
        public static T[] LoadAll<T>( string path ) where T : Object { return Array.ConvertAll( LoadAll( path, typeof( T ) ), o => (T)o ); }

        public static Object[] LoadAll( string path, Type systemTypeInstance )
        {
            var found = new List<Object>();
            string folder = Path.Combine( RootPath, path );
            if( Directory.Exists( folder ) )
            {
                string[] files = Directory.GetFiles( folder, "*.json", SearchOption.AllDirectories );
                Array.Sort( files, StringComparer.Ordinal );
                foreach( string file in files )
                {
                    Object asset = LoadFile( file );
                    if( asset != null && systemTypeInstance.IsInstanceOfType( asset ) )
                        found.Add( asset );
                }
            }
            Object single = Load( path, systemTypeInstance );
            if( single != null && !found.Contains( single ) )
                found.Add( single );
            return found.ToArray();
        }

        public static T Load<T>( string path ) where T : Object { return (T)Load( path, typeof( T ) ); }
        public static Object Load( string path, Type systemTypeInstance )
        {
            string file = Path.Combine( RootPath, path + ".json" );
            Object asset = File.Exists( file ) ? LoadFile( file ) : null;
            return asset != null && systemTypeInstance.IsInstanceOfType( asset ) ? asset : null;
        }

        /// <summary>
        /// This completes at once and frees nothing: the s_cache entries stay. Unity's version
        /// unloads unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        #region Asset files

        private static Object LoadFile( string file )
        {
            string key = Path.GetFullPath( file );
            if( s_cache.TryGetValue( key, out Object cached ) )
                return cached;
            using( JsonDocument doc = JsonDocument.Parse( File.ReadAllText( file ) ) )
            {
                JsonElement root = doc.RootElement;
                Type type = FindType( root.GetProperty( "type" ).GetString() );
                var asset = (Object)Object.CreateRaw( type );
                asset.name = Path.GetFileNameWithoutExtension( file );
                s_cache[key] = asset;
                Fill( asset, root );
                if( asset is ScriptableObject )
                    Host.SendTo( asset, "OnEnable" );
                return asset;
            }
        }

        private static void Fill( object target, JsonElement json )
        {
            foreach( JsonProperty p in json.EnumerateObject() )
            {
                if( p.Name == "type" )
                    continue;
                FieldInfo f = Host.FindField( target.GetType(), p.Name );
                if( f == null )
                    throw new MissingFieldException( target.GetType().Name, p.Name );
                f.SetValue( target, Convert( p.Value, f.FieldType ) );
            }
        }

        private static object Convert( JsonElement v, Type type )
        {
            if( v.ValueKind == JsonValueKind.Null )
                return null;
            if( typeof( Object ).IsAssignableFrom( type ) )
                return Load( v.GetString().TrimStart( '@' ), type );
            if( type == typeof( string ) )
                return v.GetString();
            if( type.IsEnum )
                return v.ValueKind == JsonValueKind.String ? Enum.Parse( type, v.GetString() ) : Enum.ToObject( type, v.GetInt64() );
            if( type == typeof( bool ) )
                return v.GetBoolean();
            if( type.IsPrimitive )
                return System.Convert.ChangeType( v.GetDouble(), type );
            if( type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) )
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                foreach( JsonElement e in v.EnumerateArray() )
                    items.Add( Convert( e, element ) );
                Array array = Array.CreateInstance( element, items.Count );
                for( int i = 0; i < items.Count; i++ )
                    array.SetValue( items[i], i );
                return type.IsArray ? array : Activator.CreateInstance( type, array );
            }
            object value = Activator.CreateInstance( type, true );
            Fill( value, v );
            return value;
        }

        internal static Type FindType( string name )
        {
            foreach( Assembly a in AppDomain.CurrentDomain.GetAssemblies() )
                foreach( Type t in a.GetTypes() )
                    if( ( t.Name == name || t.FullName == name ) && typeof( Object ).IsAssignableFrom( t ) )
                        return t;
            throw new TypeLoadException( "No asset type " + name );
        }
        #endregion
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string m_name;
        public bool m_loaded;
        public readonly List<GameObject> m_roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal SceneData m_data;

        internal Scene( SceneData data ) { m_data = data; }

        public string name { get { return m_data?.m_name; } }
        public bool isLoaded { get { return m_data != null && m_data.m_loaded; } }
        public bool IsValid() { return m_data != null; }
        public GameObject[] GetRootGameObjects() { return m_data == null ? new GameObject[0] : m_data.m_roots.ToArray(); }
        public override bool Equals( object other ) { return other is Scene s && s.m_data == m_data; }
        public override int GetHashCode() { return m_data == null ? 0 : m_data.GetHashCode(); }
        public static bool operator ==( Scene a, Scene b ) { return a.m_data == b.m_data; }
        public static bool operator !=( Scene a, Scene b ) { return a.m_data != b.m_data; }
    }

    public static class SceneManager
    {
        internal static SceneData s_active;
        internal static SceneData s_dontDestroyOnLoadData;
        private static readonly List<SceneData> s_loaded = new List<SceneData>();
        private static readonly List<AsyncOperation> s_pending = new List<AsyncOperation>();

        static SceneManager() { ResetScenes(); }

        internal static Scene s_dontDestroyOnLoad { get { return new Scene( s_dontDestroyOnLoadData ); } }

        public static Scene GetActiveScene() { return new Scene( s_active ); }
        public static bool SetActiveScene( Scene scene ) { if( !scene.isLoaded ) return false; s_active = scene.m_data; return true; }
        public static Scene GetSceneByName( string name ) { return new Scene( s_loaded.Find( s => s.m_name == name ) ); }

        public static void LoadScene( string sceneName, LoadSceneMode mode = LoadSceneMode.Single )
        {
            // The scene is built and its objects activated within this call. Unity's LoadScene
            // finishes the load in the next frame instead.
            AsyncOperation op = LoadSceneAsync( sceneName, mode );
            if( op != null )
            {
                s_pending.Remove( op );
                op.Complete();
            }
        }

        /// <summary>Null, with an error, for a scene the host never registered; else the load completes next frame.</summary>
        public static AsyncOperation LoadSceneAsync( string sceneName, LoadSceneMode mode = LoadSceneMode.Single )
        {
            if( !Host.s_sceneBuilders.TryGetValue( sceneName, out Action build ) )
            {
                Debug.LogError( "Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings." );
                return null;
            }
            var data = new SceneData { m_name = sceneName };
            var op = new AsyncOperation();
            op.m_work = () =>
            {
                if( mode == LoadSceneMode.Single )
                    foreach( SceneData other in s_loaded.ToArray() )
                        if( other != s_dontDestroyOnLoadData )
                            Unload( other );
                s_loaded.Add( data );
                Host.s_buildingScene = data;
                try
                {
                    build();
                }
                finally
                {
                    Host.s_buildingScene = null;
                }
                data.m_loaded = true;
                if( mode == LoadSceneMode.Single || s_active == null )
                    s_active = data;
                foreach( GameObject root in data.m_roots.ToArray() )
                    if( !root.m_destroyed )
                        root.Activate();
            };
            s_pending.Add( op );
            return op;
        }

        public static AsyncOperation UnloadSceneAsync( string sceneName )
        {
            SceneData data = s_loaded.Find( s => s.m_name == sceneName );
            if( data == null )
                return null;
            var op = new AsyncOperation { m_work = () => Unload( data ) };
            s_pending.Add( op );
            return op;
        }


        private static void Unload( SceneData data )
        {
            if( !s_loaded.Remove( data ) )
                return;
            foreach( GameObject root in data.m_roots.ToArray() )
                Object.DestroyImmediate( root );
            data.m_loaded = false;
            if( s_active == data )
                s_active = s_loaded.Find( s => s != s_dontDestroyOnLoadData ) ?? new SceneData { m_name = "Untitled", m_loaded = true };
        }

        internal static void ProcessOperations()
        {
            AsyncOperation[] ops = s_pending.ToArray();
            s_pending.Clear();
            foreach( AsyncOperation op in ops )
                op.Complete();
        }

        internal static void ResetScenes()
        {
            s_loaded.Clear();
            s_pending.Clear();
            s_active = new SceneData { m_name = "Main", m_loaded = true };
            s_dontDestroyOnLoadData = new SceneData { m_name = "DontDestroyOnLoad", m_loaded = true };
            s_loaded.Add( s_active );
        }
    }
}
