// Part of the stand-in for the Unity engine: audio. Stands in for audio clips (a name and a length, no
// samples), the audio source, the audio mixer and WWW (local file:// URLs only, read at once; its clip is
// read from the WAV header). A source keeps its clip's play position on game time, and each sound that
// starts is logged as "[audio] <object> plays <clip>": that log is the speaker.
using System.IO;
using System.Text;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_Clip;
        [SerializeField]
        bool m_Loop;
        [SerializeField]
        float m_Volume = 1f;
        [SerializeField]
        AudioMixerGroup m_Output;

        bool playing, started;
        float delay, position;

        // A new clip stops the source and rewinds it.
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (value == m_Clip)
                    return;
                m_Clip = value;
                Stop();
            }
        }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public float volume { get { return m_Volume; } set { m_Volume = value; } }

        public AudioMixerGroup outputAudioMixerGroup { get { return m_Output; } set { m_Output = value; } }

        // True from Play/PlayDelayed (the delay included) until a non-looping clip ends or Stop.
        public bool isPlaying { get { return playing; } }

        public float time { get { return position; } set { position = value < 0f ? 0f : value; } }

        public void Play() { PlayDelayed(0f); }

        // From the current time (a playing source restarts); nothing without a clip or on an inactive source.
        public void PlayDelayed(float delay)
        {
            if (playing)
                position = 0f;
            playing = false;
            if (m_Clip == null || !isActiveAndEnabled)
                return;
            playing = true;
            started = false;
            this.delay = delay;
            if (delay <= 0f)
                Begin();
        }

        void Begin()
        {
            started = true;
            Host.Write("[audio] " + gameObject.name + " plays " + m_Clip.name);
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        internal override void EngineUpdate()
        {
            if (!playing)
                return;
            float dt = Time.deltaTime;
            if (!started)
            {
                delay -= dt;
                if (delay > 0f)
                    return;
                dt = -delay;
                Begin();
            }
            position += dt;
            float length = m_Clip.length;
            if (position >= length)
            {
                if (m_Loop && length > 0f)
                    position %= length;
                else
                    Stop();
            }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly string url;
        readonly byte[] data;

        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file://"))
            {
                error = "WWW: only file:// URLs can be read here: " + url;
                return;
            }
            string path = url.Substring("file://".Length).TrimStart('/');
            if (!Path.IsPathRooted(path))
                path = "/" + path;
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (IOException e)
            {
                error = e.Message;
            }
        }

        public bool isDone { get { return true; } }

        public override bool keepWaiting { get { return false; } }

        public string error { get; private set; }

        // Nothing native is held here; the data is released with the object.
        public void Dispose() { }

        // The clip of a WAV file, named after the file; a blank second when the file is missing or no WAV.
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            string name = Path.GetFileNameWithoutExtension(url);
            byte[] d = data;
            if (d != null && d.Length >= 12 && Tag(d, 0) == "RIFF" && Tag(d, 8) == "WAVE")
            {
                int channels = 0, rate = 0, align = 0;
                for (int p = 12, n; p + 8 <= d.Length; p += 8 + n + (n & 1))
                {
                    n = System.BitConverter.ToInt32(d, p + 4);
                    if (Tag(d, p) == "fmt " && p + 24 <= d.Length)
                    {
                        channels = System.BitConverter.ToInt16(d, p + 10);
                        rate = System.BitConverter.ToInt32(d, p + 12);
                        align = System.BitConverter.ToInt16(d, p + 20);
                    }
                    else if (Tag(d, p) == "data" && rate > 0 && align > 0)
                        return AudioClip.Create(name, n / align, channels, rate, stream);
                    if (n < 0)
                        break;
                }
            }
            return AudioClip.Create(name, 44100, 1, 44100, stream);
        }

        static string Tag(byte[] d, int at) { return Encoding.ASCII.GetString(d, at, 4); }
    }
}

namespace UnityEngine.Audio
{
    // Keeps the exposed values the game sets (volumes in dB); nothing is mixed.
    public class AudioMixer : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> values = new System.Collections.Generic.Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            Host.Write("[mixer] " + name + " = " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }

        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer audioMixer, string name)
        {
            this.audioMixer = audioMixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
    }
}
