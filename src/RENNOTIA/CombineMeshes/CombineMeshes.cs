/*
 * Combines the MeshFilters listed in the inspector, skipping null entries.
 */
using UnityEngine;

namespace RENNOTIA.CombineMeshes
{
    /// <summary>
    /// This script combines the user's mesh into this GameObject.
    /// </summary>
    public class CombineMeshes : CombineBase
    {
        [SerializeField] private MeshFilter[] m_meshesToCombine;
        [SerializeField] private bool m_combineInactiveMeshes = true;

        public override void Execute()
        {
            System.Collections.Generic.List<MeshFilter> meshFilters =
                new System.Collections.Generic.List<MeshFilter>();

            for (int i = 0; i < m_meshesToCombine.Length; i++)
            {
                // Filters on inactive GameObjects are skipped only when combining inactive meshes
                // is turned off; otherwise they are combined as well.
                if (m_meshesToCombine[i] == null ||
                    !m_combineInactiveMeshes && !m_meshesToCombine[i].gameObject.activeInHierarchy)
                {
                    continue;
                }
                
                meshFilters.Add(m_meshesToCombine[i]);
            }
            
            this.Combine(meshFilters);
        }
    }
}
