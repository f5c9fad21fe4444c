/*
 * Connects to a named NDI source and pumps frames from it on a background thread. Start builds the
 * receive descriptor and creates the native receiver, and it starts the thread only if creation
 * succeeds. The thread passes each video frame to OnVideoFrameReceived and then returns it to the
 * library, while audio and metadata frames are released unused. Stop raises the exit flag, waits
 * for the thread and destroys the receiver.
 */
using System;
using System.Threading;

using NewTek;
using NewTek.NDI;

namespace NDIAudioEmbedder
{
    public class NDIReceiver
    {
        private string m_ndiInputName;
        private IntPtr m_recvInstancePtr;
        private Thread m_receiveThread;
        private bool m_exitThread;

        public NDIReceiver(string ndiInputName)
        {
            m_ndiInputName = ndiInputName;
        }

        public void Start()
        {
            // The name goes into an unmanaged UTF-8 buffer, which is released with FreeHGlobal
            // below.
            NDIlib.source_t sourceT = new NDIlib.source_t()
            {
                p_ndi_name = UTF.StringToUtf8(m_ndiInputName)
            };
            NDIlib.recv_create_v3_t recv_desc = new NDIlib.recv_create_v3_t()
            {
                source_to_connect_to = sourceT,
                color_format = NDIlib.recv_color_format_e.recv_color_format_fastest,
                bandwidth = NDIlib.recv_bandwidth_e.recv_bandwidth_highest,
                allow_video_fields = false,
                p_ndi_recv_name = UTF.StringToUtf8("NDI Audio Embedder")
            };
            m_recvInstancePtr = NDIlib.recv_create_v3(ref recv_desc);
            // Both buffers are released whether or not creation succeeded, so a failed create
            // leaves nothing allocated.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceT.p_ndi_name);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(recv_desc.p_ndi_recv_name);
            // A zero pointer means creation failed; no thread is started then and no frames are
            // ever raised.
            if (m_recvInstancePtr != IntPtr.Zero)
            {
                m_receiveThread = new Thread(ReceiveThreadProc) { IsBackground = true, Name = "NdiReceiveThread" };
                m_receiveThread.SetApartmentState(ApartmentState.STA);
                m_receiveThread.Start();
            }
        }

        private void ReceiveThreadProc()
        {
            // The one-second capture timeout limits how long each pass can block, so once Stop
            // sets the flag the loop notices it within about one timeout.
            while (!m_exitThread && m_recvInstancePtr != IntPtr.Zero)
            {
                // The descriptors
                NDIlib.video_frame_v2_t videoFrame = new NDIlib.video_frame_v2_t();
                NDIlib.audio_frame_v2_t audioFrame = new NDIlib.audio_frame_v2_t();
                NDIlib.metadata_frame_t metadataFrame = new NDIlib.metadata_frame_t();

                switch (NDIlib.recv_capture_v2(m_recvInstancePtr, ref videoFrame, ref audioFrame, ref metadataFrame, 1000))
                {
                    // No data
                    case NDIlib.frame_type_e.frame_type_none:
                        // No data received
                        break;

                    // Video data
                    case NDIlib.frame_type_e.frame_type_video:
                        // Handlers run on the receive thread, and the frame's buffers are freed as
                        // soon as they return, so a handler must use or copy the data before
                        // returning.
                        if (OnVideoFrameReceived != null)
                            OnVideoFrameReceived(videoFrame);
                        NDIlib.recv_free_video_v2(m_recvInstancePtr, ref videoFrame);
                        break;

                    // Audio data
                    case NDIlib.frame_type_e.frame_type_audio:
                        // Audio from the source is discarded; only video is passed on.
                        NDIlib.recv_free_audio_v2(m_recvInstancePtr, ref audioFrame);
                        break;

                    // Metadata is only released
                    case NDIlib.frame_type_e.frame_type_metadata:
                        NDIlib.recv_free_metadata(m_recvInstancePtr, ref metadataFrame);
                        break;

                    // Status change in the capture settings.
                    case NDIlib.frame_type_e.frame_type_status_change:
                        break;
                }
            }
        }

        public void Stop()
        {
            // The flag is set before Join so the loop can end, and the receiver is destroyed only
            // after the thread has stopped using it.
            m_exitThread = true;
            m_receiveThread?.Join();
            NDIlib.recv_destroy(m_recvInstancePtr);
            m_recvInstancePtr = IntPtr.Zero;
        }

        public event HandleReceivedVideo OnVideoFrameReceived;

        public delegate void HandleReceivedVideo(NDIlib.video_frame_v2_t frame);
    }
}
