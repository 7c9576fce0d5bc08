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
        /// game is paused with timeScale 0.
        /// </summary>
        public static IEnumerator Play( this Animation animation, string clip, bool ignoreTimeScale, Action onComplete )
        {
            AnimationState state = animation[clip];
            animation.Play( clip );

            if( ignoreTimeScale )
            {
                // The engine's own advance is held at speed 0, and the time is set here from the
                // unscaled clock instead. A run cut short (its coroutine stopped) leaves the speed at
                // 0, so that is read as the normal speed 1.
                float speed = state.speed > 0f ? state.speed : 1f;
                float elapsed = 0f;
                state.speed = 0f;
                while( elapsed < state.length )
                {
                    yield return null;

                    elapsed += Time.unscaledDeltaTime * speed;
                    state.time = Mathf.Min( elapsed, state.length );
                }

                state.speed = speed;
            }
            else
            {
                while( animation.IsPlaying( clip ) )
                    yield return null;
            }

            onComplete();
        }
    }
}
