/*
 * Merges the meshes of a list of MeshFilters into new meshes, one per shared material, placed on
 * or under this object. Subclasses override Execute to gather the filters and pass them to
 * Combine; Start calls Execute when executeOnStart is set. Combine groups each source's mesh,
 * submesh index and relative transform by material, hides each source renderer it used, and then
 * builds the combined meshes with MeshCombineUtility.Combine. The finished event fires once
 * combining ends.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.CombineMeshes
{
    public class CombineBase : MonoBehaviour
    {
        [Header("Events")]
        [SerializeField] private UnityEvent m_onFinished;
        
        [Header("Combine Properties")]
        [SerializeField] private bool m_generateTriangleStrips = true;
        [SerializeField] private bool m_executeOnStart = true;

        [Header("Mesh Properties")]
        [SerializeField] private bool m_castShadows = true;
        [SerializeField] private bool m_receiveShadows = true;
        [SerializeField] private bool m_isStatic = true;
        /// <summary>
        /// When false, any filter whose GameObject has a Rigidbody is skipped and left drawing as
        /// it is.
        /// </summary>
        [SerializeField] private bool m_combineRigidBodies = true;

        private void Start()
        {
            if (this.m_executeOnStart)
            {
                this.Execute();
            }
        }

        /// <summary>
        /// Does nothing here; subclasses collect the filters and call Combine.
        /// </summary>
        public virtual void Execute()
        {
            
        }

        /// <summary>
        /// Combine the meshes as children of this GameObject.
        /// </summary>
        /// <param name="meshesToCombine"></param>
        protected void Combine(System.Collections.Generic.List<MeshFilter> meshesToCombine)
        {
            Matrix4x4 myTransform = this.transform.worldToLocalMatrix;
            // Keys are materials and values are ArrayLists of mesh instances that share that
            // material.
            System.Collections.Hashtable combines = new System.Collections.Hashtable();

            // Combine meshes.
            for (int i = 0; i < meshesToCombine.Count; i++)
            {
                MeshFilter meshFilter = meshesToCombine[i];

                // Skip rigidbodies.
                Rigidbody rigidbody = meshFilter.gameObject.GetComponent<Rigidbody>();
                if (!m_combineRigidBodies && rigidbody != null)
                {
                    continue;
                }
                
                Renderer renderer = meshFilter.GetComponent<Renderer>();
                MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance();
                instance.mesh = meshFilter.sharedMesh;
                
                // Sources with no renderer, a disabled renderer or no shared mesh are left
                // untouched.
                if (renderer != null && renderer.enabled && instance.mesh != null)
                {
                    // World-to-local of this object times the source's local-to-world maps source
                    // vertices into this object's local space, so the combined mesh lines up when
                    // placed on or under this object.
                    instance.transform = myTransform * meshFilter.transform.localToWorldMatrix;

                    Material[] materials = renderer.sharedMaterials;
                    
                    for (int n = 0; n < materials.Length; n++)
                    {
                        // Extra materials beyond the submesh count map to the last submesh; 3
                        // materials on a 2-submesh mesh give indexes 0, 1, 1.
                        instance.subMeshIndex = System.Math.Min(n, instance.mesh.subMeshCount - 1);

                        // An empty material slot has nothing to draw its submesh with.
                        if (materials[n] == null)
                        {
                            continue;
                        }

                        // Simulate dictionary with more than one Mesh value using the hash table.
                        System.Collections.ArrayList objects = (System.Collections.ArrayList)combines[materials[n]];
                        if (objects != null)
                        {
                            objects.Add(instance);
                        }
                        else
                        {
                            objects = new System.Collections.ArrayList();
                            objects.Add(instance);
                            combines.Add(materials[n], objects);
                        }
                    }

                    // Hidden so the source is not drawn again next to the combined copy; its
                    // GameObject stays in place.
                    renderer.enabled = false;
                }
            }
            
            // Create child GameObjects for combined meshes.
            foreach (System.Collections.DictionaryEntry de in combines)
            {
                var objectValue = (System.Collections.ArrayList) de.Value;
                var instanceArray =
                    (MeshCombineUtility.MeshInstance[]) objectValue.ToArray(typeof(MeshCombineUtility.MeshInstance));

                // Combine into one mesh.
                if (combines.Count == 1)
                {
                    // Generate a new mesh with all materials.
                    if (this.GetComponent(typeof(MeshFilter)) == null)
                    {
                        this.gameObject.AddComponent(typeof(MeshFilter));
                    }

                    if (!this.GetComponent<MeshRenderer>())
                    {
                        this.gameObject.AddComponent<MeshRenderer>();
                    }

                    this.gameObject.isStatic = this.m_isStatic;
                    MeshFilter ms = (MeshFilter) this.GetComponent(typeof(MeshFilter));
                    ms.mesh = MeshCombineUtility.Combine(instanceArray, this.m_generateTriangleStrips);

                    // Apply material to mesh.
                    Renderer renderer = this.gameObject.GetComponent<Renderer>();
                    renderer.material = (Material) de.Key;
                    renderer.enabled = true;
                    renderer.castShadows = this.m_castShadows;
                    renderer.receiveShadows = this.m_receiveShadows;
                }
                // Create a child for each material, add combined meshes to that child.
                else
                {
                    GameObject go = new GameObject("Combined mesh");

                    // Parent to this GameObject.
                    go.transform.parent = this.transform;
                    // An identity local transform keeps the mesh, already in this object's local
                    // space, at the same world spot.
                    go.transform.localScale = Vector3.one;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localPosition = Vector3.zero;

                    go.AddComponent(typeof(MeshFilter));
                    go.AddComponent<MeshRenderer>();

                    // Apply material to mesh.
                    Renderer renderer = go.GetComponent<Renderer>();
                    renderer.material = (Material) de.Key;
                    renderer.castShadows = this.m_castShadows;
                    renderer.receiveShadows = this.m_receiveShadows;

                    go.isStatic = this.m_isStatic;

                    MeshFilter ms = (MeshFilter) go.GetComponent(typeof(MeshFilter));
                    ms.mesh = MeshCombineUtility.Combine(instanceArray, this.m_generateTriangleStrips);
                }
            }
            
            // Fires even when nothing was combined.
            if (m_onFinished != null)
            {
                m_onFinished.Invoke();
            }
        }
    }
}
