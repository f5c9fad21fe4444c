// Stand-in for the NDI .NET wrapper's sending and finding classes, working on the folder of
// NDIlib.SourceFile: a Sender writes its source's file, a Finder lists the files there.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NewTek.NDI
{
    public static class UTF
    {
        public static IntPtr StringToUtf8(string managedString)
        {
            var bytes = Encoding.UTF8.GetBytes(managedString + "\0");
            var result = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, result, bytes.Length);
            return result;
        }
    }

    public class AudioFrame
    {
        public AudioFrame(int maxSamples, int sampleRate, int numChannels)
        {
            SampleRate = sampleRate;
            NumChannels = numChannels;
            NumSamples = maxSamples;
            ChannelStride = maxSamples * 4;
            AudioBuffer = Marshal.AllocHGlobal(ChannelStride * numChannels);
        }

        ~AudioFrame()
        {
            Marshal.FreeHGlobal(AudioBuffer);
        }

        public IntPtr AudioBuffer { get; }
        public int ChannelStride { get; }
        public int NumSamples { get; set; }
        public int NumChannels { get; }
        public int SampleRate { get; }
    }

    public class Sender : IDisposable
    {
        private readonly string m_path;
        private readonly FileStream m_file;

        /// <summary>
        /// The clock, group and failover arguments are ignored, so Send returns at once, where an
        /// NDI sender asked to clock video or audio paces its sends.
        /// </summary>
        public Sender(string sourceName, bool clockVideo, bool clockAudio, string[] groups, string failoverName)
        {
            m_path = NDIlib.SourceFile(sourceName);
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            m_file = new FileStream(m_path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
        }

        public void Send(ref NDIlib.video_frame_v2_t videoFrame)
        {
            Write(string.Format("video {0} {1} {2}\n", videoFrame.xres, videoFrame.yres, videoFrame.line_stride_in_bytes),
                videoFrame.p_data, 0, videoFrame.yres * videoFrame.line_stride_in_bytes, 1);
        }

        public void Send(AudioFrame audioFrame)
        {
            Write(string.Format("audio {0} {1} {2}\n", audioFrame.SampleRate, audioFrame.NumChannels, audioFrame.NumSamples),
                audioFrame.AudioBuffer, audioFrame.ChannelStride, audioFrame.NumSamples * 4, audioFrame.NumChannels);
        }

        // One record: the header, then 'blocks' blocks of blockSize bytes, stride apart in data.
        private void Write(string header, IntPtr data, int stride, int blockSize, int blocks)
        {
            var head = Encoding.ASCII.GetBytes(header);
            var record = new byte[head.Length + blocks * blockSize];
            head.CopyTo(record, 0);
            for (int j = 0; j < blocks; j++)
                Marshal.Copy(data + j * stride, record, head.Length + j * blockSize, blockSize);
            lock (m_file)
            {
                m_file.Write(record, 0, record.Length);
                m_file.Flush();
            }
        }

        public void Dispose()
        {
            lock (m_file) m_file.Dispose();
            File.Delete(m_path);
        }
    }

    public class Source
    {
        public Source(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Finder : IDisposable
    {
        private volatile bool m_disposed;

        /// <summary>
        /// showLocalSources is ignored: every file in the folder is listed, whether local or not.
        /// </summary>
        public Finder(bool showLocalSources)
        {
            Poll();
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(500);
                    if (m_disposed) return;
                    Poll();
                }
            }) { IsBackground = true, Name = "NdiFinderThread" }.Start();
        }

        public void Dispose()
        {
            m_disposed = true;
        }

        public ObservableCollection<Source> Sources { get; } = new ObservableCollection<Source>();

        private void Poll()
        {
            var folder = Path.GetDirectoryName(NDIlib.SourceFile(""));
            var names = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.ndi").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList()
                : new System.Collections.Generic.List<string>();
            foreach (var gone in Sources.Where(s => !names.Contains(s.Name)).ToList()) Sources.Remove(gone);
            foreach (var name in names.Where(n => Sources.All(s => s.Name != n))) Sources.Add(new Source(name));
        }
    }
}
