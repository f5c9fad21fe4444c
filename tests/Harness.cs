/*
 * Base class for the window tests: each test gets fresh temporary folders for the stub audio
 * devices, the stub NDI network and the settings, and the environment variables point at them.
 * Because those variables are process-wide, test parallelization is turned off for the assembly.
 * Tests find controls by name and let the form's events run by pumping messages in WaitFor.
 * WriteWav builds a device whose samples follow Tone. Records parses the NDI output file in the
 * record format the stub Sender appends, so a test can compare the samples that went out with
 * Tone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NDIAudioEmbedder.Tests
{
    /// <summary>
    /// Each test gets its own audio devices, NDI folder and settings folder, and the forms it opens
    /// are closed after it.
    /// </summary>
    public abstract class Harness : IDisposable
    {
        /// <summary>
        /// Set once per test instance; xUnit makes a new instance for each test, so no two tests
        /// share a folder.
        /// </summary>
        protected readonly string AudioDir, NdiDir, ConfigDir;
        private readonly List<Form> m_forms = new List<Form>();

        protected Harness()
        {
            var root = Path.Combine(Path.GetTempPath(), "ndi-embedder-tests", Guid.NewGuid().ToString("N"));
            AudioDir = Directory.CreateDirectory(Path.Combine(root, "audio")).FullName;
            NdiDir = Directory.CreateDirectory(Path.Combine(root, "ndi")).FullName;
            ConfigDir = Directory.CreateDirectory(Path.Combine(root, "config")).FullName;
            // AUDIO_STUB_DIR is the folder WriteWav writes device files into, and NDI_STUB_DIR is
            // the folder NDIlib.SourceFile reads. XDG_CONFIG_HOME moves the per-user config
            // folder, so settings one test saves don't reach another test.
            Environment.SetEnvironmentVariable("AUDIO_STUB_DIR", AudioDir);
            Environment.SetEnvironmentVariable("NDI_STUB_DIR", NdiDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigDir);
        }

        public void Dispose()
        {
            // Forms the test already closed are disposed and are skipped; closing a shown modeless
            // form also disposes it.
            foreach (var form in m_forms.Where(f => !f.IsDisposed)) form.Close();
        }

        protected Form1 Open()
        {
            var form = new Form1();
            m_forms.Add(form);
            form.Show();
            // Open returns only once the second tab's title ends in "(PRO ONLY)". Meanwhile
            // WaitFor pumps messages, so whatever the form does on load gets to run first.
            WaitFor(() => Get<TabControl>(form, "tabControl1").TabPages[1].Text.EndsWith("(PRO ONLY)"));
            return form;
        }

        protected static T Get<T>(Control root, string name) where T : Control
        {
            // The search covers all nested controls, and Single throws on no match or on several,
            // so each name used must be unique in the whole window.
            return (T)root.Controls.Find(name, true).Single();
        }

        protected static object[] Items(Control root, string comboBox)
        {
            return Get<ComboBox>(root, comboBox).Items.Cast<object>().ToArray();
        }

        protected static void Click(Control root, string button)
        {
            Get<Button>(root, button).PerformClick();
        }

        /// <summary>
        /// The condition is tested before any wait, so a true one returns at once. Otherwise the
        /// loop pumps UI messages every 10 ms, which lets timers and event handlers run, and fails
        /// the test after 10 seconds.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Runs action, closing each modal message box it opens; returns their captions.</summary>
        protected static List<string> MessageBoxCaptions(Action action)
        {
            var captions = new List<string>();
            // A Windows Forms timer ticks on the UI thread, and it still ticks while a modal
            // message box runs its own message loop. That is what lets a handler close a box that
            // would otherwise block action.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied first because closing a form changes
                    // Application.OpenForms. If no modal box opens, the method returns an empty
                    // list.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        captions.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return captions;
        }

        protected static float Tone(int channel, int i)
        {
            // A sine of amplitude 0.5 at 440·(channel+1) Hz, sampled at 48 kHz; for example,
            // channel 1 is 880 Hz. Its RMS is 0.5/√2 ≈ 0.354.
            return (float)(0.5 * Math.Sin(2 * Math.PI * 440 * (channel + 1) * i / 48000));
        }

        /// <summary>A 48 kHz WAV device of 4800 frames; channel c holds Tone(c, i).</summary>
        protected void WriteWav(string name, int channels, int bits, bool isFloat = false)
        {
            var data = new MemoryStream();
            for (int i = 0; i < 4800; i++)
            {
                for (int c = 0; c < channels; c++)
                {
                    var v = Tone(c, i);
                    // Integers are scaled by 2^(bits−1)−1 (32767 for 16 bits). Only the low bits/8
                    // bytes of the little-endian int are kept, which for 24 bits is a correct
                    // two's-complement 3-byte sample. Float files must use bits = 32.
                    var bytes = isFloat ? BitConverter.GetBytes(v) : BitConverter.GetBytes((int)(v * ((1L << (bits - 1)) - 1)));
                    data.Write(bytes, 0, bits / 8);
                }
            }
            // Bytes per frame; for example, 4 channels of 24 bits give 12.
            var blockAlign = channels * bits / 8;
            using (var w = new BinaryWriter(File.Create(Path.Combine(AudioDir, name + ".wav"))))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after this field: "WAVE" (4), the fmt chunk (8 +
                // 16) and the data chunk header (8) make 36, plus the samples.
                w.Write(36 + (int)data.Length);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                // Format tag 3 is IEEE float and 1 is integer PCM; the stub devices pick their
                // sample type from this tag and the bit depth.
                w.Write((short)(isFloat ? 3 : 1));
                w.Write((short)channels);
                w.Write(48000);
                // Byte rate is the sample rate times the frame size; for example, 48000 × 12 =
                // 576000 for the 4-channel 24-bit case.
                w.Write(48000 * blockAlign);
                w.Write((short)blockAlign);
                w.Write((short)bits);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write((int)data.Length);
                w.Write(data.ToArray());
            }
        }

        protected class Record
        {
            public string Kind;
            public int[] Numbers;
            public byte[] Payload;

            // An audio record's sample i of channel j.
            public float Sample(int j, int i)
            {
                // Audio payloads are planar 4-byte floats, and Numbers[2] is the sample count. For
                // example, with 400 samples, channel 1's sample 0 is at byte 4 × 400 = 1600.
                return BitConverter.ToSingle(Payload, 4 * (j * Numbers[2] + i));
            }
        }

        /// <summary>The whole records of the NDI source's file.</summary>
        protected List<Record> Records(string source)
        {
            var records = new List<Record>();
            var path = Path.Combine(NdiDir, source + ".ndi");
            if (!File.Exists(path)) return records;
            byte[] bytes;
            // Opened with ReadWrite and Delete sharing so the reading works while the form's
            // Sender still holds the file for writing.
            using (var f = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                bytes = new byte[f.Length];
                for (int read = 0; read < bytes.Length;) read += f.Read(bytes, read, bytes.Length - read);
            }
            for (int pos = 0, end; (end = Array.IndexOf(bytes, (byte)'\n', pos)) >= 0;)
            {
                var header = Encoding.ASCII.GetString(bytes, pos, end - pos).Split(' ');
                var numbers = header.Skip(1).Select(int.Parse).ToArray();
                // The payload size follows the header, as in the stub receiver: video is yres ×
                // stride, and audio is 4 × channels × samples.
                var size = header[0] == "video" ? numbers[1] * numbers[2] : 4 * numbers[1] * numbers[2];
                // A record whose payload isn't fully written yet ends the list, so a half-appended
                // record is never returned.
                if (end + 1 + size > bytes.Length) break;
                records.Add(new Record { Kind = header[0], Numbers = numbers, Payload = bytes.Skip(end + 1).Take(size).ToArray() });
                pos = end + 1 + size;
            }
            return records;
        }
    }
}
