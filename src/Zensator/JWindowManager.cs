/*
 * Hides windows and fades the screen through the FadeCanvas cover. A fade runs as a coroutine on
 * this component: the cover is switched on, its alpha rises from 0 to 1 and falls back, and then
 * it is switched off.
 */
using System.Collections;
using UnityEngine;

namespace Zensator
{
    public class JWindowManager : JSingleton<JWindowManager>
    {
        /// <summary>
        /// Full-screen cover used by coroutine_fadeOutIn.
        /// </summary>
        public CanvasGroup FadeCanvas;

        public void CloseWindow(JWindow_base window, bool immediate)
        {
            // The window is hidden before FadeEnd is called on it.
            window.gameObject.SetActive(false);
            window.FadeEnd();
        }

        /// <summary>
        /// Fades the screen out, then back in; each half takes half of time.
        /// </summary>
        public void coroutine_fadeOutIn(float time)
        {
            // A time of 1 gives two half-second fades.
            StartCoroutine(fadeOutIn(time * 0.5f));
        }

        private IEnumerator fadeOutIn(float halfTime)
        {
            FadeCanvas.gameObject.SetActive(true);
            yield return fade(0.0f, 1.0f, halfTime);
            yield return fade(1.0f, 0.0f, halfTime);
            FadeCanvas.gameObject.SetActive(false);
        }

        private IEnumerator fade(float from, float to, float time)
        {
            for (float elapsed = 0.0f; elapsed < time; elapsed += Time.deltaTime)
            {
                FadeCanvas.alpha = Mathf.Lerp(from, to, elapsed / time);
                yield return null;
            }
            // Set after the loop so the alpha ends exactly at the target even when the last frame
            // overshoots. A time of 0 skips the loop and lands here directly.
            FadeCanvas.alpha = to;
        }
    }
}
