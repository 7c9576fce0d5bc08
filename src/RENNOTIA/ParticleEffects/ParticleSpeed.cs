/*
 * An empty component that also runs in edit mode, without behaviour.
 */
using UnityEngine;

namespace RENNOTIA.ParticleEffects
{
    [ExecuteInEditMode]
    public class ParticleSpeed : MonoBehaviour
    {
        
    }
}
