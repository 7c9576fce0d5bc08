/*
 * Tests the three mesh combiners by building one-triangle parts, running one frame with Host.Step,
 * and checking the merged meshes, the materials and the renderers left behind. Triangle and Part
 * build the inputs, each part a three-vertex mesh with its own renderer and material.
 * CombineChildren is checked on a parent's children, CombineMeshes on an explicit filter list that
 * excludes inactive sources, and CombineObjects on a list of game objects in which one filter can
 * be reached twice.
 */
using RENNOTIA.CombineMeshes;
using UnityEngine;
using Xunit;

/// <summary>CombineChildren, CombineMeshes and CombineObjects merge meshes per material.</summary>
public class MeshCombineTests : EngineTest
{
    /// <summary>
    /// Builds a new three-vertex, one-triangle mesh on each call, so each part owns its mesh and
    /// every vertex count asserted below is a multiple of three.
    /// </summary>
    private static Mesh Triangle()
    {
        var mesh = new Mesh();
        mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up };
        mesh.uv = new[] { Vector2.zero, Vector2.right, Vector2.up };
        mesh.triangles = new[] { 0, 1, 2 };
        return mesh;
    }

    private static MeshFilter Part( string name, Transform parent, Vector3 position, Material material )
    {
        var go = new GameObject( name );
        // SetParent with false keeps local values, so the local position set next is relative to
        // the parent; a null parent leaves the part at the scene root.
        go.transform.SetParent( parent, false );
        go.transform.localPosition = position;
        var filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = Triangle();
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        return filter;
    }

    [Fact]
    public void CombineChildrenMergesTheChildrenIntoItsOwnMeshOnStart()
    {
        var stone = new Material( (Shader)null );
        var root = new GameObject( "Wall" );
        root.transform.position = new Vector3( 10f, 0f, 0f );
        MeshFilter a = Part( "A", root.transform, new Vector3( 0f, 0f, 1f ), stone );
        MeshFilter b = Part( "B", root.transform, new Vector3( 0f, 0f, 2f ), stone );
        // Gives B a second, null material slot; the asserts still expect B to merge under stone,
        // with a single material on the root.
        b.GetComponent<Renderer>().sharedMaterials = new[] { stone, null }; // an empty slot draws nothing
        var onFinished = new UnityEngine.Events.UnityEvent();
        bool done = false;
        onFinished.AddListener( () => done = true );
        Add<CombineChildren>( root, "m_onFinished", onFinished );

        Host.Step();

        Mesh combined = root.GetComponent<MeshFilter>().sharedMesh;
        // Two parts of three vertices give six; the indices run 0 to 5, A's triangle first, then
        // B's with its indices offset by A's three vertices.
        Assert.Equal( 6, combined.vertexCount );
        Assert.Equal( new[] { 0, 1, 2, 3, 4, 5 }, combined.triangles );
        // Vertex 4 is B's Vector3.right moved by B's local offset (0,0,2), giving (1,0,2); the
        // root's world x of 10 does not appear, so the vertices are in the root's local space.
        Assert.Equal( new Vector3( 1f, 0f, 2f ), combined.vertices[4] );
        Assert.Same( stone, root.GetComponent<Renderer>().sharedMaterial );
        // The merged sources have their renderers switched off, so only the root's combined mesh
        // draws.
        Assert.False( a.GetComponent<Renderer>().enabled );
        Assert.False( b.GetComponent<Renderer>().enabled );
        Assert.True( done );
    }

    [Fact]
    public void EachMaterialGetsAChildAndSkippedSourcesStayAsTheyAre()
    {
        var stone = new Material( (Shader)null );
        var wood = new Material( (Shader)null );
        var root = new GameObject( "Props" );
        MeshFilter a = Part( "A", null, Vector3.zero, stone );
        MeshFilter b = Part( "B", null, Vector3.zero, wood );
        MeshFilter hidden = Part( "Hidden", null, Vector3.zero, stone );
        hidden.gameObject.SetActive( false );
        // The null entry and the inactive part must be passed over, because
        // m_combineInactiveMeshes is false; only a (stone) and b (wood) remain, one per material,
        // which gives two children of three vertices each.
        Add<CombineMeshes>( root, "m_meshesToCombine", new[] { a, b, hidden, null }, "m_combineInactiveMeshes", false );

        Host.Step();

        Assert.Equal( 2, root.transform.childCount );
        foreach( Transform child in root.transform )
            Assert.Equal( 3, child.GetComponent<MeshFilter>().sharedMesh.vertexCount );
        // The skipped source keeps its renderer enabled, unlike the merged ones.
        Assert.True( hidden.GetComponent<Renderer>().enabled );
    }

    [Fact]
    public void CombineObjectsTakesAFilterListedTwiceOnce()
    {
        var stone = new Material( (Shader)null );
        var house = new GameObject( "House" );
        MeshFilter roof = Part( "Roof", house.transform, Vector3.up, stone );
        MeshFilter shed = Part( "Shed", null, Vector3.zero, stone );
        shed.gameObject.SetActive( false ); // inactive ones are combined too, as set by default
        var root = new GameObject( "Combined" );
        // Roof is reached twice, as a child of house and as its own entry, and the inactive shed
        // is included too; one roof plus the shed gives six vertices, not nine.
        Add<CombineObjects>( root, "m_objectsToCombine", new[] { house, roof.gameObject, shed.gameObject } );

        Host.Step();

        Assert.Equal( 6, root.GetComponent<MeshFilter>().sharedMesh.vertexCount );
    }
}
