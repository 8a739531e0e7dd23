// Stand-in for Unity's asset and simple component types: Texture2D, Sprite, AudioClip, TextAsset,
// AudioSource, ParticleSystem, Rigidbody, CanvasGroup (plain replacement for the engine, not Unity's code).
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, texture = texture, name = texture?.name };

        // A placeholder image of that size (no pixels).
        public static Sprite CreateBlank(float width, float height) =>
            new Sprite { rect = new Rect(0, 0, width, height), name = "blank" };
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // A placeholder clip of that length (no samples).
        public static AudioClip CreateBlank(string name, float length) => new AudioClip { name = name, length = length };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
        public override string ToString() => text;
    }

    // Plays silently: isPlaying stays true for the clip's length of game time.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        double endTime = -1;

        public bool isPlaying => isActiveAndEnabled && Time.now < endTime;

        public void Play()
        {
            if (clip != null && isActiveAndEnabled) endTime = Time.now + clip.length;
        }
    }

    // Alive for `duration` seconds of game time from its creation; set duration to 0 to end it.
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        readonly double born = Time.now;

        public bool IsAlive() => Time.now < born + duration;
    }

    // Falls under gravity (units per second squared), moved by the frame driver.
    public class Rigidbody : Component
    {
        public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        public Vector3 velocity;
        public bool useGravity = true;

        internal void Simulate(float dt)
        {
            if (useGravity) velocity += gravity * dt;
            transform.position += velocity * dt;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}
