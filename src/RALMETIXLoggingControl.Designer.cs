namespace Zenranix.RALMETIX
{
	partial class RALMETIXLoggingControl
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
			this.components = new System.ComponentModel.Container();
			this.grdMessages = new System.Windows.Forms.DataGridView();
			this.colLevelImage = new System.Windows.Forms.DataGridViewImageColumn();
			this.colCauseImage = new System.Windows.Forms.DataGridViewImageColumn();
			this.colDateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colLogNode = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.logTimer = new System.Windows.Forms.Timer(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuViewDetails = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.mnuCopyDetails = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.grdMessages)).BeginInit();
			this.contextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// grdMessages
			// 
			this.grdMessages.AllowUserToAddRows = false;
			this.grdMessages.AllowUserToDeleteRows = false;
			this.grdMessages.AllowUserToResizeRows = false;
			this.grdMessages.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.grdMessages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.grdMessages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colLevelImage,
			this.colCauseImage,
			this.colDateTime,
			this.colLogNode,
			this.colMessage});
			this.grdMessages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdMessages.Location = new System.Drawing.Point(0, 0);
			this.grdMessages.Name = "grdMessages";
			this.grdMessages.ReadOnly = true;
			this.grdMessages.RowHeadersVisible = false;
			this.grdMessages.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.grdMessages.Size = new System.Drawing.Size(720, 480);
			this.grdMessages.TabIndex = 2;
			this.grdMessages.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdMessages_CellDoubleClick);
			this.grdMessages.MouseDown += new System.Windows.Forms.MouseEventHandler(this.grdMessages_MouseDown);
			// 
			// colLevelImage
			// 
			this.colLevelImage.HeaderText = "";
			this.colLevelImage.Name = "colLevelImage";
			this.colLevelImage.ReadOnly = true;
			this.colLevelImage.Width = 24;
			// 
			// colCauseImage
			// 
			this.colCauseImage.HeaderText = "";
			this.colCauseImage.Name = "colCauseImage";
			this.colCauseImage.ReadOnly = true;
			this.colCauseImage.Width = 24;
			// 
			// colDateTime
			// 
			this.colDateTime.HeaderText = "Date/time";
			this.colDateTime.Name = "colDateTime";
			this.colDateTime.ReadOnly = true;
			this.colDateTime.Width = 140;
			// 
			// colLogNode
			// 
			this.colLogNode.HeaderText = "Log node";
			this.colLogNode.Name = "colLogNode";
			this.colLogNode.ReadOnly = true;
			this.colLogNode.Width = 140;
			// 
			// colMessage
			// 
			this.colMessage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.colMessage.FillWeight = 76.92308F;
			this.colMessage.HeaderText = "Message";
			this.colMessage.Name = "colMessage";
			this.colMessage.ReadOnly = true;
			// 
			// logTimer
			// 
			this.logTimer.Interval = 500;
			this.logTimer.Tick += new System.EventHandler(this.logTimer_Tick);
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuViewDetails,
			this.mnuSeparator,
			this.mnuCopyDetails});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new System.Drawing.Size(234, 76);
			// 
			// mnuViewDetails
			// 
			this.mnuViewDetails.Name = "mnuViewDetails";
			this.mnuViewDetails.Size = new System.Drawing.Size(233, 22);
			this.mnuViewDetails.Text = "View details...";
			this.mnuViewDetails.Click += new System.EventHandler(this.mnuViewDetails_Click);
			// 
			// mnuSeparator
			// 
			this.mnuSeparator.Name = "mnuSeparator";
			this.mnuSeparator.Size = new System.Drawing.Size(230, 6);
			// 
			// mnuCopyDetails
			// 
			this.mnuCopyDetails.Name = "mnuCopyDetails";
			this.mnuCopyDetails.Size = new System.Drawing.Size(233, 22);
			this.mnuCopyDetails.Text = "Copy message and stack trace";
			this.mnuCopyDetails.Click += new System.EventHandler(this.mnuCopyDetails_Click);
			// 
			// RALMETIXLoggingControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grdMessages);
			this.Name = "RALMETIXLoggingControl";
			this.Size = new System.Drawing.Size(720, 480);
			((System.ComponentModel.ISupportInitialize)(this.grdMessages)).EndInit();
			this.contextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.DataGridView grdMessages;
		private System.Windows.Forms.DataGridViewImageColumn colLevelImage;
		private System.Windows.Forms.DataGridViewImageColumn colCauseImage;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDateTime;
		private System.Windows.Forms.DataGridViewTextBoxColumn colLogNode;
		private System.Windows.Forms.DataGridViewTextBoxColumn colMessage;
		private System.Windows.Forms.Timer logTimer;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem mnuViewDetails;
		private System.Windows.Forms.ToolStripSeparator mnuSeparator;
		private System.Windows.Forms.ToolStripMenuItem mnuCopyDetails;
	}
}
