/*
 * Starts the application: raises the process to High priority and switches the GC to sustained
 * low-latency mode to reduce collection pauses, then runs Form1 on an STA thread.
 */
using System;
using System.Windows.Forms;
using System.Runtime;
using System.Diagnostics;

namespace NDIAudioEmbedder
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            

            Process currentProcess = Process.GetCurrentProcess();
            currentProcess.PriorityClass = ProcessPriorityClass.High;

            // low latency garbage collection
            GCSettings.LatencyMode = GCLatencyMode.SustainedLowLatency;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
