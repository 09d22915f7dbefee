namespace Zenranix.RALMETIX
{
	partial class RALMETIXServerControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RALMETIXServerControl));
			this.toolStrip1 = new Zenranix.Modeler.Utility.ToolStripEx();
			this.btnUberstartup = new System.Windows.Forms.ToolStripButton();
			this.btnConnect = new System.Windows.Forms.ToolStripButton();
			this.btnPerformStartup = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnUberstartup,
			this.btnConnect,
			this.btnPerformStartup});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(633, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip";
			// 
			// btnUberstartup
			// 
			this.btnUberstartup.Image = ((System.Drawing.Image)(resources.GetObject("btnUberstartup.Image")));
			this.btnUberstartup.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnUberstartup.Name = "btnUberstartup";
			this.btnUberstartup.Size = new System.Drawing.Size(114, 22);
			this.btnUberstartup.Text = "CONNECT, START";
			this.btnUberstartup.Click += new System.EventHandler(this.btnUberstartup_Click);
			// 
			// btnConnect
			// 
			this.btnConnect.Image = ((System.Drawing.Image)(resources.GetObject("btnConnect.Image")));
			this.btnConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(79, 22);
			this.btnConnect.Text = "Connect...";
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			// 
			// btnPerformStartup
			// 
			this.btnPerformStartup.Image = ((System.Drawing.Image)(resources.GetObject("btnPerformStartup.Image")));
			this.btnPerformStartup.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPerformStartup.Name = "btnPerformStartup";
			this.btnPerformStartup.Size = new System.Drawing.Size(103, 22);
			this.btnPerformStartup.Text = "Perform startup";
			this.btnPerformStartup.Click += new System.EventHandler(this.btnPerformStartup_Click);
			// 
			// RALMETIXServerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip1);
			this.Name = "RALMETIXServerControl";
			this.Size = new System.Drawing.Size(633, 25);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private Zenranix.Modeler.Utility.ToolStripEx toolStrip1;
		private System.Windows.Forms.ToolStripButton btnConnect;
		private System.Windows.Forms.ToolStripButton btnPerformStartup;
		private System.Windows.Forms.ToolStripButton btnUberstartup;
	}
}
