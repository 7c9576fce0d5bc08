using System;
using System.Collections;
using UnityEngine;

namespace RENNOTIA.Animations
{
    public static class AnimationExtensions
    {
        /// <summary>
        /// Coroutine: plays the clip, waits until it has run its length and then calls onComplete.
        /// With ignoreTimeScale the clip is driven on unscaled time, so it also plays while the
        /// game is paused with timeScale 0. A clip that cannot play completes at once.
        /// </summary>
        public static IEnumerator Play( this Animation animation, string clip, bool ignoreTimeScale, Action onComplete )
        {
            AnimationState state = animation[clip];
            if( state == null || !animation.Play( clip ) )
            {
                if( onComplete != null )
                    onComplete();
                yield break;
            }

            if( ignoreTimeScale )
            {
                // The engine's own advance is held at speed 0, and the time is set here from the
                // unscaled clock instead.
                float speed = state.speed > 0f ? state.speed : 1f;
                float elapsed = 0f;
                state.speed = 0f;
                while( elapsed < state.length )
                {
                    yield return null;

                    if( animation == null )
                        break;

                    elapsed += Time.unscaledDeltaTime * speed;
                    state.time = Mathf.Min( elapsed, state.length );
                }

                if( animation != null )
                    state.speed = speed;
            }
            else
            {
                while( animation != null && animation.IsPlaying( clip ) )
                    yield return null;
            }

            if( onComplete != null )
                onComplete();
        }
    }
}
