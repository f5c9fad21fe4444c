/*
 * Captures audio from an ASIO driver, a WaveIn device or UDP packets, converts it to planar 32-bit
 * float in a reusable NDI AudioFrame, and sends it through an NDI Sender under the output name.
 * Every audio path also computes per-channel RMS levels and raises OnAudio before sending. Video
 * frames handed to SendVideoFrame, such as those an NDIReceiver raises, go out on the same sender.
 * Start must run before any send, because it creates the sender and the chosen source. Stop sets
 * isAborting first, then tears down the source and the sender, so Start can run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using NewTek;
using NewTek.NDI;

using NAudio.Wave;
using NAudio.Wave.Asio;
using System.Net.Sockets;
using System.Net;
using System.Runtime.InteropServices;

namespace NDIAudioEmbedder
{
    public class NDISender : IDisposable
    {
        private string m_ndiOutputName;
        /// <summary>
        /// Its meaning depends on the input type: an ASIO driver name, a WaveIn device number as
        /// text, or the name a UDP packet must carry to be accepted.
        /// </summary>
        private string m_audioDriver;
        private int m_firstChannelIdx;
        private int m_udpReceiveBufferSize;
        /// <summary>
        /// Holds received UDP audio as one array per sample time, each with one value per channel,
        /// until enough has gathered to send.
        /// </summary>
        private List<float[]> m_udpReceiveBuffer = new List<float[]>();
        private int m_numChannels;
        private string m_recordType;

        private Sender m_sender;
        private AsioOut m_asio = null;
        private AudioFrame m_audioFrame;
        private WaveIn m_waveIn;
        private UdpClient m_udpClient;
        bool isAborting;
        /// <summary>
        /// Capacity of m_audioFrame in samples per channel; each path reallocates the frame when a
        /// callback brings more samples than this.
        /// </summary>
        private int m_curMaxSamples;
        private float[] m_samples;

        public delegate void OnAudioHandler(float[] channelLevels);
        public event OnAudioHandler OnAudio;

        public NDISender(string ndiOutputName, string type, string audioDriver, int firstChannelIdx, int numChannels)
        {
            m_recordType = type;
            m_ndiOutputName = ndiOutputName;
            m_audioDriver = audioDriver;
            m_firstChannelIdx = firstChannelIdx;
            m_numChannels = numChannels;
            m_udpReceiveBufferSize = firstChannelIdx;
        }

        /// <summary>
        /// Frames are dropped once Stop has begun, so video arriving from another thread during
        /// shutdown is not sent.
        /// </summary>
        public void SendVideoFrame(NDIlib.video_frame_v2_t frame)
        {
            if (isAborting) return;
            m_sender.Send(ref frame);
        }

        public void Start()
        {
            isAborting = false;
            try {
                m_sender = new Sender(m_ndiOutputName, false, false, null, null);

                if (m_recordType == "ASIO")
                {
                    // ASIO starts with a 512-sample frame and WaveIn with 4000; both grow on
                    // demand in their callbacks, and all three paths start out at 48000 Hz.
                    m_curMaxSamples = 512;
                    m_audioFrame = new AudioFrame(m_curMaxSamples, 48000, m_numChannels);
                    m_asio = new AsioOut(m_audioDriver);
                    // InputChannelOffset makes channel 0 of each callback the driver input at
                    // m_firstChannelIdx.
                    m_asio.InputChannelOffset = m_firstChannelIdx;
                    m_asio.InitRecordAndPlayback(null,m_numChannels,48000);

                    m_asio.AudioAvailable += M_asio_AudioAvailable;
                    m_asio.Play();
                }
                else if (m_recordType == "WASAPI")
                {
                    m_curMaxSamples = 4000;
                    m_audioFrame = new AudioFrame(m_curMaxSamples, 48000, m_numChannels);
                    m_waveIn = new WaveIn();
                    m_waveIn.DeviceNumber = Convert.ToInt32(m_audioDriver);
                    // 16-bit interleaved PCM, which M_waveIn_DataAvailable decodes by hand.
                    m_waveIn.WaveFormat = new WaveFormat(48000, 16, m_numChannels);
                    m_waveIn.DataAvailable += M_waveIn_DataAvailable;
                    m_waveIn.StartRecording();
                }
                else if (m_recordType == "REASTREAM")
                {
                    m_audioFrame = new AudioFrame(1000, 48000, m_numChannels);
                    m_udpClient = new UdpClient();
                    // ReuseAddress lets another socket bind the same port; the BeginReceive below
                    // starts a chain in which each ReceiveCallback arms the next receive.
                    m_udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    m_udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, 58710));
                    m_udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
                }
            }
            catch(Exception e)
            {
                // Setup errors are shown to the user instead of being thrown, so the caller gets
                // no exception from Start.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



    /// <summary>
    /// Parses one datagram, appends its samples to m_udpReceiveBuffer and sends full blocks; the
    /// early return for a null client or while aborting also ends the receive chain, because the
    /// BeginReceive at the end is then never reached.
    /// </summary>
    private void ReceiveCallback(IAsyncResult ar)
    {
        IPEndPoint e = new IPEndPoint(IPAddress.Any, 0);
        if (m_udpClient == null || isAborting) return;
        var data = m_udpClient.EndReceive(ar, ref e);
        // A packet is accepted only if it is at least 47 bytes, the header size, and begins with
        // four fixed marker bytes.
        if(data.Length >= 47 && data[0] == 0x4D&& data[1] == 0x52 &&data[2] == 0x53 &&data[3] == 0x52)
        {
            // Bytes 4 to 7 carry the total packet length, which must equal the datagram length.
            var packageSize = BitConverter.ToInt32(data, 4);
            if(packageSize == data.Length)
            {
                // Bytes 8 to 39 hold a zero-padded ASCII name, compared with m_audioDriver once
                // the padding is stripped.
                var byteString = System.Text.Encoding.ASCII.GetString(data.Skip(8).Take(32).ToArray());
                byteString = byteString.Replace("\0", string.Empty);
                // Byte 40 is the channel count, bytes 41 to 44 the sample rate and bytes 45 to 46
                // the payload length in bytes, which must be non-negative and fit inside the
                // datagram.
                if(byteString == m_audioDriver && data[40] > 0 && BitConverter.ToInt16(data, 45) >= 0 && 47 + BitConverter.ToInt16(data, 45) <= data.Length)
                {
                    int numchannels = data[40];
                    int sampleRate = BitConverter.ToInt32(data, 41);
                    short len = BitConverter.ToInt16(data, 45);
                    // The payload is 32-bit floats, so a 2048-byte payload with 2 channels gives
                    // 2048 / 4 / 2 = 256 samples per channel.
                    int samples = len / 4 / numchannels;
                    // A change of channel count or rate, or a packet longer than the current
                    // capacity, reallocates the frame with at least 1000 samples and discards
                    // buffered samples laid out for the old format.
                    if (m_audioFrame == null || m_audioFrame.NumChannels != numchannels || m_audioFrame.SampleRate != sampleRate || samples > m_curMaxSamples)
                    { 
                        m_audioFrame = new AudioFrame(Math.Max(samples,1000), sampleRate, numchannels);
                        m_curMaxSamples = Math.Max(samples, 1000);
                        m_udpReceiveBuffer.Clear();
                    }
                    // Pinning keeps the GC from moving the byte array while it is read through a
                    // raw pointer; the finally block unpins it even if the copy throws.
                    GCHandle pinnedArray = GCHandle.Alloc(data, GCHandleType.Pinned);
                    try
                    {
                        IntPtr arrayPointer = Marshal.UnsafeAddrOfPinnedArrayElement(data, 41+6);
                        unsafe
                        {
                            float* d = (float*)arrayPointer.ToPointer();

                            // The payload is planar, all of channel 0 and then channel 1, so
                            // sample i of channel j sits at j * samples + i; here it is regrouped
                            // into one array per sample time.
                            for (int i = 0; i < samples; i++)
                            {
                               
                                    float[] newSample = new float[numchannels];
                                    for (int j = 0; j < numchannels; j++)
                                        newSample[j] = d[j * samples + i];
                                m_udpReceiveBuffer.Add(newSample);


                                
                            }
                        }
                    }
                    finally
                    {
                        pinnedArray.Free();
                    }
                    // Drains the buffer in blocks of up to m_curMaxSamples while it holds more
                    // than m_udpReceiveBufferSize entries; with 2500 buffered samples, a capacity
                    // of 1000 and a threshold under 500, blocks of 1000, 1000 and 500 are sent.
                    while (m_udpReceiveBuffer.Count > m_udpReceiveBufferSize)
                    {
                        int numSamples = Math.Min(m_udpReceiveBuffer.Count, m_curMaxSamples);
                        m_audioFrame.NumSamples = numSamples;
                        var sampleBlock = m_udpReceiveBuffer.Take(numSamples).ToList();
                        m_udpReceiveBuffer.RemoveRange(0, numSamples);
                        float[] channelLevels = new float[numchannels];
                        unsafe
                        {
                            // Writes planar, with channel j starting m_curMaxSamples floats into
                            // the frame buffer.
                            float* d = (float*)m_audioFrame.AudioBuffer.ToPointer();
                            for (int j = 0; j < numchannels; j++)
                            {
                                float sum = 0;

                                for (int i = 0; i < numSamples; i++)
                                {
                                    var sample = sampleBlock[i][j];
                                    d[j * m_curMaxSamples + i] = sample;
                                    sum += sample * sample;

                                }
                                // The level is the RMS of the block: samples 0.5 and -0.5 give
                                // sqrt((0.25 + 0.25) / 2) = 0.5.
                                channelLevels[j] = (float)Math.Sqrt(sum / numSamples);

                            }
                        }
                        OnAudio?.Invoke(channelLevels);
                        m_sender.Send(m_audioFrame);
                        
                    }
                }
            }
        }
       
       
        // Arms the next receive, also after a rejected packet, unless Stop has cleared the client.
        if (m_udpClient != null)
            m_udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
    }

        /// <summary>
        /// Decodes 16-bit little-endian interleaved PCM into the frame's per-channel float planes
        /// and sends it.
        /// </summary>
        private void M_waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            // Each sample time takes 2 bytes per channel, so 3840 bytes of stereo give 3840 / 4 =
            // 960 samples.
            var samples = e.BytesRecorded / (m_waveIn.WaveFormat.Channels * 2);
            if (samples > m_curMaxSamples)
            {
                m_audioFrame = new AudioFrame(samples, 48000, m_numChannels);
                m_curMaxSamples = samples;
            }
            m_audioFrame.NumSamples = samples;

            var step = 2 * m_waveIn.WaveFormat.Channels;

            float[] channelLevels = new float[m_numChannels];
            unsafe
            {

                for (int j = 0; j < m_numChannels; j++)
                {
                    // Each channel's plane starts ChannelStride bytes after the previous one.
                    byte* mB = ((byte*)m_audioFrame.AudioBuffer) + j * m_audioFrame.ChannelStride;
                    float* d = (float*)mB;
                    float sum = 0;
                    for (int i = 0; i < samples; i++)
                    {
                        var offset = i * step + j * 2;
                        // Sample i of channel j is at byte i * step + j * 2, low byte first; the
                        // short is scaled by 1/32768, so bytes 0x00 0x80 give -32768 and -1.0.
                        d[i] = ((short)(e.Buffer[offset + 1] << 8 | e.Buffer[offset + 0])) / 32768.0f;
                        sum += d[i] * d[i];
                    }
                    channelLevels[j] = (float)Math.Sqrt(sum / samples);
                }
            }
            OnAudio?.Invoke(channelLevels);
            m_sender.Send(m_audioFrame);
        }

        /// <summary>
        /// Runs in the ASIO driver callback; the frame is filled and the levels raised before it is
        /// sent.
        /// </summary>
        private void M_asio_AudioAvailable(object sender, AsioAudioAvailableEventArgs e)
        {
            CopySamplesToAudioFrame(e);
            m_sender.Send(m_audioFrame);
        }

        /// <summary>
        /// Converts each ASIO input buffer, one per channel, to float according to the driver's
        /// sample type and computes RMS levels; it reallocates the frame when the driver's buffer
        /// exceeds capacity.
        /// </summary>
        public unsafe void CopySamplesToAudioFrame(AsioAudioAvailableEventArgs e)
        {
            int audioSamples = e.SamplesPerBuffer;
            float[] channelLevels = new float[m_numChannels];
            if (audioSamples > m_curMaxSamples)
            {
                m_audioFrame = new AudioFrame(audioSamples, 48000, m_numChannels);
                m_curMaxSamples = audioSamples;
            }
            m_audioFrame.NumSamples = audioSamples;
            for (int j = 0; j < m_numChannels; j++)
            {
                byte* mB = ((byte*)m_audioFrame.AudioBuffer) + j * m_audioFrame.ChannelStride;
                float* d = (float*)mB;
                float sum = 0;
                if (e.AsioSampleType == AsioSampleType.Int32LSB)
                {
                    for (int i = 0; i < audioSamples; i++)
                    {
                        // 32-bit integers are divided by 2^31, giving values in [-1, 1).
                        d[i] = ((int*)e.InputBuffers[j])[i] / 2147483648.0f;
                        sum += d[i]*d[i];
                    }
                }
                else if (e.AsioSampleType == AsioSampleType.Int16LSB)
                {
                    for (int i = 0; i < audioSamples; i++)
                    {
                        d[i] = ((short*)e.InputBuffers[j])[i] / 32767.0f;
                        sum += d[i] * d[i];
                    }
                }
                else if (e.AsioSampleType == AsioSampleType.Int24LSB)
                {
                    for (int i = 0; i < audioSamples; i++)
                    {
                        byte* p = (((byte*)e.InputBuffers[j])) + i * 3;
                        // Packed 3-byte little-endian samples; casting the top byte to sbyte
                        // sign-extends it, so bytes 0x00 0x00 0x80 give -8388608, which becomes
                        // -1.0 after division by 2^23.
                        int raw24 = p[0]
                            | (p[1] << 8)
                            | (((sbyte)p[2]) << 16);

                        d[i] = raw24 / 8388608.0f;
                        sum += d[i] * d[i];
                    }
                }
                else if (e.AsioSampleType == AsioSampleType.Float32LSB)
                {
                    for (int i = 0; i < audioSamples; i++)
                    {
                        d[i] = ((float*)e.InputBuffers[j])[i];
                        sum += d[i] * d[i];
                    }
                }
                else
                {
                    // Any other sample type throws from inside the driver callback.
                    throw new NotImplementedException(String.Format("ASIO Sample Type {0} not supported", e.AsioSampleType));
                }
                channelLevels[j] = (float)Math.Sqrt(sum / audioSamples);
            }
            OnAudio?.Invoke(channelLevels);
        }

        /// <summary>
        /// isAborting is set first so SendVideoFrame and the UDP callback stop sending; capture
        /// sources are shut down before the sender they send through, and each field is nulled so a
        /// second Stop does nothing and Start can rebuild everything.
        /// </summary>
        public void Stop()
        {
            isAborting = true;
            if(m_asio != null)
            {
                m_asio.Stop();
                m_asio.Dispose();
                m_asio = null;
            }
            if (m_waveIn != null)
            {
                m_waveIn.StopRecording();
                m_waveIn.Dispose();
                m_waveIn = null;
            }
            
            if (m_udpClient != null)
            {
                m_udpClient.Close();
                m_udpClient = null;
            }

            if (m_sender != null)
            {
                m_sender.Dispose();
                m_sender = null;
            }

            
        }

        /// <summary>
        /// Releases only the ASIO device and the sender.
        /// </summary>
        public void Dispose()
        {
            if (m_asio != null)
            {
                m_asio.Stop();
                m_asio.Dispose();
                m_asio = null;
            }
            if (m_sender != null)
            {
                m_sender.Dispose();
                m_sender = null;
            }
        }
    }
}
