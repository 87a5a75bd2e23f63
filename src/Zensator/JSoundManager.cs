/*
 * Wraps the two AudioSources that the scene assigns to it. Awake stores the component in the
 * static Instance.
 */
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Plays music and effects by name; clips are loaded from Resources under SoundPath.
    /// </summary>
    public class JSoundManager : MonoBehaviour
    {
        public static JSoundManager Instance;

        public AudioSource BGMSource;
        public AudioSource EffectSource;
        public string SoundPath = "Sounds/";

        public void Awake()
        {
            Instance = this;
        }

        public void PlayBGM(string name, bool loop)
        {
            // Each call loads SoundPath + name, so with the default prefix "Theme" loads
            // Sounds/Theme. The new clip replaces whatever music was playing.
            BGMSource.clip = Resources.Load<AudioClip>(SoundPath + name);
            BGMSource.loop = loop;
            BGMSource.Play();
        }

        public void StopBGM()
        {
            BGMSource.Stop();
        }

        public void PlayEffectSync(string name)
        {
            // PlayOneShot lets effects overlap on the one EffectSource without replacing its clip.
            EffectSource.PlayOneShot(Resources.Load<AudioClip>(SoundPath + name));
        }
    }
}
