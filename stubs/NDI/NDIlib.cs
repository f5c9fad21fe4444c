// Stand-in for the NDI runtime's receive API: no NDI runtime is to be had here. Its network is a
// folder (NDI_STUB_DIR, else ndi-stub in the temp folder) where source N is the file "N.ndi",
// a series of records that Sender appends and recv_capture_v2 reads back in order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NewTek
{
    public static class NDIlib
    {
        public enum frame_type_e { frame_type_none, frame_type_video, frame_type_audio, frame_type_metadata, frame_type_status_change }
        public enum recv_color_format_e { recv_color_format_fastest }
        public enum recv_bandwidth_e { recv_bandwidth_highest }

        public struct source_t
        {
            public IntPtr p_ndi_name;
        }

        public struct recv_create_v3_t
        {
            public source_t source_to_connect_to;
            public recv_color_format_e color_format;
            public recv_bandwidth_e bandwidth;
            public bool allow_video_fields;
            public IntPtr p_ndi_recv_name;
        }

        public struct video_frame_v2_t
        {
            public int xres;
            public int yres;
            public IntPtr p_data;
            public int line_stride_in_bytes;
        }

        public struct audio_frame_v2_t
        {
            public int sample_rate;
            public int no_channels;
            public int no_samples;
            public IntPtr p_data;
            public int channel_stride_in_bytes;
        }

        public struct metadata_frame_t
        {
        }

        private class Receiver
        {
            public string Path;
            public long Position;
        }

        private static readonly Dictionary<IntPtr, Receiver> receivers = new Dictionary<IntPtr, Receiver>();
        private static int lastHandle;

        internal static string SourceFile(string name)
        {
            var folder = Environment.GetEnvironmentVariable("NDI_STUB_DIR") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ndi-stub");
            return System.IO.Path.Combine(folder, name + ".ndi");
        }

        /// <summary>
        /// Only the source name is read here; color format, bandwidth and field settings have no
        /// effect, unlike the NDI runtime, which honors them.
        /// </summary>
        public static IntPtr recv_create_v3(ref recv_create_v3_t p_create_settings)
        {
            var name = new List<byte>();
            for (int i = 0; Marshal.ReadByte(p_create_settings.source_to_connect_to.p_ndi_name, i) != 0; i++)
                name.Add(Marshal.ReadByte(p_create_settings.source_to_connect_to.p_ndi_name, i));
            lock (receivers)
            {
                var handle = new IntPtr(++lastHandle);
                receivers[handle] = new Receiver { Path = SourceFile(Encoding.UTF8.GetString(name.ToArray())) };
                return handle;
            }
        }

        public static void recv_destroy(IntPtr p_instance)
        {
            lock (receivers) receivers.Remove(p_instance);
        }

        public static frame_type_e recv_capture_v2(IntPtr p_instance, ref video_frame_v2_t p_video_data, ref audio_frame_v2_t p_audio_data, ref metadata_frame_t p_metadata, uint timeout_in_ms)
        {
            var deadline = Environment.TickCount + (int)timeout_in_ms;
            while (true)
            {
                Receiver receiver;
                lock (receivers)
                {
                    if (!receivers.TryGetValue(p_instance, out receiver)) return frame_type_e.frame_type_none;
                }
                string[] header;
                var payload = ReadRecord(receiver, out header);
                if (payload != null)
                {
                    var data = Marshal.AllocHGlobal(Math.Max(payload.Length, 1));
                    Marshal.Copy(payload, 0, data, payload.Length);
                    if (header[0] == "video")
                    {
                        p_video_data = new video_frame_v2_t { xres = int.Parse(header[1]), yres = int.Parse(header[2]), line_stride_in_bytes = int.Parse(header[3]), p_data = data };
                        return frame_type_e.frame_type_video;
                    }
                    p_audio_data = new audio_frame_v2_t { sample_rate = int.Parse(header[1]), no_channels = int.Parse(header[2]), no_samples = int.Parse(header[3]), channel_stride_in_bytes = 4 * int.Parse(header[3]), p_data = data };
                    return frame_type_e.frame_type_audio;
                }
                if (Environment.TickCount - deadline >= 0) return frame_type_e.frame_type_none;
                Thread.Sleep(10);
            }
        }

        // The next whole record after the receiver's position, or null while there is none.
        private static byte[] ReadRecord(Receiver receiver, out string[] header)
        {
            header = null;
            FileStream file;
            try
            {
                file = new FileStream(receiver.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (IOException)
            {
                return null;
            }
            using (file)
            {
                file.Position = receiver.Position;
                var line = new StringBuilder();
                int b;
                while ((b = file.ReadByte()) >= 0 && b != '\n') line.Append((char)b);
                if (b < 0) return null;
                header = line.ToString().Split(' ');
                var size = header[0] == "video"
                    ? int.Parse(header[2]) * int.Parse(header[3])
                    : 4 * int.Parse(header[2]) * int.Parse(header[3]);
                if (file.Length - file.Position < size) return null;
                var payload = new byte[size];
                for (int read = 0; read < size;) read += file.Read(payload, read, size - read);
                receiver.Position = file.Position;
                return payload;
            }
        }

        public static void recv_free_video_v2(IntPtr p_instance, ref video_frame_v2_t p_video_data)
        {
            Marshal.FreeHGlobal(p_video_data.p_data);
        }

        public static void recv_free_audio_v2(IntPtr p_instance, ref audio_frame_v2_t p_audio_data)
        {
            Marshal.FreeHGlobal(p_audio_data.p_data);
        }

        public static void recv_free_metadata(IntPtr p_instance, ref metadata_frame_t p_metadata)
        {
            // This stand-in hands out no metadata, so there is nothing to free.
        }
    }
}
