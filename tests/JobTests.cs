/*
 * Window tests of the embedder: each test builds stub audio devices with WriteWav or writes NDI
 * source files, opens Form1, sets controls by name, and checks combo box items, message box
 * captions, saved settings and the records in the NDI output file. The streaming tests share
 * AssertStreamsTheTone, which starts the stream, reads the first audio record back against Tone
 * and its level bars, then stops. Several tests reach private members through reflection:
 * m_receiver, m_receiveThread, finder, addConversion, contextMenuStrip1 and tabControl1_MouseDown.
 * Renaming any of these makes the test fail at run time, not at compile time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using NDIAudioEmbedder.Controls;
using Xunit;

namespace NDIAudioEmbedder.Tests
{
    public class JobTests : Harness
    {
        /// <summary>
        /// The NDI name the form sends under when txtNdiOutName is left alone; Records reads the
        /// file of this name in NdiDir.
        /// </summary>
        private const string Output = "NDI Embedder";

        [Fact]
        public void StartOpensTheWindowWithItsTabs()
        {
            var form = Open();

            Assert.Equal("NDI™ Audio Embedder", form.Text);
            Assert.Equal(new[] { "Stream 1", "+ Add stream (PRO ONLY)" },
                Get<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text));
        }

        [Fact]
        public void EachAudioSourceShowsOnlyItsPanel()
        {
            var form = Open();
            var panels = new[] { "pnlAsio", "pnlWasapi", "pnlReaStream" };

            // Each radio button is checked in turn, and exactly the matching panel must be the
            // only one visible. ASIO comes last, so the switch back from another source is checked
            // too.
            foreach (var choice in new[] { ("radioButton2", "pnlWasapi"), ("radioButton3", "pnlReaStream"), ("radioButton1", "pnlAsio") })
            {
                Get<RadioButton>(form, choice.Item1).Checked = true;
                Assert.Equal(new[] { choice.Item2 }, panels.Where(p => Get<Panel>(form, p).Visible));
            }
        }

        [Fact]
        public void ChoosingAnAsioDriverOffersItsChannels()
        {
            WriteWav("a-four", 4, 24);
            WriteWav("b-mono", 1, 16);
            var form = Open();

            // The first driver, a-four, is selected by default. Its 4 inputs give first channels 0
            // to 3; the count list stops at 2 in this test.
            Assert.Equal(new object[] { "a-four", "b-mono" }, Items(form, "cmbAsioInput"));
            Assert.Equal(new object[] { 0, 1, 2, 3 }, Items(form, "cmbFirstChannelToRecord"));
            Assert.Equal(new object[] { 1, 2 }, Items(form, "cmbRecordNumChannels"));

            // Choosing the mono driver shrinks both lists to its single input.
            Get<ComboBox>(form, "cmbAsioInput").SelectedIndex = 1;
            Assert.Equal(new object[] { 0 }, Items(form, "cmbFirstChannelToRecord"));
            Assert.Equal(new object[] { 1 }, Items(form, "cmbRecordNumChannels"));

            // The Settings button calls the driver's control panel, which in the stub is a message
            // box captioned "ASIO driver".
            Assert.Equal(new[] { "ASIO driver" }, MessageBoxCaptions(() => Click(form, "btnSettings")));
        }

        [Fact]
        public void ChoosingADirectSoundDeviceOffersItsChannelCount()
        {
            WriteWav("a-four", 4, 24);
            WriteWav("b-mono", 1, 16);
            var form = Open();

            // DirectSound devices are listed as "index: name" in device order.
            Assert.Equal(new object[] { "0: a-four", "1: b-mono" }, Items(form, "cmbWasapiDriver"));
            Assert.Equal(new object[] { 1, 2 }, Items(form, "cmbWasaPINumChannels"));

            Get<ComboBox>(form, "cmbWasapiDriver").SelectedIndex = 1;
            Assert.Equal(new object[] { 1 }, Items(form, "cmbWasaPINumChannels"));
        }

        [Theory]
        [InlineData(16, false)]
        [InlineData(24, false)]
        [InlineData(32, false)]
        [InlineData(32, true)]
        public void AsioStreamsTheChosenChannelsOfEachSampleType(int bits, bool isFloat)
        {
            // The sample type follows the WAV file through the stub's Play: 16 gives Int16LSB, 24
            // gives Int24LSB, 32 integer gives Int32LSB and 32 float gives Float32LSB. Recording
            // inputs 1 and 2 of 4 means the frame must hold the 880 Hz and 1320 Hz tones. The
            // stub's buffers are 512 samples, so the first frame is 512 samples long.
            WriteWav("driver", 4, bits, isFloat);
            var form = Open();
            Get<ComboBox>(form, "cmbFirstChannelToRecord").SelectedItem = 1;
            Get<ComboBox>(form, "cmbRecordNumChannels").SelectedItem = 2;

            AssertStreamsTheTone(form, 1, 512);
        }

        [Fact]
        public void StartRefusesMissingOrImpossibleChoices()
        {
            var form = Open();
            // With no audio devices at all, both the ASIO and the DirectSound start fail with an
            // "Error starting" box, and the button stays at Start.
            Assert.Equal(new[] { "Error starting" }, MessageBoxCaptions(() => Click(form, "btnStart")));
            Get<RadioButton>(form, "radioButton2").Checked = true;
            Assert.Equal(new[] { "Error starting" }, MessageBoxCaptions(() => Click(form, "btnStart")));
            Assert.Equal("Start", Get<Button>(form, "btnStart").Text);
            form.Close();
            // The closed form wrote its settings file, which holds the DirectSound choice.
            // Deleting it makes the next Open start with the defaults again.
            File.Delete(form.GetSaveFile());

            WriteWav("driver", 4, 24);
            form = Open();
            // Inputs 3 and 4 don't exist on a 4-input driver: 3 + 2 > 4, so the stub's
            // InitRecordAndPlayback throws and the form shows an "Error" box.
            Get<ComboBox>(form, "cmbFirstChannelToRecord").SelectedItem = 3;
            Get<ComboBox>(form, "cmbRecordNumChannels").SelectedItem = 2;
            Assert.Equal(new[] { "Error" }, MessageBoxCaptions(() => Click(form, "btnStart")));
        }

        [Fact]
        public void DirectSoundStreamsTheDeviceSamples()
        {
            WriteWav("mic", 2, 16);
            var form = Open();
            Get<RadioButton>(form, "radioButton2").Checked = true;
            Get<ComboBox>(form, "cmbWasaPINumChannels").SelectedItem = 2;

            // The stub waveIn buffer is rate/10 frames, so at 48 kHz a frame holds 4800 samples,
            // the whole device file. A tolerance of 1e-3 easily covers 16-bit rounding (about
            // 3e-5).
            AssertStreamsTheTone(form, 0, 4800);
        }

        [Fact]
        public void ReaStreamPacketsOfItsNameGoOutOnceTheBufferIsExceeded()
        {
            var form = Open();
            Get<RadioButton>(form, "radioButton3").Checked = true;
            // With a buffer of 300 samples, nothing goes out until more than 300 samples of the
            // stream named "default" have arrived.
            Get<NumericUpDown>(form, "numUpDownBufferSamples").Value = 300;
            Click(form, "btnStart");

            using (var udp = new UdpClient())
            {
                // The "other" packet has the wrong name and must be dropped. The first "default"
                // packet brings 200 samples, which is not over 300. The second brings the total to
                // 400, so one 400-sample frame holding samples 0 to 399 of both channels goes out.
                foreach (var packet in new[] { ReaStreamPacket("other", 400, 0), ReaStreamPacket("default", 200, 0), ReaStreamPacket("default", 200, 200) })
                    udp.Send(packet, packet.Length, "127.0.0.1", 58710);
            }
            WaitFor(() => Records(Output).Count >= 1);

            var frame = Records(Output)[0];
            Assert.Equal(new[] { 48000, 2, 400 }, frame.Numbers);
            for (int j = 0; j < 2; j++)
                for (int i = 0; i < 400; i++)
                    Assert.Equal(ReaStreamSample(j, i), frame.Sample(j, i));
            AssertLevels(form, 2);
        }

        [Fact]
        public void TheChosenNdiSourcesVideoIsResentBesideTheAudio()
        {
            WriteWav("mic", 1, 16);
            var video = Enumerable.Range(0, 32).Select(b => (byte)b).ToArray();
            // A 4 × 2 image with a stride of 16 bytes: its payload is 2 × 16 = 32 bytes, so the
            // header matches the 32-byte video array. The file holds two such records.
            var header = Encoding.ASCII.GetBytes("video 4 2 16\n");
            File.WriteAllBytes(Path.Combine(NdiDir, "camera.ndi"), header.Concat(video).Concat(header).Concat(video).ToArray());
            var form = Open();

            Get<RadioButton>(form, "rdoVideoNDI").Checked = true;
            WaitFor(() => Items(form, "cmbNDISource").Contains("camera"));
            Click(form, "btnStart");
            // Both video records must be resent unchanged, alongside at least one audio frame from
            // the mic.
            WaitFor(() => Records(Output).Count(r => r.Kind == "video") == 2 && Records(Output).Any(r => r.Kind == "audio"));

            foreach (var frame in Records(Output).Where(r => r.Kind == "video"))
            {
                Assert.Equal(new[] { 4, 2, 16 }, frame.Numbers);
                Assert.Equal(video, frame.Payload);
            }

            // The receiver's Stop returns only once its thread is out of the capture call.
            var receiver = (NDIReceiver)typeof(StreamPanel).GetField("m_receiver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<StreamPanel>(form, "streamPanel1"));
            var thread = (Thread)typeof(NDIReceiver).GetField("m_receiveThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(receiver);
            receiver.Stop();
            Assert.False(thread.IsAlive);
        }

        [Fact]
        public void SettingsAreKeptAndAutostartStreamsAtLaunch()
        {
            WriteWav("a", 2, 16);
            WriteWav("b", 2, 16);
            // An empty source file is enough for the stub Finder to list "camera", and it holds no
            // records to receive.
            File.WriteAllText(Path.Combine(NdiDir, "camera.ndi"), "");
            var form = Open();
            Get<RadioButton>(form, "radioButton2").Checked = true;
            Get<ComboBox>(form, "cmbWasapiDriver").SelectedIndex = 1;
            Get<ComboBox>(form, "cmbWasaPINumChannels").SelectedItem = 2;
            Get<TextBox>(form, "txtNdiOutName").Text = "Kept";
            Get<CheckBox>(form, "chkAutoStart").Checked = true;
            Get<RadioButton>(form, "rdoVideoNDI").Checked = true;
            WaitFor(() => Items(form, "cmbNDISource").Contains("camera"));
            // The closed panel's source list no longer follows discovery.
            var finder = (NewTek.NDI.Finder)typeof(StreamPanel).GetField("finder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<StreamPanel>(form, "streamPanel1"));
            var changes = 0;
            // The stub Finder polls every 500 ms and would remove "camera" once its file is gone.
            // Sleeping 1000 ms allows two polls, so no change at all means the form closed its
            // finder.
            finder.Sources.CollectionChanged += (s, e) => changes++;
            form.Close();
            File.Delete(Path.Combine(NdiDir, "camera.ndi"));
            Thread.Sleep(1000);
            Assert.Equal(0, changes);

            form = Open();
            // The reopened form restores the DirectSound choice, device "1: b" and 2 channels.
            // Autostart starts it at once, so the button already reads "Stop".
            Assert.True(Get<RadioButton>(form, "radioButton2").Checked);
            Assert.Equal("1: b", Get<ComboBox>(form, "cmbWasapiDriver").SelectedItem);
            Assert.Equal(2, Get<ComboBox>(form, "cmbWasaPINumChannels").SelectedItem);
            Assert.Equal("Stop", Get<Button>(form, "btnStart").Text);
            // The form's own output "Kept" is written and is also found as a source. "camera"
            // stays selected from the settings even though its file is gone.
            WaitFor(() => Records("Kept").Count >= 1 && Items(form, "cmbNDISource").Contains("Kept"));
            Assert.Equal("camera", Get<ComboBox>(form, "cmbNDISource").SelectedItem);
        }

        [Fact]
        public void AddingAStreamIsProOnlyAndAddedStreamsAreSaved()
        {
            var form = Open();
            var tabs = Get<TabControl>(form, "tabControl1");
            // Selecting the "+ Add stream" tab shows the "PRO Version required" box, and the
            // selection goes back to the first tab.
            Assert.Equal(new[] { "PRO Version required" }, MessageBoxCaptions(() => tabs.SelectedIndex = 1));
            Assert.Equal(0, tabs.SelectedIndex);

            // Calling addConversion directly adds "Stream 2", holding a StreamPanel, in front of
            // the add tab.
            typeof(Form1).GetMethod("addConversion", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null });
            Assert.Equal(new[] { "Stream 1", "Stream 2", "+ Add stream (PRO ONLY)" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
            Assert.IsType<StreamPanel>(tabs.TabPages[1].Controls[0]);

            var menu = (ContextMenuStrip)typeof(Form1).GetField("contextMenuStrip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            var tab = tabs.GetTabRect(1);
            // Calling the handler directly with a right button press at the centre of tab 1 must
            // open the context menu with "Remove Stream".
            typeof(Form1).GetMethod("tabControl1_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form,
                new object[] { tabs, new MouseEventArgs(MouseButtons.Right, 1, tab.X + tab.Width / 2, tab.Y + tab.Height / 2, 0) });
            Assert.True(menu.Visible);
            Assert.Equal("Remove Stream", menu.Items[0].Text);
            menu.Close();

            form.Close();
            // Closing saves the settings; the added stream is stored as one entry of
            // AdditionalConversions.
            using (var saved = File.OpenRead(form.GetSaveFile()))
            {
                Assert.Single(((State)new XmlSerializer(typeof(State)).Deserialize(saved)).AdditionalConversions);
            }
        }

        [Fact]
        public void TheLinkOpensTheNdiSite()
        {
            // Mono's shell execute first looks for the URL as a program on PATH: one stands there
            // and notes that it ran.
            var opened = Path.Combine(ConfigDir, "opened");
            var site = Directory.CreateDirectory(Path.Combine(ConfigDir, "http:")).FullName;
            File.WriteAllText(Path.Combine(site, "ndi.newtek.com"), "#!/bin/sh\necho \"$0\" > '" + opened + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(site, "ndi.newtek.com")).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // The original PATH is put back in finally, so other tests in the process see it
            // unchanged.
            Environment.SetEnvironmentVariable("PATH", ConfigDir + ":" + path);
            try
            {
                var form = Open();
                var link = Get<LinkLabel>(form, "linkLabel1");
                // OnLinkClicked is protected, so reflection raises LinkClicked the way a user's
                // click would.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Length > 0);
                Assert.EndsWith("http://ndi.newtek.com", File.ReadAllText(opened).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        // Start sends frames of 'samples' samples holding the tone's two channels from firstChannel
        // on, the level bars show them, and Stop takes the source away.
        private void AssertStreamsTheTone(Form1 form, int firstChannel, int samples)
        {
            Click(form, "btnStart");
            WaitFor(() => Records(Output).Count >= 1);

            var frame = Records(Output)[0];
            Assert.Equal(new[] { 48000, 2, samples }, frame.Numbers);
            for (int j = 0; j < 2; j++)
                for (int i = 0; i < samples; i++)
                    Assert.Equal(Tone(firstChannel + j, i), frame.Sample(j, i), 1e-3);
            AssertLevels(form, 2);

            Click(form, "btnStart");
            // The second click stops the stream; the stub Sender's Dispose deletes the output
            // file, so it must be gone at once.
            Assert.False(File.Exists(Path.Combine(NdiDir, Output + ".ndi")));
        }

        private static void AssertLevels(Form1 form, int channels)
        {
            var levels = Get<AudioBars>(form, "audioBars1").Levels;
            Assert.Equal(channels, levels.Length);
            // The range 0.3 to 0.4 brackets 0.354, the RMS of a sine of amplitude 0.5, which all
            // the test signals here are.
            Assert.All(levels, level => Assert.InRange(level, 0.3f, 0.4f));
        }

        private static float ReaStreamSample(int j, int i)
        {
            return (float)(0.5 * Math.Sin(i * (j + 1) / 10.0));
        }

        // A ReaStream packet of 2 channels, planar float, holding samples first..first+count-1.
        private static byte[] ReaStreamPacket(string name, int count, int first)
        {
            var packet = new MemoryStream();
            var w = new BinaryWriter(packet);
            w.Write(Encoding.ASCII.GetBytes("MRSR"));
            // The size field is 47 header bytes plus the samples. The header is "MRSR" (4), this
            // size (4), the name (32), the channel count (1), the rate (4) and the data size (2).
            // For example, 200 samples give 47 + 1600 = 1647.
            w.Write(47 + 2 * count * 4);
            // The name is padded with NULs to 32 bytes; the form matches it against its stream
            // name, "default" in these tests.
            w.Write(Encoding.ASCII.GetBytes(name.PadRight(32, '\0')));
            w.Write((byte)2);
            w.Write(48000);
            w.Write((short)(2 * count * 4));
            // Planar layout: all of channel 0's samples come first, then channel 1's.
            for (int j = 0; j < 2; j++)
                for (int i = 0; i < count; i++)
                    w.Write(ReaStreamSample(j, first + i));
            return packet.ToArray();
        }
    }
}
