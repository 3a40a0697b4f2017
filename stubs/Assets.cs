// A stand-in for the Unity engine, not the engine: assets, sprites and sound. Art and clips are
// blank named objects; an AudioSource, standing in for the speaker, prints the clip it plays.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Gradient
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("sound: " + (clip ? clip.name : "none"));
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }
}
