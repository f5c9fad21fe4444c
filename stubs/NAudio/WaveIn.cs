// Stand-in for NAudio's WaveIn: the waveIn devices are the WAV files of StubDevice, recorded as
// 16-bit PCM of their first WaveFormat.Channels channels, 100 ms a buffer.
using System;

namespace NAudio.Wave
{
    public class WaveIn : IDisposable
    {
        private StubDevice m_device;

        public static int DeviceCount => StubDevice.Names().Length;

        public static WaveInCapabilities GetCapabilities(int devNumber)
        {
            var device = new StubDevice(StubDevice.Names()[devNumber]);
            return new WaveInCapabilities(device.Name, device.Format.Channels);
        }

        public event EventHandler<WaveInEventArgs> DataAvailable;

        public int DeviceNumber { get; set; }

        public WaveFormat WaveFormat { get; set; } = new WaveFormat(8000, 16, 1);

        public void StartRecording()
        {
            m_device = new StubDevice(StubDevice.Names()[DeviceNumber]);
            var format = m_device.Format;
            var size = m_device.BytesPerSample;
            // Only WaveFormat's sample rate and channel count are used, and samples always come
            // out 16-bit, where NAudio's WaveIn records in the whole requested format.
            var frames = WaveFormat.SampleRate / 10;
            var channels = WaveFormat.Channels;
            m_device.Run(frames, WaveFormat.SampleRate, block =>
            {
                var buffer = new byte[frames * channels * 2];
                for (int i = 0; i < frames; i++)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        var offset = i * format.BlockAlign + c * size;
                        // Integer samples keep their two most significant bytes.
                        var value = format.Encoding == WaveFormatEncoding.IeeeFloat
                            ? (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, BitConverter.ToSingle(block, offset) * 32768))
                            : BitConverter.ToInt16(block, offset + size - 2);
                        BitConverter.GetBytes(value).CopyTo(buffer, (i * channels + c) * 2);
                    }
                }
                DataAvailable?.Invoke(this, new WaveInEventArgs(buffer, buffer.Length));
            });
        }

        public void StopRecording()
        {
            m_device?.Stop();
        }

        public void Dispose()
        {
            StopRecording();
        }
    }

    public struct WaveInCapabilities
    {
        public WaveInCapabilities(string productName, int channels)
        {
            ProductName = productName;
            Channels = channels;
        }

        public string ProductName { get; }
        public int Channels { get; }
    }
}
