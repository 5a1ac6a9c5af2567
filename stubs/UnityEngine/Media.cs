// Stand-in for the Unity engine's renderer, audio and video devices (not Unity's code): plain
// objects that keep their values. Nothing is drawn or heard; an AudioSource plays for its clip's
// length, a VideoPlayer advances frames while playing until its frameCount.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        byte[] png;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>Keeps the bytes and reads the size from a PNG header.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            png = data;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
        public byte[] EncodeToPNG() => png ?? BlankPng(width, height);
        public void ReadPixels(Rect source, int x, int y) { width = (int)source.width; height = (int)source.height; png = null; }
        public void Apply() { }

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
        public static byte[] EncodeToPNG(Texture2D tex) => tex.EncodeToPNG();
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
        public bool Create() => true;
        public void DiscardContents() { }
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
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; mainTexture = source?.mainTexture; }
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) ? (Color)v : color;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? (float)v : 0;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public void CopyPropertiesFromMaterial(Material m)
        {
            color = m.color; mainTexture = m.mainTexture;
            foreach (var p in m.props) props[p.Key] = p.Value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => new[] { material }; set => material = value?.Length > 0 ? value[0] : null; }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();
        public float fieldOfView = 60, orthographicSize = 5, depth;
        public bool orthographic;
        public Color backgroundColor;
        public RenderTexture targetTexture;
        public void Render() { }
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }

    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }

    /// <summary>Keeps the parameters and the last state played; the host fires animation events.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public string CurrentState { get; private set; }
        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && (bool)v;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) ? (int)v : 0;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) ? (float)v : 0;
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters.Remove(n);
        public void Play(string state) => CurrentState = state;
        public void Play(string state, int layer) => CurrentState = state;
        public void Play(string state, int layer, float normalizedTime) => CurrentState = state;
        public void Rebind() => parameters.Clear();
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, straight between them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AnimationEvent { public string functionName, stringParameter; public float time, floatParameter; public int intParameter; }

    /// <summary>A clip's length and its events; the host fires the events as the engine would.</summary>
    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationEvent[] events => list.ToArray();
        readonly List<AnimationEvent> list = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent e) => list.Add(e);
    }

    public class AnimationState { public string name; public float length = 1, speed = 1, time; }

    /// <summary>Plays a named clip for its length; the clips' lengths are the host's (AddClip).</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public string Playing { get; private set; }
        double playingUntil;
        public bool isPlaying => playingUntil > Time.timeAsDouble;
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState { name = name };
        public void AddClip(AnimationClip c, string name) => states[name] = new AnimationState { name = name, length = c.length };
        public bool Play() => Play(clip?.name ?? "");
        public bool Play(string name) { Playing = name; playingUntil = Time.timeAsDouble + this[name].length; return true; }
        public void Sample() { }
        public void Stop() => playingUntil = 0;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1;
        public int samples => (int)(length * frequency);
        public int frequency => 44100;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioListener : Behaviour { public static float volume = 1; public static bool pause; }

    /// <summary>Plays for the clip's length of game time (paused time does not count).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        double endsAt, pausedLeft = -1;
        void OnEnable() { if (playOnAwake) Play(); }
        public bool isPlaying => clip != null && pausedLeft < 0 && (loop ? endsAt > 0 : Time.timeAsDouble < endsAt);
        public float time
        {
            get => clip == null ? 0 : pausedLeft >= 0 ? clip.length - (float)pausedLeft : Math.Max(0, clip.length - (float)(endsAt - Time.timeAsDouble));
            set => endsAt = Time.timeAsDouble + (clip?.length ?? 0) - value;
        }
        public void Play() { pausedLeft = -1; endsAt = Time.timeAsDouble + (clip?.length ?? 0); }
        public void PlayDelayed(float delay) { pausedLeft = -1; endsAt = Time.timeAsDouble + delay + (clip?.length ?? 0); }
        public void Stop() { pausedLeft = -1; endsAt = 0; }
        public void Pause() { if (isPlaying) pausedLeft = endsAt - Time.timeAsDouble; }
        public void UnPause() { if (pausedLeft >= 0) { endsAt = Time.timeAsDouble + pausedLeft; pausedLeft = -1; } }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct }

    public class VideoClip : Object { public ulong frameCount = 90; public double frameRate = 30; public double length => frameCount / frameRate; }

    /// <summary>Plays a clip or a URL: the frame advances while playing until frameCount. A file's
    /// frame count is the number it holds as text (the placeholders), else 90.</summary>
    public class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public VideoClip clip;
        string urlValue;
        public VideoRenderMode renderMode;
        public RenderTexture targetTexture;
        public Texture texture => targetTexture;
        public VideoAudioOutputMode audioOutputMode;
        public bool playOnAwake = true, isLooping, waitForFirstFrame = true, skipOnDrop, isPrepared = true;
        public float playbackSpeed = 1;
        public long frame;
        public ulong frameCount = 90;
        public float frameRate => 30;
        public bool isPlaying { get; private set; }
        public bool isPaused => !isPlaying && frame > 0;
        public double time { get => frame / 30.0; set => frame = (long)(value * 30); }
        public double length => frameCount / 30.0;
        public bool canSetTime => true;
        readonly Dictionary<ushort, float> volumes = new Dictionary<ushort, float>();
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached, prepareCompleted, started;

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
        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play()
        {
            if (source == VideoSource.VideoClip && clip != null) frameCount = clip.frameCount;
            if (isPlaying) return;
            isPlaying = true;
            started?.Invoke(this);
        }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; frame = 0; }
        public void SetDirectAudioVolume(ushort track, float v) => volumes[track] = v;
        public float GetDirectAudioVolume(ushort track) => volumes.TryGetValue(track, out var v) ? v : 1;
        public void SetDirectAudioMute(ushort track, bool mute) { }
        public void SetTargetAudioSource(ushort track, AudioSource s) { }
        public void EnableAudioTrack(ushort track, bool enabled) { }

        void Update()
        {
            if (!isPlaying) return;
            frame += Math.Max(1, (long)Math.Round(Time.deltaTime * 30 * playbackSpeed));
            if ((ulong)frame < frameCount) return;
            frame = (long)frameCount;
            if (isLooping) frame = 0; else isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
