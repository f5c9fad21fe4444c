/*
 * Main window that hosts one StreamPanel per tab and keeps their settings between runs. The first
 * tab holds the designer-created panel, the last tab is a placeholder for adding streams, and any
 * tabs between them carry extra panels. On Shown, the saved State is read from an XML file in the
 * user's application data folder and handed to the first panel. On FormClosing, every panel's
 * state is gathered into one State, written back to that file, and the panels are then disposed.
 * Right-clicking an extra tab offers a menu to remove it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;

namespace NDIAudioEmbedder
{

    public class Form1 : Form
    {
        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private StreamPanel streamPanel1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem removeStreamToolStripMenuItem;

        public Form1()
        {
            this.InitializeComponent();
            Shown += Form1_Shown;            
            FormClosing += Form1_FormClosing;

        }
       

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            State state = streamPanel1.GetState();
            // More than two tabs means extra stream tabs sit between the first tab and the
            // placeholder; with tabs [Stream 1, Stream 2, Stream 3, + Add stream] the loop reads
            // indices 1 and 2 and skips the placeholder at 3.
            if (tabControl1.TabPages.Count > 2 )
            {
                // add additional conversions
                var additionalConversions = new List<State>();
                for (int i = 1; i < tabControl1.TabPages.Count-1; i++)
                {
                    // Each extra tab is expected to hold its StreamPanel as its first control.
                    additionalConversions.Add((tabControl1.TabPages[i].Controls[0] as StreamPanel).GetState());
                }
                state.AdditionalConversions = additionalConversions.ToArray();
            }
            // File.Create truncates any previous file, so the saved file reflects only the tabs
            // present at close.
            using (var f = File.Create(GetSaveFile()))
            {
                var xml = new XmlSerializer(typeof(State));
                xml.Serialize(f, state);
            }
            // Panels are disposed only after their states have been read and written above.
            streamPanel1.Dispose();
            if (tabControl1.TabPages.Count > 2) // dispose of extra tabs
            {
                for (int i = 1; i < tabControl1.TabPages.Count - 1; i++)
                {
                    (tabControl1.TabPages[i].Controls[0] as StreamPanel).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the state file path under the roaming application data folder, creating the
        /// containing folders first so File.Create in the closing handler can write there.
        /// </summary>
        public string GetSaveFile()
        {
            if( !Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Elvovan", "NDIAudioEmbedder")))
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Elvovan", "NDIAudioEmbedder"));
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Elvovan", "NDIAudioEmbedder", "state.xml");
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            State state = null;
            // Any failure to read or parse the file is swallowed and state stays null, so a
            // missing or corrupt file still lets the window open.
            try
            {
                if (File.Exists(GetSaveFile()))
                {
                    using (var f = File.OpenRead(GetSaveFile()))
                    {
                        var xml = new XmlSerializer(typeof(State));
                        state = (State)xml.Deserialize(f);
                    }
                }
            }
            catch (Exception ) {
            }
            streamPanel1.Initialize(state);

            tabPage2.Text += " (PRO ONLY)";
        }

        /// <summary>
        /// The last tab is not a real page: selecting it shows a notice and moves the selection
        /// straight back to the first tab.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedTab == tabPage2)
            {
                MessageBox.Show(this, "Adding multiple conversions requires PRO version", "PRO Version required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                tabControl1.SelectedTab = tabPage1;
            }
        }

        private void addConversion(State state)
        {
            // new tab and panel
            var conv = new TabPage();
            conv.Text = "Stream " + tabControl1.TabPages.Count;
            var panel = new StreamPanel();
            conv.Controls.Add(panel);
            panel.Dock = DockStyle.Fill;
            tabControl1.TabPages.Insert(tabControl1.TabPages.Count - 1, conv);
            tabControl1.SelectedTab = conv;
            panel.Initialize(state);
        }

        /// <summary>
        /// Removes whatever tab is selected; the mouse handler below opens this menu only while an
        /// extra tab is selected.
        /// </summary>
        private void removeStreamToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.TabPages.Remove(tabControl1.TabPages[tabControl1.SelectedIndex]);
        }

        /// <summary>
        /// Opens the remove menu only on a right-click inside the header of the currently selected
        /// tab, and only when that tab is neither the first tab nor the trailing placeholder; a
        /// right-click on some other tab's header falls outside the selected tab's rectangle and
        /// shows nothing.
        /// </summary>
        private void tabControl1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TabControl tabControl = (TabControl)sender;
                Point p = e.Location;
                Rectangle r = tabControl1.GetTabRect(tabControl.SelectedIndex);
                if (tabControl1.SelectedIndex >= 1 && tabControl1.SelectedIndex < tabControl.TabPages.Count - 1 && r.Contains(p))
                {
                    contextMenuStrip1.Show(tabControl, p);                    
                }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer's component container, which owns the context menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.streamPanel1 = new NDIAudioEmbedder.StreamPanel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeStreamToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(413, 297);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabControl1_MouseDown);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.streamPanel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(405, 271);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Stream 1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // streamPanel1
            // 
            this.streamPanel1.Location = new System.Drawing.Point(3, 5);
            this.streamPanel1.Name = "streamPanel1";
            this.streamPanel1.Size = new System.Drawing.Size(398, 266);
            this.streamPanel1.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(405, 271);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "+ Add stream";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeStreamToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(158, 26);
            // 
            // removeStreamToolStripMenuItem
            // 
            this.removeStreamToolStripMenuItem.Name = "removeStreamToolStripMenuItem";
            this.removeStreamToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.removeStreamToolStripMenuItem.Text = "Remove Stream";
            this.removeStreamToolStripMenuItem.Click += new System.EventHandler(this.removeStreamToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(413, 297);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "NDI™ Audio Embedder";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
