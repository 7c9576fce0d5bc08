/*
 * Gathers the MeshFilters on each listed GameObject and its descendants and passes them to
 * Combine.
 */
using UnityEngine;

namespace RENNOTIA.CombineMeshes
{
    /// <summary>
    /// This script combines the user's objects into this GameObject.
    /// </summary>
    public class CombineObjects : CombineBase
    {
        [SerializeField] private GameObject[] m_objectsToCombine;
        [SerializeField] private bool m_combineInactiveObjects = true;

        public override void Execute()
        {
            System.Collections.Generic.List<MeshFilter> meshFilters =
                new System.Collections.Generic.List<MeshFilter>();
            
            for (int i = 0; i < m_objectsToCombine.Length; i++)
            {
                if (m_objectsToCombine[i] == null ||
                    !m_combineInactiveObjects && !m_objectsToCombine[i].activeInHierarchy)
                {
                    continue;
                }

                // The same flag decides both whether inactive listed objects are skipped and
                // whether inactive descendants are searched.
                MeshFilter[] filters = m_objectsToCombine[i].GetComponentsInChildren<MeshFilter>(m_combineInactiveObjects);

                for (int j = 0; j < filters.Length; j++)
                {
                    // Stops a filter being added twice when listed objects overlap, such as a
                    // parent listed together with its own child.
                    if (!meshFilters.Contains(filters[j]))
                    {
                        meshFilters.Add(filters[j]);
                    }
                }
            }
            
            this.Combine(meshFilters);
        }
    }
}
