// Stand-in for the Unity engine (no Unity here): camera projection, skybox, art and sound placeholders (nothing is drawn or heard).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Vertical field of view in degrees.
        public float fieldOfView = 60f;

        // The first enabled camera on an active scene object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Perspective ray from the camera's position through a screen point ((0, 0) bottom-left, in pixels).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height);
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = pos.x / w * 2f - 1f;
            float ny = pos.y / h * 2f - 1f;
            Vector3 local = new Vector3(nx * tanHalf * (w / h), ny * tanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        // No renderer: nothing is drawn.
        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    // No sound device: keeps what it is told to play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // No sound device: a one-shot effect leaves nothing to keep.
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
