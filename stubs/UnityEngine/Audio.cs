// Stand-in for the Unity engine (UnityEngine.dll): AudioSource, AudioClip and Microphone. There is no
// sound device: playing prints what plays and at what volume. The microphone records, at the asked
// frequency, the samples of the WAV file named by the setting MICROPHONE_WAV (silence when none is named).
// Not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public enum AudioType { WAV = 20 }

    public sealed class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public bool preloadAudioData { get; internal set; } = true;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool GetData(float[] data, int offsetSamples)
        {
            // The copy stops at the clip's end and leaves the rest of data as it was, whereas
            // Unity wraps the read around to the clip's start.
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool LoadAudioData()
        {
            // Only loadState changes here and the samples stay readable, whereas Unity's
            // UnloadAudioData frees the sample data.
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }

        /// <summary>A clip from 16-bit PCM WAV bytes (the format that bundles and downloads carry here).</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            using BinaryReader r = new BinaryReader(new MemoryStream(wav));
            r.ReadBytes(12);
            int channels = 1, rate = 8000;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                string id = new string(r.ReadChars(4));
                int size = r.ReadInt32();
                if (id == "fmt ")
                {
                    byte[] fmt = r.ReadBytes(size);
                    channels = BitConverter.ToInt16(fmt, 2);
                    rate = BitConverter.ToInt32(fmt, 4);
                }
                else if (id == "data")
                {
                    int count = Math.Min(size, (int)(r.BaseStream.Length - r.BaseStream.Position)) / 2;
                    float[] pcm = new float[count];
                    for (int i = 0; i < count; i++)
                        pcm[i] = r.ReadInt16() / 32768f;
                    AudioClip clip = Create(name, count / channels, channels, rate, false);
                    clip.SetData(pcm, 0);
                    return clip;
                }
                else
                    r.ReadBytes(size);
            }
            throw new InvalidDataException("no data chunk in WAV");
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip clipField;

        /// <summary>Another clip stops the source.</summary>
        public AudioClip clip
        {
            get => clipField;
            set
            {
                if (value != clipField)
                    isPlaying = false;
                clipField = value;
            }
        }

        /// <summary>
        /// Any value is kept here, whereas Unity clamps the volume to the range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null)
                return;
            isPlaying = true;
            Console.WriteLine($"{name} plays {clip.name} at volume {volume}");
        }

        public void Pause()
        {
            isPlaying = false;
            Console.WriteLine($"{name} pauses");
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine($"{name} stops");
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
                Console.WriteLine($"{name} plays one shot {clip.name} ({clip.samples} samples) at volume {volume * volumeScale}");
        }
    }

    public static class Microphone
    {
        private static AudioClip recording;
        private static double startedAt;
        private static bool loop;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            Microphone.loop = loop;
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            string input = Environment.GetEnvironmentVariable("MICROPHONE_WAV");
            if (!string.IsNullOrEmpty(input))
            {
                AudioClip source = AudioClip.FromWav("input", File.ReadAllBytes(input));
                float[] pcm = new float[source.samples * source.channels];
                source.GetData(pcm, 0);
                float[] mono = new float[Math.Min(recording.samples, (int)((long)source.samples * frequency / source.frequency))];
                for (int i = 0; i < mono.Length; i++)
                    mono[i] = pcm[(int)((long)i * source.frequency / frequency) * source.channels];
                recording.SetData(mono, 0);
            }
            startedAt = Engine.clock.Elapsed.TotalSeconds;
            return recording;
        }

        public static void End(string deviceName) => recording = null;

        public static bool IsRecording(string deviceName) => recording != null && (loop || Position() < recording.samples);

        /// <summary>Samples recorded so far, in real time at the clip's frequency.</summary>
        public static int GetPosition(string deviceName) => recording == null ? 0 : loop ? Position() % recording.samples : Math.Min(Position(), recording.samples);

        private static int Position() => (int)((Engine.clock.Elapsed.TotalSeconds - startedAt) * recording.frequency);
    }
}
