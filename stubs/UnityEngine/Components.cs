// Stand-in for Unity's built-in components. Camera maps screen and world orthographically (one world
// unit a pixel); colliders are tested by Physics. Sound, lights, particles, animations and text are
// not rendered: those components just hold their values. AndroidJavaClass stands in for the Android
// activity (ads, feedback), which is not rebuilt: its calls are only logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60.0f;
        public int cullingMask = -1;
        public float farClipPlane = 1000.0f;

        /// <summary>Enabled cameras of active objects in the loaded scene.</summary>
        public static Camera[] allCameras
        {
            get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); }
        }

        /// <summary>The screen's centre lies on the camera's x and y; z is the distance from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + position.x - Screen.width / 2.0f, p.y + position.y - Screen.height / 2.0f, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(position.x - p.x + Screen.width / 2.0f, position.y - p.y + Screen.height / 2.0f, position.z - p.z);
        }

        /// <summary>Starts at the camera's depth and looks along +z.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
            return new Ray(start, Vector3.forward);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /// <summary>A box of size 1 (extents 0.5) unless set otherwise.</summary>
    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public Vector3 extents
        {
            get { return size * 0.5f; }
            set { size = value * 2.0f; }
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1.0f;
        public float maxDistance = 500.0f;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1.0f;
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class ParticleEmitter : Component
    {
        public float minSize;
        public float maxSize;
        public bool emit = true;
        public Vector3 rndVelocity;
    }

    public sealed class Animation : Behaviour
    {
        public string lastPlayed;

        public bool Play(string animationName)
        {
            lastPlayed = animationName;
            return true;
        }
    }

    public sealed class GUIText : Behaviour
    {
        public string text = string.Empty;
    }

    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject.Call(" + methodName + ")");
        }
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return (FieldType)(object)new AndroidJavaObject();
        }
    }
}
