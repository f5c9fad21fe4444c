using System.Drawing;
using System.Windows.Forms;

namespace NDIAudioEmbedder.Controls
{
    /// <summary>
    /// Level meter: one bar per channel, as long as that channel's level (0..1) allows.
    /// SetLevels is called on the audio threads, so painting works on the array it last got.
    /// </summary>
    public class AudioBars : Control
    {
        public float[] Levels { get; set; }

        public int NumChannels { get; set; }

        public void SetLevels(float[] levels)
        {
            NumChannels = levels.Length;
            Levels = levels;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var levels = Levels;
            if (levels == null || levels.Length == 0) return;
            var barHeight = Height / levels.Length;
            for (int i = 0; i < levels.Length; i++)
            {
                var width = (int)(Width * System.Math.Min(1f, levels[i]));
                e.Graphics.FillRectangle(Brushes.LimeGreen, 0, i * barHeight + 1, width, barHeight - 2);
            }
        }
    }
}
