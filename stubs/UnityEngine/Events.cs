// Stand-in for the Unity engine's UnityEvent (not the real engine): persistent listeners (a target
// object and a method name, as the inspector wires them, kept in serialized fields so Instantiate
// remaps the target to the clone) and runtime listeners added from code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public enum PersistentListenerMode { Void = 1, Int = 3 }

    /// <summary>One inspector-wired call: a method found by name on the target, with an optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] private Object m_target;
        [SerializeField] private string m_methodName;
        [SerializeField] private PersistentListenerMode m_mode = PersistentListenerMode.Void;
        [SerializeField] private int m_intArgument;

        internal PersistentCall() {}

        internal PersistentCall( Object target, string methodName, PersistentListenerMode mode, object argument )
        {
            m_target = target;
            m_methodName = methodName;
            m_mode = mode;
            if( mode == PersistentListenerMode.Int )
                m_intArgument = (int)argument;
        }

        /// <summary>Calls the method on the target; a destroyed target or a missing method is skipped.</summary>
        internal void Invoke()
        {
            if( m_target == null || string.IsNullOrEmpty( m_methodName ) )
                return;
            object[] args = m_mode == PersistentListenerMode.Int ? new object[] { m_intArgument } : new object[0];
            MethodInfo method = FindMethod( m_target.GetType(), m_methodName, args );
            if( method == null )
            {
                Debug.LogWarning( "UnityEvent: no method " + m_methodName + " on " + m_target );
                return;
            }
            try
            {
                method.Invoke( m_target, args );
            }
            catch( TargetInvocationException e )
            {
                // The listener's own exception reaches the caller of Invoke, as a direct call would.
                ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
            }
        }

        /// <summary>A public or private instance method of the type or a base, taking exactly these arguments.</summary>
        private static MethodInfo FindMethod( Type type, string name, object[] args )
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for( Type t = type; t != null; t = t.BaseType )
            {
                foreach( MethodInfo m in t.GetMethods( flags ) )
                {
                    if( m.Name != name || m.IsGenericMethodDefinition )
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if( ps.Length != args.Length )
                        continue;
                    bool fits = true;
                    for( int i = 0; i < ps.Length && fits; i++ )
                        fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType( args[i] );
                    if( fits )
                        return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_persistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_runtimeCalls = new List<Delegate>();

        #region Host side (not Unity API): wiring what the inspector would wire

        public void AddPersistentListener( Object target, string methodName ) { Persistent.Add( new PersistentCall( target, methodName, PersistentListenerMode.Void, null ) ); }
        public void AddPersistentListener( Object target, string methodName, int argument ) { Persistent.Add( new PersistentCall( target, methodName, PersistentListenerMode.Int, argument ) ); }
        #endregion

        private List<PersistentCall> Persistent { get { return m_persistentCalls ?? ( m_persistentCalls = new List<PersistentCall>() ); } }
        private List<Delegate> Runtime { get { return m_runtimeCalls ?? ( m_runtimeCalls = new List<Delegate>() ); } }

        protected void AddCall( Delegate call ) { if( call != null ) Runtime.Add( call ); }

        /// <summary>Persistent calls first, then runtime ones, over a snapshot so listeners may change the lists.</summary>
        protected void InvokeAll( Action<Delegate> callRuntime )
        {
            foreach( PersistentCall call in Persistent.ToArray() )
                call.Invoke();
            foreach( Delegate call in Runtime.ToArray() )
                callRuntime( call );
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener( UnityAction call ) { AddCall( call ); }
        public void Invoke() { InvokeAll( call => ( (UnityAction)call )() ); }
    }
}
