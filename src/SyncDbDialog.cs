/*
 * Shows a modal prompt asking whether to synchronize the database, with the reason as its message
 * and an expandable panel listing the DDL commands. The constructor adds a newline to each command
 * and builds the controls. It then records the collapsed height and a first expanded height before
 * filling in the message and the command list. The Details button toggles the panel, swapping size
 * limits and anchors and remembering the last expanded height the user had. The Synchronize and
 * Cancel buttons close the form with Yes and No results.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using SystemIcons = System.Drawing.SystemIcons;

namespace Zenranix.RALMETIX
{
    /// <summary>
    /// Displays the database sync dialog and provides abilities to view the ddl commands its going to execute.
    /// </summary>
    public class SyncDbDialog : Form
    {
        /// <summary>
        /// Extra height in pixels added to the collapsed form when details first open; while
        /// expanded it is also added to the minimum height.
        /// </summary>
        private const int INITIAL_EXPAND = 375;
        private Boolean showDetails = false;
        /// <summary>
        /// Height to restore when details reopen; it is updated on collapse so that a user's resize
        /// is kept.
        /// </summary>
        private int expandedHeight;
        /// <summary>
        /// Form height right after InitializeComponent, with the command panel hidden.
        /// </summary>
        private readonly int collapsedHeight;
        private readonly int minimumWidth;
        private readonly string[] ddlCommands;

        private System.ComponentModel.IContainer components = null;
        private Label lblMessage;
        private Button btnSynchronizeDatabase;
        private Button btnContinueWithoutSynchronizing;
        private Panel pnlIcon;
        private Button btnDetails;
        private RALMETIXTextBox txtDdlCommands;
        private Button btnSaveToFile;
        private Button btnCopyToClipboard;
        private SaveFileDialog saveFileDialog;
        private GroupBox grpCommands;

        /// <summary>
        /// Initializes this SyncDbDialog instance.
        /// </summary>
        public SyncDbDialog(DdlCommands ddlCommands, RALMETIXClient.SynchronizationReason reason, int numberOfCommands)
        {
            // Each command gets its own trailing newline, so every command is followed by an empty
            // line both in the text box and in the saved file.
            this.ddlCommands = ddlCommands.Commands.Select(c => { return c + Environment.NewLine; }).ToArray();
            InitializeComponent();
            // Must run after InitializeComponent so that Height reflects the designed client size.
            this.collapsedHeight = this.Height;
            this.expandedHeight = this.Height + INITIAL_EXPAND;
            this.minimumWidth = this.MinimumSize.Width;
            // Any reason other than these three leaves the placeholder label text.
            switch (reason)
            {
                case RALMETIXClient.SynchronizationReason.ModelChanges:
                    lblMessage.Text = "The database has to be updated due to domain model changes.";
                    break;
                case RALMETIXClient.SynchronizationReason.LegacyMigration:
                    lblMessage.Text = "The database has to be migrated from a 2.x Zenranix version. There may be more changes after updating has completed.";
                    break;
                case RALMETIXClient.SynchronizationReason.Migration:
                    lblMessage.Text = "The database has to be migrated to this Zenranix version. There may be more changes after updating has completed.";
                    break;
                default:
                    break;
            }
            // Uses the count the caller passed rather than counting the list; for example, 12
            // gives "Database commands (12)".
            grpCommands.Text += " (" + numberOfCommands + ")";
            txtDdlCommands.Lines = this.ddlCommands;
        }

        /// <summary>
        /// Raises the OnPaint event.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event data</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The icon panel is hidden and only marks where the information icon is painted on the
            // form.
            e.Graphics.DrawIcon(SystemIcons.Information, this.pnlIcon.Bounds);
        }

        private void btnDetails_Click(object sender, EventArgs e)
        {
            this.showDetails = !this.showDetails;

            if (this.showDetails)
            {
                MaximizeBox = true;
                // Stops the form from being shrunk below the panel's first size while details are
                // shown.
                this.MinimumSize = new Size(this.minimumWidth, this.collapsedHeight + INITIAL_EXPAND);
                this.grpCommands.Visible = true;
                this.Height = this.expandedHeight;
                this.btnDetails.Text = "Details <<";
                // Anchoring on all four sides lets the panel grow with the form, but only while it
                // is expanded.
                this.grpCommands.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                // If the expanded form runs past the bottom of its screen's working area, it moves
                // up by the overflow; for example, Top 600, Height 513 and bottom 1040 move it up
                // 73 pixels.
                int screenBottom = Screen.GetWorkingArea(this).Bottom;
                if (this.Top + this.Height > screenBottom)
                {
                    this.Top -= (this.Top + this.Height - screenBottom);
                }

            }
            else
            {
                if (this.WindowState != FormWindowState.Maximized)
                {
                    MaximizeBox = false;
                }

                // The bottom anchor is dropped before shrinking, so the panel keeps its size
                // instead of being squeezed along with the form.
                this.grpCommands.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                // Saves the current height so the next expand reopens at the user's last size.
                this.expandedHeight = this.Height;
                // The minimum must drop before Height is set, or the collapsed height would be
                // clamped to the expanded minimum.
                this.MinimumSize = new Size(this.minimumWidth, this.collapsedHeight);
                this.grpCommands.Visible = false;
                this.Height = this.collapsedHeight;
                this.btnDetails.Text = "Details >>";

            }
        }

        private void btnSaveToFile_Click(object sender, EventArgs e)
        {
            if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Writes the stored commands, each with its added newline, so the file matches the
                // list that is shown.
                System.IO.File.WriteAllLines(this.saveFileDialog.FileName, this.ddlCommands);
            }
        }

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            ClipboardUtil.SetDataObject(this.txtDdlCommands.Text, false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the form collapsed: the command group is hidden below the 100-pixel client area,
        /// and the Yes and No results on the two main buttons close the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.btnSynchronizeDatabase = new Button();
            this.btnContinueWithoutSynchronizing = new Button();
            this.pnlIcon = new Panel();
            this.btnDetails = new Button();
            this.btnCopyToClipboard = new Button();
            this.btnSaveToFile = new Button();
            this.txtDdlCommands = new RALMETIXTextBox();
            this.saveFileDialog = new SaveFileDialog();
            this.grpCommands = new GroupBox();
            this.grpCommands.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(50, 21);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(487, 43);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.Text = "[Message]";
            // 
            // btnSynchronizeDatabase
            // 
            this.btnSynchronizeDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSynchronizeDatabase.DialogResult = DialogResult.Yes;
            this.btnSynchronizeDatabase.Location = new Point(142, 67);
            this.btnSynchronizeDatabase.Name = "btnSynchronizeDatabase";
            this.btnSynchronizeDatabase.Size = new Size(128, 23);
            this.btnSynchronizeDatabase.TabIndex = 2;
            this.btnSynchronizeDatabase.Text = "Synchronize database";
            this.btnSynchronizeDatabase.UseVisualStyleBackColor = true;
            // 
            // btnContinueWithoutSynchronizing
            // 
            this.btnContinueWithoutSynchronizing.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnContinueWithoutSynchronizing.DialogResult = DialogResult.No;
            this.btnContinueWithoutSynchronizing.Location = new Point(410, 67);
            this.btnContinueWithoutSynchronizing.Name = "btnContinueWithoutSynchronizing";
            this.btnContinueWithoutSynchronizing.Size = new Size(128, 23);
            this.btnContinueWithoutSynchronizing.TabIndex = 4;
            this.btnContinueWithoutSynchronizing.Text = "Cancel";
            this.btnContinueWithoutSynchronizing.UseVisualStyleBackColor = true;
            // 
            // pnlIcon
            // 
            this.pnlIcon.Location = new Point(12, 12);
            this.pnlIcon.Name = "pnlIcon";
            this.pnlIcon.Size = new Size(32, 32);
            this.pnlIcon.TabIndex = 0;
            this.pnlIcon.Visible = false;
            // 
            // btnDetails
            // 
            this.btnDetails.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDetails.Location = new Point(276, 67);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new Size(128, 23);
            this.btnDetails.TabIndex = 3;
            this.btnDetails.Text = "Details >>";
            this.btnDetails.UseVisualStyleBackColor = true;
            this.btnDetails.Click += new EventHandler(this.btnDetails_Click);
            // 
            // btnCopyToClipboard
            // 
            this.btnCopyToClipboard.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCopyToClipboard.Location = new Point(314, 329);
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.Size = new Size(100, 23);
            this.btnCopyToClipboard.TabIndex = 10;
            this.btnCopyToClipboard.Text = "Copy to clipboard";
            this.btnCopyToClipboard.UseVisualStyleBackColor = true;
            this.btnCopyToClipboard.Click += new EventHandler(this.btnCopyToClipboard_Click);
            // 
            // btnSaveToFile
            // 
            this.btnSaveToFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSaveToFile.Location = new Point(420, 329);
            this.btnSaveToFile.Name = "btnSaveToFile";
            this.btnSaveToFile.Size = new Size(100, 23);
            this.btnSaveToFile.TabIndex = 9;
            this.btnSaveToFile.Text = "Save to file...";
            this.btnSaveToFile.UseVisualStyleBackColor = true;
            this.btnSaveToFile.Click += new EventHandler(this.btnSaveToFile_Click);
            // 
            // txtDdlCommands
            // 
            this.txtDdlCommands.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDdlCommands.BackColor = SystemColors.Window;
            this.txtDdlCommands.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtDdlCommands.Location = new Point(8, 21);
            this.txtDdlCommands.Margin = new Padding(5);
            this.txtDdlCommands.Multiline = true;
            this.txtDdlCommands.Name = "txtDdlCommands";
            this.txtDdlCommands.ReadOnly = true;
            this.txtDdlCommands.ScrollBars = ScrollBars.Both;
            this.txtDdlCommands.Size = new Size(510, 300);
            this.txtDdlCommands.TabIndex = 7;
            this.txtDdlCommands.WordWrap = false;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "sql";
            this.saveFileDialog.FileName = "ddl_commands.sql";
            this.saveFileDialog.Filter = "SQL files (*.sql)|*.sql|All files (*.*)|*.*";
            this.saveFileDialog.Title = "Save DDL Commands";
            // 
            // grpCommands
            // 
            this.grpCommands.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.grpCommands.Controls.Add(this.btnCopyToClipboard);
            this.grpCommands.Controls.Add(this.btnSaveToFile);
            this.grpCommands.Controls.Add(this.txtDdlCommands);
            this.grpCommands.Location = new Point(12, 108);
            this.grpCommands.Name = "grpCommands";
            this.grpCommands.Size = new Size(526, 358);
            this.grpCommands.TabIndex = 10;
            this.grpCommands.TabStop = false;
            this.grpCommands.Text = "Database commands";
            this.grpCommands.Visible = false;
            // 
            // SyncDbDialog
            // 
            this.AcceptButton = this.btnSynchronizeDatabase;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnContinueWithoutSynchronizing;
            this.ClientSize = new Size(549, 100);
            this.Controls.Add(this.grpCommands);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.pnlIcon);
            this.Controls.Add(this.btnContinueWithoutSynchronizing);
            this.Controls.Add(this.btnSynchronizeDatabase);
            this.Controls.Add(this.lblMessage);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(565, 138);
            this.Name = "SyncDbDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Information";
            this.grpCommands.ResumeLayout(false);
            this.grpCommands.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
