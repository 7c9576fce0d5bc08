// Stand-in for the Unity engine's legacy Animation (not the real engine): named clips with a length
// and events; playing a clip advances its time on scaled time each frame, fires the events it passes
// on the GameObject that holds the Animation, and stops at the end unless it loops. No pose is sampled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float m_length = 1f;
        [SerializeField] private List<AnimationEvent> m_events = new List<AnimationEvent>();
        public WrapMode wrapMode;
        public bool legacy = true;

        public float length { get { return m_length; } set { m_length = value; } }
        public AnimationEvent[] events { get { return m_events.ToArray(); } set { m_events = new List<AnimationEvent>( value ); } }
        public void AddEvent( AnimationEvent evt ) { m_events.Add( evt ); }
    }

    public class AnimationState
    {
        internal bool m_playing;
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public bool enabled;
        public WrapMode wrapMode;

        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField] private WrapMode m_WrapMode;
        [SerializeField] private bool m_PlayAutomatically = true;
        private readonly List<AnimationState> m_states = new List<AnimationState>();
        private static readonly List<Animation> s_all = new List<Animation>();

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
        public bool isPlaying { get { return States.Exists( s => s.m_playing ); } }

        private List<AnimationState> States
        {
            get
            {
                if( m_states.Count == 0 )
                {
                    foreach( AnimationClip c in m_Animations )
                        if( c != null )
                            m_states.Add( new AnimationState { name = c.name, clip = c, wrapMode = c.wrapMode } );
                    if( m_Animation != null && m_states.Find( s => s.clip == m_Animation ) == null )
                        m_states.Add( new AnimationState { name = m_Animation.name, clip = m_Animation, wrapMode = m_Animation.wrapMode } );
                }
                return m_states;
            }
        }

        public AnimationState this[string name] { get { return States.Find( s => s.name == name ); } }
        public AnimationClip GetClip( string name ) { return this[name]?.clip; }
        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public void AddClip( AnimationClip clip, string newName )
        {
            var list = new List<AnimationClip>( m_Animations );
            list.Add( clip );
            m_Animations = list.ToArray();
            clip.name = newName;
            // Clearing the states drops every clip's time and playing flag, so a clip that was
            // playing stops here. In Unity, adding a clip leaves the others as they were.
            m_states.Clear();
        }

        public bool Play() { return m_Animation != null && Play( m_Animation.name ); }
        public bool Play( string animation )
        {
            AnimationState state = this[animation];
            if( state == null || !isActiveAndEnabled )
                return false;
            // A clip that is already playing goes on; another one starts from its beginning.
            foreach( AnimationState s in States )
                if( s != state )
                    s.m_playing = false;
            if( !state.m_playing )
                state.time = 0f;
            state.m_playing = state.enabled = true;
            if( !s_all.Contains( this ) )
                s_all.Add( this );
            return true;
        }

        public bool IsPlaying( string name ) { AnimationState s = this[name]; return s != null && s.m_playing; }
        public void Stop() { foreach( AnimationState s in States ) s.m_playing = s.enabled = false; }
        public void Stop( string name ) { AnimationState s = this[name]; if( s != null ) s.m_playing = s.enabled = false; }

        internal override void SendEnable()
        {
            base.SendEnable();
            if( m_PlayAutomatically && m_Animation != null && !isPlaying )
                Play();
        }

        internal override void SendDisable()
        {
            base.SendDisable();
            Stop();
        }

        /// <summary>Advances every playing clip by the frame's scaled time and fires the events it passes.</summary>
        internal static void AdvanceAll()
        {
            s_all.RemoveAll( a => a.m_destroyed );
            foreach( Animation a in s_all.ToArray() )
                if( a.isActiveAndEnabled )
                    a.Advance( Time.deltaTime );
        }

        private void Advance( float dt )
        {
            foreach( AnimationState s in States.ToArray() )
            {
                if( !s.m_playing )
                    continue;
                float from = s.time;
                float to = from + dt * s.speed;
                float length = s.length;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : m_WrapMode;
                // PingPong wraps the time back to 0 each pass, just as Loop does, where Unity runs
                // the clip backwards on every other pass.
                bool loop = mode == WrapMode.Loop || mode == WrapMode.PingPong;
                if( !loop && to >= length )
                {
                    s.time = length;
                    FireEvents( s, from, length, true );
                    if( mode != WrapMode.ClampForever && s.time >= length )
                        s.m_playing = s.enabled = false;
                    continue;
                }
                if( loop && length > 0f && to >= length )
                {
                    FireEvents( s, from, length, true );
                    s.time = to % length;
                    FireEvents( s, 0f, s.time, false );
                    continue;
                }
                s.time = to;
                FireEvents( s, from, to, false );
            }
        }

        private void FireEvents( AnimationState s, float from, float to, bool includeEnd )
        {
            foreach( AnimationEvent e in s.clip.events )
            {
                bool passed = ( e.time > from || e.time == 0f && from == 0f ) && ( e.time < to || includeEnd && e.time <= to );
                if( passed && !m_destroyed && gameObject.activeInHierarchy )
                {
                    object arg = e.objectReferenceParameter != null ? (object)e.objectReferenceParameter
                        : e.stringParameter != null ? e.stringParameter : null;
                    // Only one argument is sent: the object parameter if set, else the string,
                    // else the float. The int is never sent and no receiver is required. Unity
                    // instead passes whichever parameter the receiving method's signature asks
                    // for, and reports an event that has no receiver.
                    gameObject.SendMessage( e.functionName, arg ?? e.floatParameter, SendMessageOptions.DontRequireReceiver );
                }
            }
        }
    }
}
