/*
 * Shows log lines in a read-only grid. Any thread can pass a LogLine to AppendLogLine, which only
 * queues it under a lock. A 500 ms timer, started by Init, drains that queue into grid rows on the
 * control's own thread. Each row keeps its LogLine in Tag, and the context menu and double-click
 * handlers read it to show or copy details. Separator rows added by AddSeparator have no Tag, so
 * those handlers skip them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Zenranix.RALMETIX.Properties;

namespace Zenranix.RALMETIX
{
	public partial class RALMETIXLoggingControl : UserControl
	{
		private static readonly Image noCauseIcon = Resources.blank;
		private static readonly Image causeIcon = Resources.cause;
		private static readonly Image traceIcon = Resources.blank;
		private static readonly Image debugIcon = Resources.blank;
		private static readonly Image infoIcon = Resources.blank;
		private static readonly Image warningIcon = Resources.warning;
		private static readonly Image errorIcon = Resources.error;
		private static readonly Image criticalIcon = Resources.critical;

		/// <summary>
		/// Trimming runs before each add while RowCount is above this value. With 1001 rows, one is
		/// removed and the new row brings the count back to 1001, so the grid holds at most
		/// MAX_ROW_COUNT + 1 rows.
		/// </summary>
		private const int MAX_ROW_COUNT = 1000;

		private readonly Queue<LogLine> logQueue = new Queue<LogLine>();

		public RALMETIXLoggingControl()
		{
			InitializeComponent();
			EnableScrolling = true;
		}

		/// <summary>
		/// Until this is called the timer never ticks, so appended lines pile up in the queue and
		/// nothing is shown.
		/// </summary>
		public void Init()
		{
			logTimer.Start();
		}

		public void Clear()
		{
			grdMessages.RowCount = 0;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EnableScrolling { get; set; }

		/// <summary>
		/// Can be called from any thread; this lock pairs with the one held in FlushLogQueue while
		/// the queue is drained.
		/// </summary>
		public void AppendLogLine(LogLine line)
		{
			lock (logQueue) {
				logQueue.Enqueue(line);
			}
		}

		void logTimer_Tick(object sender, EventArgs e)
		{
			if (logQueue.Count == 0)
				return; //Nothing changed (have to look for 1 item; flushing cost is high)
			grdMessages.SuspendLayout();
			FlushLogQueue();
			grdMessages.ResumeLayout();
		}

		void FlushLogQueue()
		{
			int i;
			lock (logQueue) {
				i = 0;
				while (logQueue.Count > 0) {
					LogLine line = logQueue.Dequeue();
					// Removing row 0 shifts the indexes of the remaining rows, so the index is
					// taken from Rows.Add only after trimming and stays valid for the scroll
					// below.
					while (grdMessages.RowCount > MAX_ROW_COUNT) {
						grdMessages.Rows.RemoveAt(0);
					}
					i = grdMessages.Rows.Add();
					DataGridViewRow row = grdMessages.Rows[i];
					row.SetValues(
						GetIcon(line.Level),
						string.IsNullOrEmpty(line.Cause) ? noCauseIcon : causeIcon,
						line.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                        line.Node,
                        TextUtil.FirstLineEllipsis(line.Message)
                    );
					SetRowColors(row, line);
					row.Tag = line;
				}
				// Scrolls so that the last row added in this flush becomes the first visible row.
				if (EnableScrolling) {
					try {
						grdMessages.FirstDisplayedScrollingRowIndex = i;
					} catch (InvalidOperationException)
					{
						//Happens when all items are removed. No idea how to automatically fix.
						//Setting FirstDisplayedScrollingRowIndex = 0 then setting it to negative
						//value triggers the exception even earlier.
					}
				}
			}
		}

		/// <summary>
		/// A level not listed in the switch keeps the row's default colors.
		/// </summary>
		void SetRowColors(DataGridViewRow row, LogLine line)
		{
			switch (line.Level) {
				case LogLevel.Trace:
				case LogLevel.Debug:
				case LogLevel.Info:
					row.DefaultCellStyle.ForeColor = Color.Black;
					break;
				case LogLevel.Warning:
					row.DefaultCellStyle.ForeColor = Color.DarkOrange;
					break;
				case LogLevel.Error:
					row.DefaultCellStyle.ForeColor = Color.Red;
					break;
				case LogLevel.Critical:
					row.DefaultCellStyle.ForeColor = Color.White;
					row.DefaultCellStyle.BackColor = Color.Red;
					break;
			}
		}

		/// <summary>
		/// Returns null for a level not listed in the switch, which leaves the image cell empty.
		/// </summary>
		static Image GetIcon(LogLevel level)
		{
			switch (level) {
				case LogLevel.Trace:
					return traceIcon;
				case LogLevel.Debug:
					return debugIcon;
				case LogLevel.Info:
					return infoIcon;
				case LogLevel.Warning:
					return warningIcon;
				case LogLevel.Error:
					return errorIcon;
				case LogLevel.Critical:
					return criticalIcon;
			}
			return null;
		}

		void grdMessages_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			// Only rows that hold a LogLine get the menu. The clicked row is selected first so
			// that the menu handlers can read SelectedRows[0].
			var hti = grdMessages.HitTest(e.X, e.Y);
			if (hti.RowIndex >= 0 && hti.RowIndex < grdMessages.RowCount) {
				var row = grdMessages.Rows[hti.RowIndex];
				if (row.Tag == null)
					return;
				grdMessages.SuspendLayout();
				grdMessages.ClearSelection();
				row.Selected = true;
				grdMessages.ResumeLayout();
				contextMenu.Show(grdMessages, e.X, e.Y);
			}
		}

		void mnuViewDetails_Click(object sender, EventArgs e)
		{
			// Relies on grdMessages_MouseDown having selected the right-clicked row before the
			// menu opened.
			var row = grdMessages.SelectedRows[0];
			using(var form = new ShowLogLineDetailsForm((LogLine)row.Tag))
			{
				form.ShowDialog();
			}
		}

		void mnuCopyDetails_Click(object sender, EventArgs e)
		{
			var row = grdMessages.SelectedRows[0];
			((LogLine)row.Tag).CopyDetailsToClipboard();
		}

		void grdMessages_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// Double-clicking a header cell arrives with RowIndex -1 and is ignored here.
			if (e.RowIndex < 0 || e.RowIndex >= grdMessages.RowCount)
				return;
			var logline = (LogLine)grdMessages.Rows[e.RowIndex].Tag;
			if (logline == null)
				return;
			using (var form = new ShowLogLineDetailsForm(logline)) { form.ShowDialog(); }
		}

		public void AddSeparator()
		{
			// On an empty grid no separator is added, so the grid never starts with one.
			if (grdMessages.Rows.Count == 0)
				return;
			int i = grdMessages.Rows.Add();
			var row = grdMessages.Rows[i];
			row.SetValues(noCauseIcon, noCauseIcon, "", "", "");
			row.DefaultCellStyle.ForeColor = Color.White;
			row.DefaultCellStyle.BackColor = Color.Gray;
		}
	}
}
