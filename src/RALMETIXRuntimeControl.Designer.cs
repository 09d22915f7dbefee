namespace Zenranix.RALMETIX
{
	partial class RALMETIXRuntimeControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.toolStrip1 = new Zenranix.Modeler.Utility.ToolStripEx();
			this.btnStart = new System.Windows.Forms.ToolStripButton();
			this.btnBrowseBuiltInDatabase = new System.Windows.Forms.ToolStripButton();
			this.lblProgress = new System.Windows.Forms.ToolStripLabel();
			this.loggingControl = new Zenranix.RALMETIX.RALMETIXLoggingControl();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnStart,
			this.btnBrowseBuiltInDatabase,
			this.lblProgress});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(720, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip";
			// 
			// btnStart
			// 
			this.btnStart.Image = Zenranix.RALMETIX.Properties.Resources.start;
			this.btnStart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(51, 22);
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnBrowseBuiltInDatabase
			// 
			this.btnBrowseBuiltInDatabase.Image = Zenranix.RALMETIX.Properties.Resources.start_hsqldb_server;
			this.btnBrowseBuiltInDatabase.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBrowseBuiltInDatabase.Name = "btnBrowseBuiltInDatabase";
			this.btnBrowseBuiltInDatabase.Size = new System.Drawing.Size(160, 22);
			this.btnBrowseBuiltInDatabase.Text = "Browse built-in database";
			this.btnBrowseBuiltInDatabase.Visible = false;
			this.btnBrowseBuiltInDatabase.Click += new System.EventHandler(this.btnBrowseBuiltInDatabase_Click);
			// 
			// lblProgress
			// 
			this.lblProgress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.lblProgress.Image = Zenranix.RALMETIX.Properties.Resources.throbber;
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(0, 22);
			this.lblProgress.Visible = false;
			// 
			// loggingControl
			// 
			this.loggingControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.loggingControl.Location = new System.Drawing.Point(0, 25);
			this.loggingControl.Name = "loggingControl";
			this.loggingControl.Size = new System.Drawing.Size(720, 455);
			this.loggingControl.TabIndex = 1;
			// 
			// RALMETIXRuntimeControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.loggingControl);
			this.Controls.Add(this.toolStrip1);
			this.Name = "RALMETIXRuntimeControl";
			this.Size = new System.Drawing.Size(720, 480);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private Zenranix.Modeler.Utility.ToolStripEx toolStrip1;
		private System.Windows.Forms.ToolStripButton btnStart;
		private System.Windows.Forms.ToolStripButton btnBrowseBuiltInDatabase;
		private System.Windows.Forms.ToolStripLabel lblProgress;
		private Zenranix.RALMETIX.RALMETIXLoggingControl loggingControl;
	}
}
