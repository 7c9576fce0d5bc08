// Stand-in for the Unity engine's physics (not the real engine): box colliders with world bounds,
// rigidbodies, and OnTriggerEnter sent when a trigger starts to overlap another collider, one of the
// two with a Rigidbody. Overlap is tested on axis-aligned world bounds once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds( transform.position, Vector3.zero ); } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 e = m_Size * 0.5f;
                var b = new Bounds( m.MultiplyPoint3x4( m_Center ), Vector3.zero );
                for( int i = 0; i < 8; i++ )
                {
                    var corner = new Vector3( ( i & 1 ) == 0 ? -e.x : e.x, ( i & 2 ) == 0 ? -e.y : e.y, ( i & 4 ) == 0 ? -e.z : e.z );
                    b.Encapsulate( m.MultiplyPoint3x4( m_Center + corner ) );
                }
                return b;
            }
        }
    }

    /// <summary>
    /// This Rigidbody has an empty body with no mass, velocity or gravity, unlike Unity's. Here it
    /// only decides which collider pairs may report triggers.
    /// </summary>
    public class Rigidbody : Component {}

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> s_overlaps = new HashSet<(Collider, Collider)>();

        /// <summary>Finds trigger pairs that started to overlap this frame and sends them OnTriggerEnter.</summary>
        internal static void Simulate()
        {
            var colliders = new List<Collider>();
            foreach( GameObject go in Host.s_gameObjects.ToArray() )
                if( go.activeInHierarchy )
                    foreach( Component c in go.m_components )
                        if( c is Collider col && col.enabled && !col.m_destroyed )
                            colliders.Add( col );

            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for( int i = 0; i < colliders.Count; i++ )
            {
                Collider a = colliders[i];
                Bounds ba = a.bounds;
                for( int j = i + 1; j < colliders.Count; j++ )
                {
                    Collider b = colliders[j];
                    if( !a.isTrigger && !b.isTrigger )
                        continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if( ra == null && rb == null || ra != null && ra == rb )
                        continue;
                    // Overlap is tested on axis-aligned world bounds, so a rotated box can trigger
                    // from its empty corners. Unity tests the actual collider shapes. Only
                    // OnTriggerEnter is ever sent here; Unity also sends OnTriggerStay and
                    // OnTriggerExit.
                    if( !ba.Intersects( b.bounds ) )
                        continue;
                    var pair = ( a, b );
                    now.Add( pair );
                    if( !s_overlaps.Contains( pair ) )
                        entered.Add( pair );
                }
            }
            s_overlaps.Clear();
            s_overlaps.UnionWith( now );
            foreach( var (a, b) in entered )
            {
                SendTrigger( a, b );
                SendTrigger( b, a );
            }
        }

        private static void SendTrigger( Collider self, Collider other )
        {
            if( self.m_destroyed || other.m_destroyed || !self.gameObject.activeInHierarchy )
                return;
            var receivers = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if( body != null && body.gameObject != self.gameObject )
                receivers.Add( body.gameObject );
            // This stub skips disabled MonoBehaviours. Unity sends trigger messages to disabled
            // behaviours as well.
            foreach( GameObject go in receivers )
                foreach( Component c in go.m_components.ToArray() )
                    if( c is MonoBehaviour mb && mb.enabled && !mb.m_destroyed )
                        Host.SendTo( mb, "OnTriggerEnter", other );
        }
    }
}
