// Stand-in for the Unity engine's renderer, audio and video devices (not Unity's code): plain
// objects that keep their values. Nothing is drawn or heard; an AudioSource plays for its clip's
// length, a VideoPlayer advances frames while playing until its last (frameCount - 1).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] png;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Keeps the bytes and reads the size from a PNG header.</summary>
        public bool LoadImage(byte[] data)
        {
            // Accepts only data whose bytes 1 to 3 spell PNG and decodes no pixels, unlike Unity's
            // LoadImage, which also decodes JPEG; here JPEG data gives false.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            png = data;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
        /// <summary>
        /// Gives back the loaded bytes unchanged, or a blank image of the current size, unlike
        /// Unity, which encodes the texture's current pixels.
        /// </summary>
        public byte[] EncodeToPNG() => png ?? BlankPng(width, height);

        /// <summary>A blank (transparent) PNG of the given size.</summary>
        internal static byte[] BlankPng(int w, int h)
        {
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
                for (int y = 0; y < h; y++) z.Write(new byte[1 + 4 * w], 0, 1 + 4 * w);
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            void Chunk(string type, byte[] d)
            {
                var t = System.Text.Encoding.ASCII.GetBytes(type);
                o.Write(BE((uint)d.Length), 0, 4); o.Write(t, 0, 4); o.Write(d, 0, d.Length);
                var all = new byte[4 + d.Length]; t.CopyTo(all, 0); d.CopyTo(all, 4);
                o.Write(BE(Crc32(all)), 0, 4);
            }
            var hdr = new byte[13];
            BE((uint)w).CopyTo(hdr, 0); BE((uint)h).CopyTo(hdr, 4); hdr[8] = 8; hdr[9] = 6;
            Chunk("IHDR", hdr); Chunk("IDAT", raw.ToArray()); Chunk("IEND", new byte[0]);
            return o.ToArray();
        }
        static uint Crc32(byte[] d)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in d) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            return ~c;
        }
        static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex.LoadImage(data);
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        /// <summary>
        /// The shader is ignored, unlike Unity, where the new material takes its properties from
        /// it.
        /// </summary>
        public Material(Shader shader) { }
        public Color color = Color.white;
        public Texture mainTexture;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? (float)v : 0;
        public void CopyPropertiesFromMaterial(Material m)
        {
            color = m.color; mainTexture = m.mainTexture;
            foreach (var p in m.props) props[p.Key] = p.Value;
        }
    }

    public class Renderer : Component
    {
        public Material material;
        /// <summary>
        /// The getter always gives a one-element array holding material, unlike Unity, which gives
        /// every material on the renderer.
        /// </summary>
        public Material[] materials { get => new[] { material }; set => material = value?.Length > 0 ? value[0] : null; }
        /// <summary>
        /// Built from the transform's position and lossy scale rather than from a mesh, as Unity's
        /// renderer bounds are.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Gives any Camera the search finds, unlike Unity, which gives the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
        public float orthographicSize = 5;
        /// <summary>
        /// Gives the point back unchanged, unlike Unity, which projects it to screen pixels.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }

    /// <summary>Keeps the parameters and the last state played; the host fires animation events.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public string CurrentState { get; private set; }
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && (bool)v;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) ? (int)v : 0;
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters.Remove(n);
        public void Play(string state) => CurrentState = state;
    }

    public struct Keyframe { }
    public class AnimationCurve { }
    public class ParticleSystem : Component { }

    public class AnimationEvent { public string functionName, stringParameter; public float time; public int intParameter; }

    /// <summary>A clip's length and its events; the host fires the events as the engine would.</summary>
    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationEvent[] events => list.ToArray();
        readonly List<AnimationEvent> list = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent e) => list.Add(e);
    }

    public class AnimationState { public string name; public float length = 1; }

    /// <summary>Plays a named clip for its length; the clips' lengths are the host's (AddClip).</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public string Playing { get; private set; }
        double playingUntil;
        /// <summary>
        /// An unknown name gets a new state of length 1 here, unlike Unity, which gives null.
        /// </summary>
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState { name = name };
        /// <summary>
        /// Always gives true, unlike Unity, which gives false when no clip of that name can be
        /// played.
        /// </summary>
        public bool Play(string name) { Playing = name; playingUntil = Time.timeAsDouble + this[name].length; return true; }
        public void Sample() { }
        public void Stop() => playingUntil = 0;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays for the clip's length of game time (paused time does not count).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, playOnAwake = true;
        double endsAt, pausedLeft = -1;
        void OnEnable() { if (playOnAwake) Play(); }
        public bool isPlaying => clip != null && pausedLeft < 0 && (loop ? endsAt > 0 : Time.timeAsDouble < endsAt);
        public float time
        {
            get => clip == null ? 0 : pausedLeft >= 0 ? clip.length - (float)pausedLeft : Math.Max(0, clip.length - (float)(endsAt - Time.timeAsDouble));
            set => endsAt = Time.timeAsDouble + (clip?.length ?? 0) - value;
        }
        public void Play() { pausedLeft = -1; endsAt = Time.timeAsDouble + (clip?.length ?? 0); }
        public void Stop() { pausedLeft = -1; endsAt = 0; }
        public void Pause() { if (isPlaying) pausedLeft = endsAt - Time.timeAsDouble; }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip }
    public enum VideoAudioOutputMode { AudioSource }

    public class VideoClip : Object { public ulong frameCount = 90; }

    /// <summary>Plays a clip or a URL: the frame advances while playing to the last, frameCount - 1. A file's
    /// frame count is the number it holds as text (the placeholders), else 90.</summary>
    public class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public VideoClip clip;
        string urlValue;
        public RenderTexture targetTexture;
        public VideoAudioOutputMode audioOutputMode;
        public bool isLooping, waitForFirstFrame = true;
        public float playbackSpeed = 1;
        public long frame;
        public ulong frameCount = 90;
        public bool isPlaying { get; private set; }
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached, started;

        public string url
        {
            get => urlValue;
            set
            {
                urlValue = value;
                frame = 0;
                string path = value != null && value.StartsWith("file://") ? value.Substring(7) : value;
                frameCount = path != null && File.Exists(path) && ulong.TryParse(File.ReadAllText(path).Trim(), out var n) ? n : 90;
            }
        }
        public void Play()
        {
            if (source == VideoSource.VideoClip && clip != null) frameCount = clip.frameCount;
            if (isPlaying) return;
            isPlaying = true;
            started?.Invoke(this);
        }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; frame = 0; }
        public void SetTargetAudioSource(ushort track, AudioSource s) { }
        public void EnableAudioTrack(ushort track, bool enabled) { }

        void Update()
        {
            if (!isPlaying) return;
            frame += Math.Max(1, (long)Math.Round(Time.deltaTime * 30 * playbackSpeed));
            if ((ulong)frame < frameCount) return;
            frame = (long)frameCount - 1;
            if (isLooping) frame = 0; else isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
