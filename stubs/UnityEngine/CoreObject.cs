// Stand-in for the Unity engine's object model (not the real engine): Object, GameObject, Component,
// Behaviour, MonoBehaviour and ScriptableObject, with the message order, active state, Instantiate
// (deep copy of serialized fields, references inside the copy remapped to the copy) and Destroy that
// the game's scripts rely on. The host's side (frames, taps, scenes) is in CoreHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        private static int s_nextID = 1;

        private string m_name = "";
        private int m_instanceID = s_nextID++;
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        #region Lifetime

        private static bool IsNull( Object o ) { return ReferenceEquals( o, null ) || o.m_destroyed; }
        public static bool operator ==( Object a, Object b ) { bool an = IsNull( a ), bn = IsNull( b ); return an || bn ? an && bn : ReferenceEquals( a, b ); }
        public static bool operator !=( Object a, Object b ) { return !( a == b ); }
        public static implicit operator bool( Object o ) { return !IsNull( o ); }
        public override bool Equals( object other ) { return other is Object o ? this == o : other == null && m_destroyed; }
        public override int GetHashCode() { return m_instanceID; }

        /// <summary>Destroyed at the end of the frame (or after t seconds of scaled time).</summary>
        public static void Destroy( Object obj, float t = 0f )
        {
            if( IsNull( obj ) )
                return;
            // With t at zero and no frame running, the object goes at once here, unlike Unity,
            // where Destroy always waits until after the current Update loop; a delay t is
            // measured in scaled Time.time and checked only at the end of each Step.
            if( t <= 0f && !Host.InFrame )
                DestroyImmediate( obj );
            else
                Host.QueueDestroy( obj, Time.time + t );
        }

        public static void DestroyImmediate( Object obj )
        {
            if( IsNull( obj ) )
                return;
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses to destroy a Transform component and logs an error.
            if( obj is Component c && !( obj is Transform ) )
                c.DestroyComponent();
            else if( obj is GameObject go )
                go.DestroyGameObject();
            else if( obj is Transform t )
                t.gameObject.DestroyGameObject();
            else
                obj.m_destroyed = true;
        }

        public static void DontDestroyOnLoad( Object target )
        {
            GameObject go = target as GameObject ?? ( target as Component )?.gameObject;
            if( go != null )
                go.transform.root.gameObject.MoveToScene( SceneManager.s_dontDestroyOnLoad );
        }

        public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll( FindObjectsOfType( typeof( T ) ), o => (T)o ); }
        public static Object[] FindObjectsOfType( Type type )
        {
            var found = new List<Object>();
            foreach( GameObject go in Host.s_gameObjects )
            {
                if( !go.activeInHierarchy || go.m_destroyed )
                    continue;
                if( type.IsInstanceOfType( go ) )
                    found.Add( go );
                foreach( Component c in go.m_components )
                    if( type.IsInstanceOfType( c ) && ( !( c is Behaviour b ) || b.enabled ) )
                        found.Add( c );
            }
            return found.ToArray();
        }
        #endregion

        #region Instantiate

        public static T Instantiate<T>( T original ) where T : Object { return (T)Clone( original, null, null, null, false ); }
        public static T Instantiate<T>( T original, Transform parent ) where T : Object { return (T)Clone( original, parent, null, null, false ); }
        public static T Instantiate<T>( T original, Transform parent, bool worldPositionStays ) where T : Object { return (T)Clone( original, parent, null, null, worldPositionStays ); }
        public static T Instantiate<T>( T original, Vector3 position, Quaternion rotation ) where T : Object { return (T)Clone( original, null, position, rotation, true ); }
        public static T Instantiate<T>( T original, Vector3 position, Quaternion rotation, Transform parent ) where T : Object { return (T)Clone( original, parent, position, rotation, true ); }
        public static Object Instantiate( Object original ) { return Clone( original, null, null, null, false ); }
        public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) { return Clone( original, null, position, rotation, true ); }

        private static Object Clone( Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays )
        {
            if( IsNull( original ) )
                throw new ArgumentException( "The Object you want to instantiate is null." );
            if( !( original is GameObject ) && !( original is Component ) )
            {
                // Assets (ScriptableObject, Material, Mesh ...): a shallow-deep copy of their fields.
                var map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
                Object copy = (Object)CreateRaw( original.GetType() );
                map[original] = copy;
                CopyFields( original, copy, map, true );
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ( (Component)original ).gameObject;
            GameObject clone = source.CloneHierarchy( parent );
            clone.name = source.name + "(Clone)";
            if( position.HasValue )
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            else if( parent != null && worldStays )
            {
                clone.transform.position = source.transform.position;
                clone.transform.rotation = source.transform.rotation;
            }
            clone.Activate();
            if( original is Component oc )
                return clone.m_components[source.m_components.IndexOf( oc )];
            return clone;
        }

        internal static object CreateRaw( Type type )
        {
            return Activator.CreateInstance( type, true );
        }

        private const BindingFlags k_fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static IEnumerable<FieldInfo> SerializedFields( Type type )
        {
            for( Type t = type; t != null && t != typeof( Object ) && t != typeof( object ); t = t.BaseType )
            {
                foreach( FieldInfo f in t.GetFields( k_fieldFlags ) )
                {
                    if( f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof( Delegate ).IsAssignableFrom( f.FieldType ) )
                        continue;
                    if( f.IsPublic || f.IsDefined( typeof( SerializeField ), true ) )
                        yield return f;
                }
            }
        }

        /// <summary>Copies the serialized fields of one object onto another, deep-copying plain data.</summary>
        internal static void CopyFields( object from, object to, Dictionary<object, object> map, bool serializedOnly )
        {
            foreach( FieldInfo f in SerializedFields( from.GetType() ) )
                f.SetValue( to, CopyValue( f.GetValue( from ), map ) );
        }

        private static object CopyValue( object value, Dictionary<object, object> map )
        {
            if( value == null )
                return null;
            if( value is Object o )
                return map.TryGetValue( o, out object mapped ) ? mapped : o;
            Type type = value.GetType();
            if( type.IsPrimitive || type.IsEnum || value is string || value is decimal )
                return value;
            if( map.TryGetValue( value, out object done ) )
                return done;
            if( value is Array array )
            {
                Array copy = Array.CreateInstance( type.GetElementType(), array.Length );
                map[value] = copy;
                for( int i = 0; i < array.Length; i++ )
                    copy.SetValue( CopyValue( array.GetValue( i ), map ), i );
                return copy;
            }
            if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) )
            {
                IList copy = (IList)Activator.CreateInstance( type );
                map[value] = copy;
                foreach( object item in (IList)value )
                    copy.Add( CopyValue( item, map ) );
                return copy;
            }
            if( type.IsValueType )
            {
                object boxed = value;
                if( type.IsSerializable )
                    foreach( FieldInfo f in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) )
                        f.SetValue( boxed, CopyValue( f.GetValue( value ), map ) );
                return boxed;
            }
            if( type.IsSerializable || type.IsDefined( typeof( SerializableAttribute ), false ) )
            {
                object copy = CreateRaw( type );
                map[value] = copy;
                CopyFields( value, copy, map, true );
                return copy;
            }
            // A field whose class is not Serializable, such as a Dictionary, comes back as the
            // same reference, so the original and its clone share it here, unlike Unity, which
            // does not serialize such a field and leaves the clone with the value its own
            // initializer gives.
            return value;
        }
        #endregion
    }

    /// <summary>Base of the engine's assets made in code.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance( typeof( T ) ); }
        public static ScriptableObject CreateInstance( Type type )
        {
            var so = (ScriptableObject)CreateRaw( type );
            Host.SendTo( so, "Awake" );
            Host.SendTo( so, "OnEnable" );
            return so;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Scene m_scene;
        internal bool m_isAsset;
        private bool m_activeSelf = true;
        private bool m_wasActive;

        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this( "New Game Object" ) {}
        public GameObject( string name ) : this( name, null ) {}
        public GameObject( string name, params Type[] components ) : this( name, false )
        {
            Activate();
            if( components != null )
                foreach( Type t in components )
                    AddComponent( t );
        }

        private GameObject( string name, bool isAsset )
        {
            this.name = name;
            m_isAsset = isAsset || Host.s_buildingPrefab;
            AddComponentInternal( typeof( Transform ) );
            if( !m_isAsset )
            {
                Host.s_gameObjects.Add( this );
                m_scene = Host.CurrentScene;
                m_scene.m_data.m_roots.Add( this );
            }
        }

        internal static GameObject CreateRaw( string name, bool isAsset ) { return new GameObject( name, isAsset ); }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_components[0]; } }
        public Scene scene { get { return transform.root.gameObject.m_scene; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if( m_destroyed || m_isAsset )
                    return false;
                for( Transform t = transform; t != null; t = t.parent )
                    if( !t.gameObject.m_activeSelf || t.gameObject.m_isAsset )
                        return false;
                return true;
            }
        }

        /// <summary>Active along the parent chain, counting a prefab asset as active.</summary>
        internal bool ActiveChain
        {
            get
            {
                for( Transform t = transform; t != null; t = t.parent )
                    if( !t.gameObject.m_activeSelf || t.gameObject.m_destroyed )
                        return false;
                return true;
            }
        }

        /// <summary>
        /// This stub only compares the strings; Unity also checks the tag against the project's
        /// defined tags and logs an error for one that is not defined.
        /// </summary>
        public bool CompareTag( string other ) { return tag == other; }

        public void SetActive( bool value )
        {
            if( m_activeSelf == value )
                return;
            m_activeSelf = value;
            Activate();
        }

        /// <summary>Sends Awake/OnEnable or OnDisable down the hierarchy where the active state changed.</summary>
        internal void Activate()
        {
            if( m_isAsset || Host.s_buildingScene != null )
                return;
            var all = new List<GameObject>();
            CollectHierarchy( all );
            foreach( GameObject go in all )
                go.UpdateActiveState();
        }

        private void CollectHierarchy( List<GameObject> list )
        {
            list.Add( this );
            foreach( Transform child in transform.m_children.ToArray() )
                child.gameObject.CollectHierarchy( list );
        }

        internal void UpdateActiveState()
        {
            bool active = activeInHierarchy;
            if( active == m_wasActive )
                return;
            m_wasActive = active;
            foreach( Component c in m_components.ToArray() )
            {
                if( c.m_destroyed )
                    continue;
                if( active )
                    c.OnBecameActive();
                else
                    c.OnBecameInactive();
            }
        }

        #region Components

        public T AddComponent<T>() where T : Component { return (T)AddComponent( typeof( T ) ); }

        public Component AddComponent( Type type )
        {
            foreach( RequireComponent req in type.GetCustomAttributes<RequireComponent>( true ) )
                foreach( Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 } )
                    if( t != null && GetComponent( t ) == null )
                        AddComponent( t );
            Component c = AddComponentInternal( type );
            if( m_wasActive )
                c.OnBecameActive();
            return c;
        }

        internal Component AddComponentInternal( Type type )
        {
            var c = (Component)Object.CreateRaw( type );
            c.m_gameObject = this;
            if( c is Transform t && m_components.Count > 0 )
            {
                // A RectTransform replaces the plain Transform, keeping its place in the hierarchy.
                var old = (Transform)m_components[0];
                t.CopyFrom( old );
                m_components[0] = t;
                old.m_destroyed = true;
                return t;
            }
            m_components.Add( c );
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent( typeof( T ) ); }
        public Component GetComponent( Type type )
        {
            foreach( Component c in m_components )
                if( !c.m_destroyed && type.IsInstanceOfType( c ) )
                    return c;
            return null;
        }


        public T GetComponentInChildren<T>( bool includeInactive = false ) { var list = new List<T>(); Collect( list, true, includeInactive, true ); return list.Count > 0 ? list[0] : default( T ); }
        public T[] GetComponentsInChildren<T>( bool includeInactive = false ) { var list = new List<T>(); Collect( list, true, includeInactive ); return list.ToArray(); }

        public T GetComponentInParent<T>()
        {
            // The walk up the parents here also returns components on inactive objects, unlike
            // Unity's GetComponentInParent without includeInactive, which skips inactive
            // GameObjects.
            for( Transform t = transform; t != null; t = t.parent )
            {
                T c = t.gameObject.GetComponent<T>();
                if( c != null && !c.Equals( null ) )
                    return c;
            }
            return default( T );
        }

        private void Collect<T>( List<T> list, bool recursive, bool includeInactive, bool firstOnly = false )
        {
            if( !includeInactive && !ActiveChain )
                return;
            foreach( Component c in m_components )
            {
                if( !c.m_destroyed && c is T item )
                {
                    list.Add( item );
                    if( firstOnly )
                        return;
                }
            }
            if( recursive )
                foreach( Transform child in transform.m_children )
                {
                    child.gameObject.Collect( list, true, includeInactive, firstOnly );
                    if( firstOnly && list.Count > 0 )
                        return;
                }
        }
        #endregion

        #region Messages

        public void SendMessage( string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver )
        {
            bool received = false;
            foreach( Component c in m_components.ToArray() )
                if( c is MonoBehaviour && !c.m_destroyed )
                    received |= Host.SendTo( c, methodName, value );
            if( !received && options == SendMessageOptions.RequireReceiver )
                Debug.LogError( "SendMessage " + methodName + " has no receiver!" );
        }

        public void SendMessage( string methodName, SendMessageOptions options ) { SendMessage( methodName, null, options ); }
        #endregion

        #region Lifetime

        internal void MoveToScene( Scene scene )
        {
            if( m_scene.m_data != null )
                m_scene.m_data.m_roots.Remove( this );
            m_scene = scene;
            if( transform.parent == null )
                scene.m_data.m_roots.Add( this );
        }

        internal void DestroyGameObject()
        {
            if( m_destroyed )
                return;
            if( m_activeSelf && activeInHierarchy )
            {
                m_activeSelf = false;
                Activate();
            }
            foreach( Transform child in transform.m_children.ToArray() )
                child.gameObject.DestroyGameObject();
            foreach( Component c in m_components.ToArray() )
            {
                if( c is MonoBehaviour && c.m_awoken )
                    Host.SendTo( c, "OnDestroy" );
                c.m_destroyed = true;
            }
            transform.SetParent( null, false );
            m_scene.m_data?.m_roots.Remove( this );
            Host.s_gameObjects.Remove( this );
            m_destroyed = true;
        }

        internal GameObject CloneHierarchy( Transform parent )
        {
            var map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
            var pairs = new List<KeyValuePair<GameObject, GameObject>>();
            GameObject root = CloneShape( parent, map, pairs );
            foreach( var pair in pairs )
                for( int i = 0; i < pair.Key.m_components.Count; i++ )
                    CopyFields( pair.Key.m_components[i], pair.Value.m_components[i], map, true );
            return root;
        }

        private GameObject CloneShape( Transform parent, Dictionary<object, object> map, List<KeyValuePair<GameObject, GameObject>> pairs )
        {
            var go = new GameObject( name, false );
            // Inactive while it is put together, so parenting it wakes nothing before its components
            // and fields are there; Clone activates the finished copy.
            go.m_activeSelf = false;
            go.tag = tag;
            go.layer = layer;
            go.isStatic = isStatic;
            map[this] = go;
            pairs.Add( new KeyValuePair<GameObject, GameObject>( this, go ) );
            if( transform.GetType() != typeof( Transform ) )
                go.AddComponentInternal( transform.GetType() );
            go.transform.CopyFrom( transform );
            map[transform] = go.transform;
            if( parent != null )
                go.transform.SetParent( parent, false );
            for( int i = 1; i < m_components.Count; i++ )
                map[m_components[i]] = go.AddComponentInternal( m_components[i].GetType() );
            foreach( Transform child in transform.m_children )
                child.gameObject.CloneShape( go.transform, map, pairs );
            go.m_activeSelf = m_activeSelf;
            return go;
        }
        #endregion
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag( string other ) { return m_gameObject.tag == other; }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent( Type type ) { return m_gameObject.GetComponent( type ); }
        public T GetComponentInChildren<T>( bool includeInactive = false ) { return m_gameObject.GetComponentInChildren<T>( includeInactive ); }
        public T[] GetComponentsInChildren<T>( bool includeInactive = false ) { return m_gameObject.GetComponentsInChildren<T>( includeInactive ); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public void SendMessage( string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver ) { m_gameObject.SendMessage( methodName, value, options ); }

        internal virtual void OnBecameActive() {}
        internal virtual void OnBecameInactive() {}

        internal void DestroyComponent()
        {
            if( this is Behaviour b && b.enabled && m_gameObject.activeInHierarchy )
                OnBecameInactive();
            if( this is MonoBehaviour && m_awoken )
                Host.SendTo( this, "OnDestroy" );
            m_destroyed = true;
            m_gameObject.m_components.Remove( this );
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool m_enabledSent;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if( m_Enabled == value )
                    return;
                m_Enabled = value;
                if( m_gameObject != null && m_awoken && m_gameObject.activeInHierarchy )
                {
                    if( value )
                        SendEnable();
                    else
                        SendDisable();
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_gameObject.activeInHierarchy; } }

        internal override void OnBecameActive()
        {
            if( !m_awoken )
            {
                m_awoken = true;
                OnAwake();
                if( m_destroyed || !m_gameObject.activeInHierarchy )
                    return;
            }
            if( m_Enabled )
                SendEnable();
        }

        internal override void OnBecameInactive()
        {
            if( m_enabledSent )
                SendDisable();
        }

        internal virtual void OnAwake() {}
        internal virtual void SendEnable() { m_enabledSent = true; }
        internal virtual void SendDisable() { m_enabledSent = false; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        internal override void OnAwake() { Host.SendTo( this, "Awake" ); Host.s_behaviours.Add( this ); }
        internal override void SendEnable() { base.SendEnable(); Host.SendTo( this, "OnEnable" ); }
        internal override void SendDisable()
        {
            base.SendDisable();
            if( !m_gameObject.activeInHierarchy )
                StopAllCoroutines();
            Host.SendTo( this, "OnDisable" );
        }

        #region Coroutines

        public Coroutine StartCoroutine( IEnumerator routine )
        {
            if( routine == null )
                throw new ArgumentNullException( nameof( routine ) );
            if( !m_gameObject.activeInHierarchy )
            {
                Debug.LogError( "Coroutine couldn't be started because the game object '" + name + "' is inactive!" );
                // Unity logs the same error but returns null here; this stub returns a Coroutine
                // already marked done.
                return new Coroutine( this, routine ) { m_done = true };
            }
            var co = new Coroutine( this, routine );
            m_coroutines.Add( co );
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine( string methodName ) { return StartCoroutine( methodName, null ); }
        public Coroutine StartCoroutine( string methodName, object value )
        {
            MethodInfo m = Host.FindMethod( GetType(), methodName );
            return StartCoroutine( (IEnumerator)m.Invoke( this, m.GetParameters().Length == 0 ? null : new[] { value } ) );
        }

        public void StopCoroutine( Coroutine routine ) { routine.Stop(); }

        public void StopAllCoroutines()
        {
            foreach( Coroutine co in m_coroutines.ToArray() )
                co.Stop();
        }
        #endregion

        /// <summary>
        /// Invoke runs as a coroutine in this stub, so StopAllCoroutines cancels a pending Invoke,
        /// and calling it on an inactive object logs the coroutine error, unlike Unity, where only
        /// CancelInvoke cancels an Invoke.
        /// </summary>
        public void Invoke( string methodName, float time ) { StartCoroutine( InvokeLater( methodName, time ) ); }
        private IEnumerator InvokeLater( string methodName, float time ) { yield return new WaitForSeconds( time ); Host.SendTo( this, methodName ); }
    }

    public class YieldInstruction {}

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds( float seconds ) { m_Seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of IEnumerators, the innermost on top.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        private object m_waitFor;
        private float m_resumeTime;
        private int m_resumeFrame;

        internal Coroutine( MonoBehaviour owner, IEnumerator routine )
        {
            m_owner = owner;
            m_stack.Push( routine );
        }

        internal void Stop()
        {
            m_done = true;
            m_stack.Clear();
            m_owner.m_coroutines.Remove( this );
        }

        internal bool IsReady()
        {
            if( m_done )
                return false;
            if( Time.frameCount < m_resumeFrame )
                return false;
            switch( m_waitFor )
            {
                case WaitForSeconds _:
                    return Time.time >= m_resumeTime;
                case Coroutine co:
                    return co.m_done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        internal void Step()
        {
            while( !m_done && m_stack.Count > 0 )
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch( Exception e )
                {
                    Host.ReportException( e );
                    Stop();
                    return;
                }
                if( m_done )
                    return;
                if( !more )
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if( current is IEnumerator nested )
                {
                    m_stack.Push( nested );
                    continue;
                }
                m_waitFor = current;
                m_resumeFrame = Time.frameCount + 1;
                if( current is WaitForSeconds w )
                    m_resumeTime = Time.time + w.m_Seconds;
                if( current is Coroutine || current is AsyncOperation )
                    m_resumeFrame = Time.frameCount;
                return;
            }
            if( !m_done )
                Stop();
        }
    }
}
