// Stand-in for NAudio's AsioOut: the ASIO drivers are the WAV files of StubDevice, and a driver
// records its file's channels in the file's own sample format, 512 samples a buffer.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NAudio.Wave.Asio;

namespace NAudio.Wave
{
    /// <summary>
    /// Only DriverInputChannelCount and InputChannelOffset are used. waveProvider and
    /// recordOnlySampleRate are ignored, since the stub plays nothing and records at its WAV file's
    /// rate. NAudio's AsioOut plays the provider and opens the driver at the given rate.
    /// </summary>
    public class AsioOut : IDisposable
    {
        private const int SamplesPerBuffer = 512;
        private readonly StubDevice m_device;
        private IntPtr[] m_inputBuffers = new IntPtr[0];

        public static string[] GetDriverNames()
        {
            return StubDevice.Names();
        }

        public AsioOut(string driverName)
        {
            m_device = new StubDevice(driverName);
        }

        public event EventHandler<AsioAudioAvailableEventArgs> AudioAvailable;

        public int DriverInputChannelCount => m_device.Format.Channels;

        public int InputChannelOffset { get; set; }

        public void InitRecordAndPlayback(IWaveProvider waveProvider, int recordChannels, int recordOnlySampleRate)
        {
            if (InputChannelOffset < 0 || InputChannelOffset + recordChannels > DriverInputChannelCount)
                throw new ArgumentException(string.Format("{0} has {1} inputs: it can't record {2} channels from input {3}",
                    m_device.Name, DriverInputChannelCount, recordChannels, InputChannelOffset));
            m_inputBuffers = Enumerable.Range(0, recordChannels).Select(_ => Marshal.AllocHGlobal(SamplesPerBuffer * m_device.BytesPerSample)).ToArray();
        }

        public void Play()
        {
            var size = m_device.BytesPerSample;
            var sampleType = m_device.Format.Encoding == WaveFormatEncoding.IeeeFloat ? AsioSampleType.Float32LSB
                : size == 2 ? AsioSampleType.Int16LSB : size == 3 ? AsioSampleType.Int24LSB : AsioSampleType.Int32LSB;
            m_device.Run(SamplesPerBuffer, m_device.Format.SampleRate, block =>
            {
                var channel = new byte[SamplesPerBuffer * size];
                for (int k = 0; k < m_inputBuffers.Length; k++)
                {
                    for (int i = 0; i < SamplesPerBuffer; i++)
                        Buffer.BlockCopy(block, i * m_device.Format.BlockAlign + (InputChannelOffset + k) * size, channel, i * size, size);
                    Marshal.Copy(channel, 0, m_inputBuffers[k], channel.Length);
                }
                AudioAvailable?.Invoke(this, new AsioAudioAvailableEventArgs(m_inputBuffers, SamplesPerBuffer, sampleType));
            });
        }

        public void Stop()
        {
            m_device.Stop();
        }

        /// <summary>
        /// Shows a message box naming the driver and its input count, where NAudio's AsioOut opens
        /// the driver's own control panel.
        /// </summary>
        public void ShowControlPanel()
        {
            MessageBox.Show(string.Format("{0}: {1} inputs", m_device.Name, DriverInputChannelCount), "ASIO driver");
        }

        public void Dispose()
        {
            Stop();
            foreach (var buffer in m_inputBuffers) Marshal.FreeHGlobal(buffer);
            m_inputBuffers = new IntPtr[0];
        }
    }

    public class AsioAudioAvailableEventArgs : EventArgs
    {
        public AsioAudioAvailableEventArgs(IntPtr[] inputBuffers, int samplesPerBuffer, AsioSampleType asioSampleType)
        {
            InputBuffers = inputBuffers;
            SamplesPerBuffer = samplesPerBuffer;
            AsioSampleType = asioSampleType;
        }

        public IntPtr[] InputBuffers { get; }
        public int SamplesPerBuffer { get; }
        public AsioSampleType AsioSampleType { get; }
    }
}

namespace NAudio.Wave.Asio
{
    public enum AsioSampleType
    {
        Int16LSB,
        Int24LSB,
        Int32LSB,
        Float32LSB
    }
}
