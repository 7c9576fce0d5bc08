// Stand-in for the Unity engine's player loop, Time and Input (not the real engine), and the host's
// side that only the example and tests call: Host runs frames, delivers taps, registers what a scene
// of a given name holds, builds prefab assets and sets serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        internal static SceneData s_buildingScene;
        internal static bool s_buildingPrefab;
        private static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions thrown by scripts during messages and coroutines (the engine logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static bool InFrame { get; private set; }

        internal static Scene CurrentScene
        {
            get { return new Scene( s_buildingScene ?? SceneManager.s_active ); }
        }

        #region Frames

        /// <summary>Destroys every object and scene and sets time, input and the registered scenes back to the start.</summary>
        public static void Reset()
        {
            foreach( GameObject go in s_gameObjects.ToArray() )
            {
                go.m_destroyed = true;
                foreach( Component c in go.m_components )
                    c.m_destroyed = true;
            }
            s_gameObjects.Clear();
            s_behaviours.Clear();
            s_sceneBuilders.Clear();
            s_destroyQueue.Clear();
            Exceptions.Clear();
            SceneManager.ResetScenes();
            Time.ResetTime();
            Input.ResetInput();
            Resources.s_cache.Clear();
        }

        /// <summary>Runs one frame of dt seconds of real time.</summary>
        public static void Step( float dt = 1f / 60f )
        {
            InFrame = true;
            Time.Advance( dt );
            Input.BeginFrame();
            SceneManager.ProcessOperations();

            foreach( MonoBehaviour b in LiveBehaviours() )
            {
                if( !b.m_started && b.m_awoken && b.isActiveAndEnabled && !b.m_destroyed )
                {
                    b.m_started = true;
                    SendTo( b, "Start" );
                }
            }
            Physics.Simulate();
            foreach( MonoBehaviour b in LiveBehaviours() )
                if( b.m_started && b.isActiveAndEnabled && !b.m_destroyed )
                    SendTo( b, "Update" );
            ResumeCoroutines();
            Animation.AdvanceAll();
            foreach( MonoBehaviour b in LiveBehaviours() )
                if( b.m_started && b.isActiveAndEnabled && !b.m_destroyed )
                    SendTo( b, "LateUpdate" );
            ProcessDestroys();
            InFrame = false;
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Run( float seconds, float dt = 1f / 60f )
        {
            int frames = Mathf.Max( 1, Mathf.RoundToInt( seconds / dt ) );
            for( int i = 0; i < frames; i++ )
                Step( dt );
        }

        /// <summary>Runs frames until done() holds or maxSeconds of real time have passed; tells which.</summary>
        public static bool RunUntil( Func<bool> done, float maxSeconds, float dt = 1f / 60f )
        {
            for( float t = 0f; t < maxSeconds; t += dt )
            {
                if( done() )
                    return true;
                Step( dt );
            }
            return done();
        }

        /// <summary>A tap at a screen point, pressed in the next frame; taps queued together come a frame apart.</summary>
        public static void Tap( Vector2 screenPosition ) { Input.QueueTap( screenPosition ); }

        /// <summary>Sends OnApplicationPause to every script, as the player does when the app goes to the background.</summary>
        public static void Pause( bool paused ) { Broadcast( "OnApplicationPause", paused ); }

        /// <summary>Sends OnApplicationQuit to every script, as the player does before it exits.</summary>
        public static void Quit() { Broadcast( "OnApplicationQuit", null ); }

        private static void Broadcast( string message, object value )
        {
            foreach( MonoBehaviour b in LiveBehaviours() )
                if( !b.m_destroyed && b.m_gameObject.activeInHierarchy )
                    SendTo( b, message, value );
        }

        private static MonoBehaviour[] LiveBehaviours()
        {
            s_behaviours.RemoveAll( b => b.m_destroyed );
            return s_behaviours.ToArray();
        }

        private static void ResumeCoroutines()
        {
            foreach( MonoBehaviour b in LiveBehaviours() )
                foreach( Coroutine co in b.m_coroutines.ToArray() )
                    if( co.IsReady() )
                        co.Step();
        }

        internal static void QueueDestroy( Object obj, float time ) { s_destroyQueue.Add( new KeyValuePair<Object, float>( obj, time ) ); }

        private static void ProcessDestroys()
        {
            foreach( var entry in s_destroyQueue.ToArray() )
            {
                if( entry.Value <= Time.time )
                {
                    s_destroyQueue.Remove( entry );
                    Object.DestroyImmediate( entry.Key );
                }
            }
        }
        #endregion

        #region Scenes and assets

        /// <summary>Registers what the scene of this name holds: build() creates its objects when it loads.</summary>
        public static void RegisterScene( string name, Action build ) { s_sceneBuilders[name] = build; }

        /// <summary>Builds a prefab asset: the objects build() creates belong to no scene and get no messages until instantiated.</summary>
        public static GameObject BuildPrefab( string name, Action<GameObject> build )
        {
            bool was = s_buildingPrefab;
            s_buildingPrefab = true;
            try
            {
                var root = new GameObject( name );
                build?.Invoke( root );
                return root;
            }
            finally
            {
                s_buildingPrefab = was;
            }
        }

        /// <summary>Sets a serialized field, as the inspector would, also a private field of a base class.</summary>
        public static void SetField( object target, string fieldName, object value )
        {
            FieldInfo f = FindField( target.GetType(), fieldName );
            if( f == null )
                throw new MissingFieldException( target.GetType().Name, fieldName );
            f.SetValue( target, value );
        }

        /// <summary>Reads a field, also a private one of a base class.</summary>
        public static T GetField<T>( object target, string fieldName ) { return (T)FindField( target.GetType(), fieldName ).GetValue( target ); }

        internal static FieldInfo FindField( Type type, string fieldName )
        {
            for( Type t = type; t != null; t = t.BaseType )
            {
                FieldInfo f = t.GetField( fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
                if( f != null )
                    return f;
            }
            return null;
        }
        #endregion

        #region Messages

        internal static MethodInfo FindMethod( Type type, string name )
        {
            string key = type.FullName + ":" + name;
            if( s_methods.TryGetValue( key, out MethodInfo found ) )
                return found;
            for( Type t = type; t != null && t != typeof( MonoBehaviour ) && found == null; t = t.BaseType )
                foreach( MethodInfo m in t.GetMethods( BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                    if( m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition )
                    {
                        found = m;
                        break;
                    }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls the named message on a script if it has one; an exception is logged and kept.</summary>
        internal static bool SendTo( object target, string method, object value = null )
        {
            MethodInfo m = FindMethod( target.GetType(), method );
            if( m == null )
                return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if( ps.Length == 1 )
            {
                Type type = ps[0].ParameterType;
                object arg = value;
                if( arg != null && !type.IsInstanceOfType( arg ) )
                    arg = arg is IConvertible && typeof( IConvertible ).IsAssignableFrom( type ) ? Convert.ChangeType( arg, type ) : null;
                args = new[] { arg ?? ( type.IsValueType ? Activator.CreateInstance( type ) : null ) };
            }
            try
            {
                object result = m.Invoke( m.IsStatic ? null : target, args );
                if( result is System.Collections.IEnumerator routine && target is MonoBehaviour mb && mb.m_gameObject.activeInHierarchy )
                    mb.StartCoroutine( routine );
            }
            catch( TargetInvocationException e )
            {
                ReportException( e.InnerException );
            }
            return true;
        }

        internal static void ReportException( Exception e )
        {
            Exceptions.Add( e );
            Console.Error.WriteLine( e );
        }
        #endregion
    }

    public static class Time
    {
        private static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = Mathf.Max( 0f, value ); } }

        internal static void Advance( float dt )
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void ResetTime()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            s_timeScale = 1f;
        }
    }

    /// <summary>A tap from the host is seen as the left mouse button pressed for one frame.</summary>
    public static class Input
    {
        private static readonly Queue<Vector2> s_pending = new Queue<Vector2>();
        private static bool s_down;
        private static Vector2 s_position;

        public static Vector3 mousePosition { get { return s_position; } }
        public static bool GetMouseButtonDown( int button ) { return button == 0 && s_down; }

        internal static void QueueTap( Vector2 position ) { s_pending.Enqueue( position ); }

        internal static void BeginFrame()
        {
            s_down = !s_down && s_pending.Count > 0;
            if( s_down )
                s_position = s_pending.Dequeue();
        }

        internal static void ResetInput()
        {
            s_pending.Clear();
            s_down = false;
        }
    }
}
