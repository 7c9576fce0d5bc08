/*
 * Passes the MeshFilters of this object and its active descendants to Combine.
 */
using UnityEngine;

namespace RENNOTIA.CombineMeshes
{
    /// <summary>
    /// This script combines all children mesh into this GameObject.
    /// </summary>
    public class CombineChildren : CombineBase
    {
        public override void Execute()
        {
            System.Collections.Generic.List<MeshFilter> meshes = new System.Collections.Generic.List<MeshFilter>();
            // Without includeInactive, filters on inactive children are left out, and this
            // object's own filter is included if it has one.
            MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();

            for (int i = 0; i < filters.Length; i++)
            {
                meshes.Add(filters[i]);
            }
            
            this.Combine(meshes);
        }
    }
}
