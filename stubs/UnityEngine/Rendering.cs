// Stand-in for the Unity engine's rendering side (not the real engine): meshes, materials, renderers
// with their bounds, the perspective camera's projections, the screen and the quality settings.
// Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    #region Assets

    public sealed class Shader : Object
    {
        private Shader() {}
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;

        public Material( Shader shader ) { m_Shader = shader; }
        public Material( Material source )
        {
            m_Shader = source.m_Shader;
            name = source.name;
        }
    }

    /// <summary>Stand-in extra: a public constructor, since nothing here draws textures to make sprites from.</summary>
    public sealed class Sprite : Object
    {
        public Sprite() {}
    }

    /// <summary>Vertices, normals, uvs and one triangle list per submesh.</summary>
    public sealed class Mesh : Object
    {
        [Serializable]
        private class SubMesh
        {
            public int[] triangles = new int[0];
        }

        [SerializeField] private Vector3[] m_vertices = new Vector3[0];
        [SerializeField] private Vector3[] m_normals = new Vector3[0];
        [SerializeField] private Vector2[] m_uv = new Vector2[0];
        [SerializeField] private List<SubMesh> m_subMeshes = new List<SubMesh> { new SubMesh() };
        [SerializeField] private Bounds m_bounds;

        public Mesh() {}

        public int vertexCount { get { return m_vertices.Length; } }
        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

        /// <summary>Setting it keeps the first submeshes and adds empty ones.</summary>
        public int subMeshCount
        {
            get { return m_subMeshes.Count; }
            set
            {
                if( value < 0 )
                    throw new ArgumentOutOfRangeException( nameof( value ) );
                while( m_subMeshes.Count > value )
                    m_subMeshes.RemoveAt( m_subMeshes.Count - 1 );
                while( m_subMeshes.Count < value )
                    m_subMeshes.Add( new SubMesh() );
            }
        }

        /// <summary>Every submesh's triangles in one list; setting it leaves a single submesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach( SubMesh s in m_subMeshes )
                    all.AddRange( s.triangles );
                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                SetTriangles( value, 0 );
            }
        }

        public int[] GetTriangles( int submesh )
        {
            CheckSubMesh( submesh );
            return (int[])m_subMeshes[submesh].triangles.Clone();
        }

        public void SetTriangles( int[] triangles, int submesh ) { SetTriangles( triangles, submesh, true ); }
        public void SetTriangles( int[] triangles, int submesh, bool calculateBounds )
        {
            CheckSubMesh( submesh );
            triangles = triangles ?? new int[0];
            if( triangles.Length % 3 != 0 )
                throw new ArgumentException( "Mesh.SetTriangles: the index count must be a multiple of 3" );
            foreach( int index in triangles )
                if( index < 0 || index >= m_vertices.Length )
                    throw new ArgumentException( "Mesh.SetTriangles: triangles refer to out of bounds vertices" );
            m_subMeshes[submesh].triangles = (int[])triangles.Clone();
            if( calculateBounds )
                RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if( m_vertices.Length == 0 )
            {
                m_bounds = new Bounds();
                return;
            }
            var b = new Bounds( m_vertices[0], Vector3.zero );
            foreach( Vector3 v in m_vertices )
                b.Encapsulate( v );
            m_bounds = b;
        }

        private void CheckSubMesh( int submesh )
        {
            if( submesh < 0 || submesh >= m_subMeshes.Count )
                throw new IndexOutOfRangeException( "Mesh: submesh index " + submesh + " is out of range (subMeshCount " + m_subMeshes.Count + ")" );
        }
    }
    #endregion

    #region Renderers

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [NonSerialized] private Mesh m_ownMesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        /// <summary>The first read copies a shared mesh, so changes stay with this filter.</summary>
        public Mesh mesh
        {
            get
            {
                if( m_Mesh != null && !ReferenceEquals( m_Mesh, m_ownMesh ) )
                {
                    Mesh copy = Instantiate( m_Mesh );
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = m_ownMesh = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = m_ownMesh = value; }
        }
    }

    /// <summary>
    /// Holds the materials and whether it draws. material copies the first shared material on first
    /// read so changes stay with this renderer; assigning material makes it this renderer's own.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private bool m_CastShadows = true;
        [SerializeField] private bool m_ReceiveShadows = true;
        [NonSerialized] private List<Material> m_ownMaterials = new List<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool castShadows { get { return m_CastShadows; } set { m_CastShadows = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst( value ); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                if( m_Materials.Length == 0 )
                    return null;
                MakeOwn( 0 );
                return m_Materials[0];
            }
            set
            {
                SetFirst( value );
                Owned.Add( value );
            }
        }

        /// <summary>World-space box around the drawn mesh, or an empty box at the position without one.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = LocalMesh();
                if( mesh == null )
                    return new Bounds( transform.position, Vector3.zero );
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 c = local.center, e = local.extents;
                var world = new Bounds( m.MultiplyPoint3x4( c ), Vector3.zero );
                for( int i = 0; i < 8; i++ )
                {
                    var corner = new Vector3( ( i & 1 ) == 0 ? -e.x : e.x, ( i & 2 ) == 0 ? -e.y : e.y, ( i & 4 ) == 0 ? -e.z : e.z );
                    world.Encapsulate( m.MultiplyPoint3x4( c + corner ) );
                }
                return world;
            }
        }

        internal virtual Mesh LocalMesh() { return null; }

        private List<Material> Owned { get { return m_ownMaterials ?? ( m_ownMaterials = new List<Material>() ); } }

        private void SetFirst( Material value )
        {
            if( m_Materials.Length == 0 )
                m_Materials = new Material[1];
            m_Materials[0] = value;
        }

        private void MakeOwn( int index )
        {
            Material shared = m_Materials[index];
            if( shared == null || Owned.Contains( shared ) )
                return;
            var copy = new Material( shared ) { name = shared.name + " (Instance)" };
            m_Materials[index] = copy;
            Owned.Add( copy );
        }
    }

    /// <summary>Draws the mesh of the MeshFilter beside it.</summary>
    public class MeshRenderer : Renderer
    {
        internal override Mesh LocalMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }
    }
    #endregion

    #region Camera and screen

    /// <summary>The screen in pixels (1280x720).</summary>
    public static class Screen
    {
        private static int s_width = 1280;
        private static int s_height = 720;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
    }

    /// <summary>
    /// A perspective camera looking along its transform's forward (scale ignored), with a vertical
    /// field of view in degrees; the viewport is 0..1 from the bottom left and covers the whole screen.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [NonSerialized] private float m_aspect = -1f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach( Camera camera in FindObjectsOfType<Camera>() )
                    if( camera.CompareTag( "MainCamera" ) )
                        return camera;
                return null;
            }
        }

        /// <summary>Width over height: the screen's unless set.</summary>
        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>x, y in 0..1 across the view, z the distance in front of the camera in world units.</summary>
        public Vector3 WorldToViewportPoint( Vector3 position )
        {
            Vector3 local = Quaternion.Inverse( transform.rotation ) * ( position - transform.position );
            float halfHeight = Mathf.Tan( m_FieldOfView * 0.5f * Mathf.Deg2Rad ) * local.z;
            float halfWidth = halfHeight * aspect;
            return new Vector3( 0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z );
        }

        public Vector3 WorldToScreenPoint( Vector3 position ) { return ViewportToScreenPoint( WorldToViewportPoint( position ) ); }

        /// <summary>The world point at viewport x, y and z world units in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint( Vector3 position )
        {
            float halfHeight = Mathf.Tan( m_FieldOfView * 0.5f * Mathf.Deg2Rad ) * position.z;
            float halfWidth = halfHeight * aspect;
            var local = new Vector3( ( position.x - 0.5f ) * 2f * halfWidth, ( position.y - 0.5f ) * 2f * halfHeight, position.z );
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint( Vector3 position ) { return new Vector3( position.x * pixelWidth, position.y * pixelHeight, position.z ); }
        public Vector3 ScreenToViewportPoint( Vector3 position ) { return new Vector3( position.x / pixelWidth, position.y / pixelHeight, position.z ); }

        /// <summary>From the near plane under the point, away from the camera's position.</summary>
        public Ray ViewportPointToRay( Vector3 position )
        {
            Vector3 origin = ViewportToWorldPoint( new Vector3( position.x, position.y, m_NearClipPlane ) );
            return new Ray( origin, origin - transform.position );
        }

        public Ray ScreenPointToRay( Vector3 position ) { return ViewportPointToRay( ScreenToViewportPoint( position ) ); }
    }
    #endregion

    #region Quality

    public enum ShadowQuality { Disable = 0, All = 2 }

    public enum BlendWeights { TwoBones = 2, FourBones = 4 }

    /// <summary>The quality settings the game sets for the device; they change nothing else here.</summary>
    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
    }
    #endregion
}
