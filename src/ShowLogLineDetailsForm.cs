/*
 * Builds a read-only dialog for one log line, adding a caption and a text box row per field to a
 * two-column table.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Shows every field of a log line, read-only; the message and the cause keep their lines.
	/// </summary>
	public class ShowLogLineDetailsForm : Form
	{
		private TableLayoutPanel tblFields;
		private Button btnClose;

		public ShowLogLineDetailsForm(LogLine logLine)
		{
			InitializeComponent();
			AddField("Time:", logLine.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff"), false);
			AddField("Level:", logLine.Level.ToString(), false);
			AddField("Node:", logLine.Node, false);
			AddField("Message:", TextUtil.FixNewLines(logLine.Message), true);
			AddField("Cause:", TextUtil.FixNewLines(logLine.Cause), true);
		}

		void AddField(string caption, string value, bool multiline)
		{
			// Multiline rows take 50 percent each, so Message and Cause split the height left
			// after the auto-sized rows.
			tblFields.RowStyles.Add(multiline ? new RowStyle(SizeType.Percent, 50F) : new RowStyle(SizeType.AutoSize));
			// The table fills cells left to right, so each caption lands in the first column and
			// its text box in the second.
			tblFields.Controls.Add(new Label { Text = caption, AutoSize = true, Margin = new Padding(3, 6, 3, 3) });
			// The name comes from the caption, so "Message:" gives txtMessage.
			tblFields.Controls.Add(new RALMETIXTextBox {
				Name = "txt" + caption.TrimEnd(':'),
				Text = value,
				ReadOnly = true,
				BackColor = SystemColors.Window,
				Multiline = multiline,
				ScrollBars = multiline ? ScrollBars.Both : ScrollBars.None,
				WordWrap = false,
				Dock = DockStyle.Fill
			});
		}

		private void InitializeComponent()
		{
			this.tblFields = new TableLayoutPanel();
			this.btnClose = new Button();
			this.SuspendLayout();
			// 
			// tblFields
			// 
			this.tblFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tblFields.ColumnCount = 2;
			this.tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tblFields.Location = new Point(12, 12);
			this.tblFields.Name = "tblFields";
			this.tblFields.Size = new Size(600, 380);
			this.tblFields.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnClose.DialogResult = DialogResult.OK;
			this.btnClose.Location = new Point(537, 400);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// ShowLogLineDetailsForm
			// 
			this.AcceptButton = this.btnClose;
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(624, 435);
			this.Controls.Add(this.tblFields);
			this.Controls.Add(this.btnClose);
			this.MinimizeBox = false;
			this.Name = "ShowLogLineDetailsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Log line details";
			this.ResumeLayout(false);
		}
	}
}
