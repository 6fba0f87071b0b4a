// Part of the plain stand-in of Unity (see README): what the scripts set on art, animation, cameras and
// sound. Nothing is drawn or played; each keeps what it was told so that the host can show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored, unlike Unity, which makes a texture of that size.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot and the texture are not kept, unlike Unity's sprite, which holds both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public class Font : Object
    {
    }

    public enum FontStyle
    {
        Normal, Bold
    }

    public enum TextAnchor
    {
        MiddleLeft
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public void SetInt(string name, int value)
        {
            values[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            values[name] = value;
        }
    }

    public class Renderer : Component
    {
        [System.NonSerialized] internal MaterialPropertyBlock propertyBlock;

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = properties;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private string state = "";

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void Play(string stateName)
        {
            state = stateName;
        }

        // the state last played, for the host to show
        public string playing
        {
            get { return state; }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// With no camera tagged MainCamera this falls back to the first active one, unlike Unity,
        /// which then gives null.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Component c in Engine.liveComponents())
                {
                    if (c is Camera cam && !cam.destroyed && cam.enabled && cam.gameObject.activeInHierarchy)
                    {
                        if (cam.CompareTag("MainCamera"))
                        {
                            return cam;
                        }
                        first = first ?? cam;
                    }
                }
                return first;
            }
        }

        private float pixelsPerUnit
        {
            get { return Screen.height / (2 * orthographicSize); }
        }

        // the orthographic view around the camera's position
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) / pixelsPerUnit, p.y + (position.y - Screen.height / 2f) / pixelsPerUnit, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) * pixelsPerUnit + Screen.width / 2f, (position.y - p.y) * pixelsPerUnit + Screen.height / 2f, position.z - p.z);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic, Linear
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public float maxDistance = 500;
        public float spatialBlend;
        public float dopplerLevel = 1;
        public AudioRolloffMode rolloffMode;
        private bool playing;
        private bool paused;

        public bool isPlaying
        {
            // Stays true after Play until Stop or Pause, past the clip's end, unlike Unity, where
            // a clip that does not loop stops there.
            get { return playing && !paused; }
        }

        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }
    }
}

namespace UnityEngine.Audio
{
    // Shooting names this namespace; nothing in it is called.
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour
    {
    }
}
