// Stand-in for the audio devices of a Windows machine: each WAV file (PCM 16, 24 or 32-bit, or
// 32-bit float) in the folder named by AUDIO_STUB_DIR is one ASIO driver and one waveIn device,
// named by the file name without its extension, in name order.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace NAudio.Wave
{
    internal class StubDevice
    {
        private readonly string m_path;
        private Thread m_thread;
        private volatile bool m_stop;

        public static string[] Names()
        {
            return Files().Select(Path.GetFileNameWithoutExtension).ToArray();
        }

        private static string[] Files()
        {
            var folder = Environment.GetEnvironmentVariable("AUDIO_STUB_DIR");
            return folder != null && Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.wav").OrderBy(f => f, StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        public StubDevice(string name)
        {
            m_path = Files().FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            if (m_path == null) throw new ArgumentException("There is no audio device " + name);
            Name = name;
            using (var reader = new WaveFileReader(m_path))
            {
                Format = reader.WaveFormat is WaveFormatExtensible extensible ? extensible.ToStandardWaveFormat() : reader.WaveFormat;
            }
        }

        public string Name { get; }
        public WaveFormat Format { get; }
        public int BytesPerSample => Format.BitsPerSample / 8;

        // Hands 'frames' frames of the file at a time to deliver, looping at its end, one block
        // each frames / sampleRate seconds, on a background thread until Stop.
        public void Run(int frames, int sampleRate, Action<byte[]> deliver)
        {
            byte[] data;
            using (var reader = new WaveFileReader(m_path))
            {
                data = new byte[reader.Length];
                reader.Read(data, 0, data.Length);
            }
            var blockSize = frames * Format.BlockAlign;
            m_stop = false;
            m_thread = new Thread(() =>
            {
                var clock = Stopwatch.StartNew();
                var position = 0;
                for (long n = 1; !m_stop; n++)
                {
                    var block = new byte[blockSize];
                    for (int done = 0; done < blockSize;)
                    {
                        var count = Math.Min(blockSize - done, data.Length - position);
                        Buffer.BlockCopy(data, position, block, done, count);
                        done += count;
                        position = (position + count) % data.Length;
                    }
                    deliver(block);
                    var wait = n * frames * 1000 / sampleRate - clock.ElapsedMilliseconds;
                    if (wait > 0) Thread.Sleep((int)wait);
                }
            }) { IsBackground = true, Name = "AudioStubDevice" };
            m_thread.Start();
        }

        public void Stop()
        {
            m_stop = true;
            m_thread?.Join();
            m_thread = null;
        }
    }
}
