/*
 * Lets the user pick one audio input (an ASIO driver, a WaveIn device, or a ReaStream name) and
 * optionally an NDI video source, then runs an NDISender fed from that input, with frames from an
 * NDIReceiver forwarded into it. Initialize fills the device lists and can restore a saved State,
 * and GetState reads the controls back into one, both using the InputType strings "ASIO",
 * "DIRECTSOUND" and "REAPER". One shared handler shows one of three input panels stacked at the
 * same spot. btnStart_Click toggles running and idle by the button's own text and locks the inputs
 * while running, and Dispose stops whatever is still running.
 */
using NAudio.Wave;
using NewTek;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using static NewTek.NDIlib;

namespace NDIAudioEmbedder
{
    public partial class StreamPanel : UserControl
    {
        /// <summary>
        /// Set while streaming and cleared on stop; the Stop branch of btnStart_Click calls it
        /// without a null check, relying on the button reading "Stop" only after a sender was
        /// created.
        /// </summary>
        private NDISender m_sender;
        /// <summary>
        /// Created only when NDI video is selected at start.
        /// </summary>
        private NDIReceiver m_receiver;
        /// <summary>
        /// Created on the first switch to NDI video and kept for the control's lifetime; released
        /// in Dispose.
        /// </summary>
        NewTek.NDI.Finder finder;

        public StreamPanel()
        {
            InitializeComponent();
            // The three input panels share one location, so which panel shows depends only on the
            // visibility set by radioButton2_CheckedChanged.
            pnlWasapi.Location = pnlAsio.Location;
            pnlReaStream.Location = pnlAsio.Location;
            // radioButton1 is checked in the designer, so this shows the ASIO panel until a state
            // says otherwise.
            radioButton2_CheckedChanged(null, new EventArgs());
        }

        /// <summary>
        /// Unselected combos become -1 for channel fields and "" for driver names; InputType falls
        /// back to "REAPER" when neither ASIO nor DirectSound is checked, and NdiInputName is ""
        /// for audio-only.
        /// </summary>
        public State GetState()
        {
            return new State
            {
                FirstAsioChannelIndex = cmbFirstChannelToRecord.SelectedIndex >= 0 ? (int)cmbFirstChannelToRecord.SelectedItem : -1,
                AsioNumChannels = cmbRecordNumChannels.SelectedIndex >= 0 ? (int)cmbRecordNumChannels.SelectedItem : -1,
                Latency = (int)numUpDownBufferSamples.Value,
                NdiName = txtNdiOutName.Text,
                ReaperName = txtStreamName.Text,
                AsioDriver = cmbAsioInput.SelectedIndex >= 0 ? cmbAsioInput.SelectedItem as string : "",
                InputType = radioButton1.Checked ? "ASIO" : (radioButton2.Checked ? "DIRECTSOUND" : "REAPER"),
                WasapiDriver = cmbWasapiDriver.SelectedIndex >= 0 ? cmbWasapiDriver.SelectedItem as string : "",
                WasapiNumChannels = cmbWasaPINumChannels.SelectedIndex >= 0 ? (int)cmbWasaPINumChannels.SelectedItem : -1,
                AutoStart = chkAutoStart.Checked,
                NdiInputName = rdoVideoNDI.Checked ? cmbNDISource.SelectedItem as string : ""
            };
        }

