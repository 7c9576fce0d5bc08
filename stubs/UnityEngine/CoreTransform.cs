// Stand-in for the Unity engine's Transform (not the real engine): a local position, rotation and
// scale under a parent, with the world values and matrices derived from the chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        internal void CopyFrom( Transform other )
        {
            m_localPosition = other.m_localPosition;
            m_localRotation = other.m_localRotation;
            m_localScale = other.m_localScale;
            if( other.m_parent != null && other.m_gameObject == m_gameObject )
            {
                // Replacing the Transform of the same GameObject keeps its place in the hierarchy.
                m_parent = other.m_parent;
                m_parent.m_children[m_parent.m_children.IndexOf( other )] = this;
            }
            if( other.m_gameObject == m_gameObject )
            {
                foreach( Transform child in other.m_children )
                {
                    child.m_parent = this;
                    m_children.Add( child );
                }
            }
        }

        #region Hierarchy

        public Transform parent { get { return m_parent; } set { SetParent( value, true ); } }
        public Transform root { get { Transform t = this; while( t.m_parent != null ) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild( int index ) { return m_children[index]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public void SetParent( Transform newParent ) { SetParent( newParent, true ); }

        public void SetParent( Transform newParent, bool worldPositionStays )
        {
            if( newParent == m_parent )
                return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            GameObject go = m_gameObject;
            if( m_parent != null )
                m_parent.m_children.Remove( this );
            else
                go.m_scene.m_data?.m_roots.Remove( go );
            m_parent = newParent;
            if( newParent != null )
            {
                newParent.m_children.Add( this );
                go.m_scene = newParent.m_gameObject.m_scene;
            }
            else if( !go.m_isAsset && !go.m_destroyed )
            {
                go.m_scene.m_data?.m_roots.Add( go );
            }
            // Only the world position and rotation are restored; the local scale is kept as it
            // was. Unity also adjusts the local scale so that the world scale stays the same.
            if( worldPositionStays )
            {
                position = pos;
                rotation = rot;
            }
            if( !go.m_destroyed )
                go.Activate();
        }

        public Transform Find( string n )
        {
            Transform t = this;
            foreach( string part in n.Split( '/' ) )
            {
                Transform next = null;
                foreach( Transform child in t.m_children )
                    if( child.name == part ) { next = child; break; }
                if( next == null )
                    return null;
                t = next;
            }
            return t;
        }
        #endregion

        #region Local and world values

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = Quaternion.Normalize( value ); } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4( m_localPosition ); }
            set { m_localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4( value ); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = Quaternion.Normalize( m_parent == null ? value : Quaternion.Inverse( m_parent.rotation ) * value ); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler( value ); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS( m_localPosition, m_localRotation, m_localScale );
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation( value ); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        #endregion

        #region Movement

        public void LookAt( Vector3 worldPosition ) { LookAt( worldPosition, Vector3.up ); }
        public void LookAt( Vector3 worldPosition, Vector3 worldUp )
        {
            Vector3 dir = worldPosition - position;
            if( dir.sqrMagnitude > 0f )
                rotation = Quaternion.LookRotation( dir, worldUp );
        }
        #endregion
    }
}