        /// <summary>
        /// The device lists are filled before the state is applied because the saved driver and
        /// channel values are restored by selecting matching list items.
        /// </summary>
        public void Initialize(State state = null)
        {
            var drivers = NAudio.Wave.AsioOut.GetDriverNames();

            cmbAsioInput.DataSource = drivers;

            if (drivers.Length > 0)
            {
                cmbAsioInput.SelectedIndex = 0;
                btnSettings.Enabled = true;
            }
            else
            {
                // With no ASIO drivers there is nothing to open a control panel for.
                btnSettings.Enabled = false;
            }

            List<string> drivers2 = new List<string>();
            for (int n = 0; n < WaveIn.DeviceCount; n++)
            {
                // Each entry reads "index: product name"; the WASAPI sender is later given the
                // selected list index, so list order must match WaveIn device numbering.
                drivers2.Add(n + ": " + WaveIn.GetCapabilities(n).ProductName);
            }

            cmbWasapiDriver.DataSource = drivers2;
            if (drivers2.Count > 0)
            {
                cmbWasapiDriver.SelectedIndex = 0;
            }

            // Any failure restoring the state is swallowed and the remaining fields are skipped;
            // for example a saved Latency of 2000 exceeds the numeric box's maximum of 1000,
            // throws, and leaves the defaults set above.
            try
            {
                if (state != null)
                {
                    txtNdiOutName.Text = state.NdiName;
                    txtStreamName.Text = state.ReaperName;
                    numUpDownBufferSamples.Value = state.Latency;

                    if (cmbAsioInput.Items.Count > 0)
                    {
                        cmbAsioInput.SelectedItem = state.AsioDriver;
                    }
                    if (cmbFirstChannelToRecord.Items.Count > 0)
                    {
                        // Selected by value: the stored zero-based channel number, such as 0 for
                        // the first input.
                        cmbFirstChannelToRecord.SelectedItem = state.FirstAsioChannelIndex;
                    }
                    if (cmbRecordNumChannels.Items.Count > 0)
                    {
                        cmbRecordNumChannels.SelectedItem = state.AsioNumChannels;
                    }

                    if (cmbWasapiDriver.Items.Count > 0)
                    {
                        // The stored value is the full "index: name" text, so it only matches a
                        // device listed with the same index and name.
                        cmbWasapiDriver.SelectedItem = state.WasapiDriver;
                    }
                    if (cmbWasaPINumChannels.Items.Count > 0)
                    {
                        cmbWasaPINumChannels.SelectedItem = state.WasapiNumChannels;
                    }

                    chkAutoStart.Checked = state.AutoStart;

                    // An unrecognised InputType leaves the current radio selection unchanged.
                    if (state.InputType == "ASIO") radioButton1.Checked = true;
                    if (state.InputType == "DIRECTSOUND") radioButton2.Checked = true;
                    if (state.InputType == "REAPER") radioButton3.Checked = true;

                    // Checking the NDI radio starts discovery through rdoVideoNone_CheckedChanged;
                    // the saved source is added at once so it can be selected before the finder
                    // reports it.
                    if (!string.IsNullOrEmpty(state.NdiInputName))
                    {
                        rdoVideoNDI.Checked = true;
                        cmbNDISource.Items.Add(state.NdiInputName);
                        cmbNDISource.SelectedIndex = cmbNDISource.Items.Count - 1;
                    }
                }
            }
            catch { }

            // Syncs panel visibility with whichever input type is checked, whether or not a state
            // was restored.
            radioButton2_CheckedChanged(null, new EventArgs());
            if (chkAutoStart.Checked)
            {
                // Goes through the same validation as a manual click.
                btnStart_Click(null, new EventArgs());
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The receiver is stopped before the sender because its frame handler forwards into
            // m_sender.
            m_receiver?.Stop();
            m_receiver = null;
            finder?.Dispose();
            if (m_sender != null)
            {
                m_sender.Stop();
                m_sender.Dispose();
                m_sender = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Wired to all three audio radio buttons; it reads all three, so the result is right
        /// whichever button raised the event, and nothing changes if none is checked.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                pnlAsio.Visible = true;
                pnlWasapi.Visible = false;
                pnlReaStream.Visible = false;
            }
            else if (radioButton2.Checked)
            {
                pnlAsio.Visible = false;
                pnlWasapi.Visible = true;
                pnlReaStream.Visible = false;
            }
            else if (radioButton3.Checked)
            {
                pnlAsio.Visible = pnlWasapi.Visible = false;
                pnlReaStream.Visible = true;
            }
        }

        /// <summary>
        /// Offers channel counts up to the device's count, capped at 2: a 4-channel device gives
        /// [1, 2], a mono one [1]; errors such as an invalid index are shown in a message box.
        /// </summary>
        private void cmbWasapiDriver_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var wic = WaveIn.GetCapabilities(cmbWasapiDriver.SelectedIndex);
                var channels = wic.Channels;

                List<int> channelNumbers = new List<int>();
                for (int n = 1; n <= channels; n++)
                {
                    if (n <= 2) channelNumbers.Add(n);
                }

                cmbWasaPINumChannels.DataSource = channelNumbers.ToArray();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void M_sender_OnAudio(float[] channelLevels)
        {
            audioBars1.SetLevels(channelLevels);
            audioBars1.Invalidate();
        }

        /// <summary>
        /// Shared by both video radio buttons; the source list is usable only while NDI is chosen.
        /// </summary>
        private void rdoVideoNone_CheckedChanged(object sender, EventArgs e)
        {
            if (rdoVideoNDI.Checked)
            {
                cmbNDISource.Enabled = true;
                DetectNDISOurces();
            }
            else
            {
                cmbNDISource.Enabled = false;
            }
        }

        /// <summary>
        /// Only the first call creates the finder and subscribes; later calls do nothing because
        /// the subscription keeps the list current.
        /// </summary>
        void DetectNDISOurces()
        {
            if (finder == null)
            {
                finder = new NewTek.NDI.Finder(showLocalSources: true);
                Task.Run(() =>
                {
                    // The list is filled from a background task, so every change to it is
                    // marshalled onto the UI thread with Invoke.
                    cmbNDISource.Invoke(new MethodInvoker(() =>
                    {
                        // A previous selection missing from the discovered names is re-added and
                        // kept: with "A" selected and sources ["B"], items become ["B", "A"] with
                        // "A" still selected; with no prior selection the first item is chosen.
                        object selValue = cmbNDISource.SelectedItem;
                        cmbNDISource.Items.Clear();
                        var items = finder.Sources.Select(x => x.Name).ToArray();
                        cmbNDISource.Items.AddRange(items);
                        if(selValue != null && Array.IndexOf(items, selValue as string) < 0){ 
                            cmbNDISource.Items.Add(selValue);
                        }
                        if (selValue != null)
                        {
                            cmbNDISource.SelectedItem = selValue;
                        }
                        if (cmbNDISource.SelectedIndex == -1 && cmbNDISource.Items.Count > 0) cmbNDISource.SelectedIndex = 0;
                    }));

                    // Each later change to the discovered sources repeats the same refresh.
                    finder.Sources.CollectionChanged += (s, ev) =>
                    {
                        cmbNDISource.Invoke(new MethodInvoker(() =>
                        {
                            object selValue = cmbNDISource.SelectedItem;
                            cmbNDISource.Items.Clear();
                            var items = finder.Sources.Select(x => x.Name).ToArray();
                            cmbNDISource.Items.AddRange(items);
                            if (selValue != null && Array.IndexOf(items, selValue as string) < 0)
                            {
                                cmbNDISource.Items.Add(selValue);
                            }
                            if (selValue != null)
                            {
                                cmbNDISource.SelectedItem = selValue;
                            }
                            if (cmbNDISource.SelectedIndex == -1 && cmbNDISource.Items.Count > 0) cmbNDISource.SelectedIndex = 0;
                        }));
                    };
                });
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the address named on the label with the shell's default handler.
            System.Diagnostics.Process.Start("http://ndi.newtek.com");
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            // A temporary AsioOut is opened only to show the driver's own control panel, then
            // released.
            var asio = new AsioOut(cmbAsioInput.SelectedItem as string);
            asio.ShowControlPanel();
            asio.Dispose();
        }

        private void cmbAsioInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Opens the selected driver just to read its input channel count.
                var asio = new AsioOut(cmbAsioInput.SelectedItem as string);

                List<int> channelNumbers = new List<int>();
                List<int> firstChannels = new List<int>();

                int maxChannelNumbers = asio.DriverInputChannelCount;

                // For an 8-input driver the first-channel list becomes 0 through 7 and the count
                // list [1, 2].
                for (int n = 1; n <= maxChannelNumbers; n++)
                {
                    if (n <= 2)
                    {
                        channelNumbers.Add(n);
                    }
                    firstChannels.Add(n - 1);
                }

                cmbRecordNumChannels.DataSource = channelNumbers.ToArray();
                cmbFirstChannelToRecord.DataSource = firstChannels.ToArray();

                asio.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // The button text doubles as the running flag: "Start" means idle.
            if (btnStart.Text == "Start")
            {
                if (radioButton1.Checked) // ASIO
                {
                    // Only the active input type is validated; ReaStream's name and buffer fields
                    // always hold a value.
                    if (cmbAsioInput.SelectedIndex < 0 ||
                        cmbFirstChannelToRecord.SelectedIndex < 0 ||
                        cmbRecordNumChannels.SelectedIndex < 0)
                    {
                        MessageBox.Show("ASIO settings are not correct!", "Error starting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                if (radioButton2.Checked) //Wasapi
                {
                    if (cmbWasapiDriver.SelectedIndex < 0 ||
                        cmbWasaPINumChannels.SelectedIndex < 0)
                    {
                        MessageBox.Show("Input settings are not correct!", "Error starting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // All input controls are locked so settings cannot change while the sender runs.
                btnStart.Text = "Stop";

                cmbNDISource.Enabled = false;

                cmbAsioInput.Enabled = cmbFirstChannelToRecord.Enabled = cmbRecordNumChannels.Enabled = false;
                radioButton1.Enabled = radioButton2.Enabled = false; radioButton3.Enabled = false;
                
                cmbWasapiDriver.Enabled = cmbWasaPINumChannels.Enabled = false; 
                rdoVideoNDI.Enabled = rdoVideoNone.Enabled = false;

                txtStreamName.Enabled = numUpDownBufferSamples.Enabled = false;
                txtNdiOutName.Enabled = false;

                if (radioButton1.Checked) // ASIO
                {
                    m_sender = new NDISender(txtNdiOutName.Text, "ASIO", cmbAsioInput.SelectedItem as string, (int)cmbFirstChannelToRecord.SelectedItem, (int)cmbRecordNumChannels.SelectedItem);
                }
                else if (radioButton2.Checked) // WASAPI
                {
                    // The WaveIn device is identified by its list index as a string, with the
                    // first channel fixed at 0.
                    m_sender = new NDISender(txtNdiOutName.Text, "WASAPI", cmbWasapiDriver.SelectedIndex.ToString(), 0, (int)cmbWasaPINumChannels.SelectedItem);
                }
                else if (radioButton3.Checked)
                {
                    // For ReaStream, the buffer sample count goes in the first-channel argument
                    // and the channel count is fixed at 2.
                    m_sender = new NDISender(txtNdiOutName.Text, "REASTREAM", txtStreamName.Text, (int)numUpDownBufferSamples.Value, 2);
                }
                // Subscribed before Start so the first levels reach the meter.
                m_sender.OnAudio += M_sender_OnAudio;

                m_sender.Start();

                if (rdoVideoNDI.Checked)
                {
                    m_receiver = new NDIReceiver(cmbNDISource.SelectedItem as string);
                    m_receiver.OnVideoFrameReceived += (video_frame_v2_t frame) =>
                    {
                        // Null-conditional because m_sender is cleared when streaming stops.
                        m_sender?.SendVideoFrame(frame);
                    };
                    m_receiver.Start();
                }
            }
            else
            {
                // Receiver first, so frames stop arriving before the sender stops.
                m_receiver?.Stop();

                m_sender.Stop();

                m_sender = null;
                m_receiver = null;

                btnStart.Text = "Start";
                cmbAsioInput.Enabled = cmbFirstChannelToRecord.Enabled = cmbRecordNumChannels.Enabled = true;
                txtNdiOutName.Enabled = true;
                rdoVideoNDI.Enabled = rdoVideoNone.Enabled = true;
                // The source list is re-enabled only if NDI video is still chosen.
                cmbNDISource.Enabled = rdoVideoNDI.Checked;
                cmbAsioInput.Enabled = cmbFirstChannelToRecord.Enabled = cmbRecordNumChannels.Enabled = true;
                radioButton1.Enabled = radioButton2.Enabled = radioButton3.Enabled = cmbWasapiDriver.Enabled = cmbWasaPINumChannels.Enabled = true;
                txtStreamName.Enabled = numUpDownBufferSamples.Enabled = true;
                txtNdiOutName.Enabled = true;
            }
        }
    }
}
