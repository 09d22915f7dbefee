// Stand-in for the outside framework's form framework: a form spec is shown as a modal WinForms
// dialog of group boxes, check boxes and grids whose rows follow their sources.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zenranix.Modeler.Utility.Grids;
using Zenranix.Modeler.Utility.UIFramework.Forms;

namespace Zenranix.Modeler.Utility.UIFramework.Forms
{
	public interface IUIFrameworkForm
	{
		void RebuildContents();
	}
}

namespace Zenranix.Modeler.Utility.Grids
{
	public class GridConfig<T>
	{
		internal readonly List<Tuple<string, int, Func<T, string>>> Columns = new List<Tuple<string, int, Func<T, string>>>();

		public event Action<List<T>> SelectionChanged;

		public void AddTextColumn(string header, int width, Func<T, string> value)
		{
			Columns.Add(Tuple.Create(header, width, value));
		}

		internal void RaiseSelectionChanged(List<T> selection)
		{
			if (SelectionChanged != null)
				SelectionChanged(selection);
		}
	}
}

namespace Zenranix.Modeler.Utility.Forms
{
	public abstract class DefaultFormSpec
	{
		public abstract string Title { get; }

		public abstract void CollectControls(IGroup grp, IUIFrameworkForm uiForm);
	}

	public interface IGroup
	{
		IGroup AddGroupBox(string caption);
		CheckBoxField AddCheckBox(string caption);
		GridField<T> AddGrid<T>(string label, Func<IEnumerable<T>> rows, Action<GridConfig<T>> init, int height);
	}

	public static class FormSpecUtil
	{
		public static DialogResult ShowDialog(DefaultFormSpec spec)
		{
			using (var form = new SpecForm(spec))
			{
				return form.ShowDialog();
			}
		}
	}

	public class CheckBoxField
	{
		readonly CheckBox checkBox;
		Func<bool> getter = () => false;
		Action<bool> setter = v => { };
		bool refreshing;

		internal CheckBoxField(CheckBox checkBox, IUIFrameworkForm form)
		{
			this.checkBox = checkBox;
			checkBox.CheckedChanged += (s, e) =>
			{
				if (refreshing)
					return;
				setter(checkBox.Checked);
				form.RebuildContents();
			};
		}

		public CheckBoxField Get(Func<bool> getter)
		{
			this.getter = getter;
			Refresh();
			return this;
		}

		public CheckBoxField Set(Action<bool> setter)
		{
			this.setter = setter;
			return this;
		}

		internal void Refresh()
		{
			refreshing = true;
			checkBox.Checked = getter();
			refreshing = false;
		}
	}

	public class GridField<T>
	{
		readonly DataGridView grid;
		readonly Func<IEnumerable<T>> rows;
		readonly GridConfig<T> config = new GridConfig<T>();
		bool refreshing;

		internal GridField(DataGridView grid, Func<IEnumerable<T>> rows, Action<GridConfig<T>> init)
		{
			this.grid = grid;
			this.rows = rows;
			init(config);
			foreach (var column in config.Columns)
			{
				int i = grid.Columns.Add(column.Item1, column.Item1);
				grid.Columns[i].MinimumWidth = column.Item2;
				grid.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			}
			grid.SelectionChanged += (s, e) =>
			{
				if (!refreshing)
					config.RaiseSelectionChanged(Selection());
			};
			Refresh();
		}

		public GridField<T> Focused(bool focused)
		{
			if (focused)
				grid.FindForm().Shown += (s, e) => grid.Focus();
			return this;
		}

		List<T> Selection()
		{
			return grid.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).Select(r => (T)r.Tag).ToList();
		}

		/// <summary>
		/// Rows are rebuilt only when the source changed, so a refresh from within a selection
		/// change leaves the grid that raised it alone.
		/// </summary>
		internal void Refresh()
		{
			var items = rows().ToList();
			if (items.SequenceEqual(grid.Rows.Cast<DataGridViewRow>().Select(r => (T)r.Tag)))
				return;
			refreshing = true;
			var selected = Selection();
			grid.ClearSelection();
			grid.Rows.Clear();
			foreach (T item in items)
			{
				int i = grid.Rows.Add(config.Columns.Select(c => (object)c.Item3(item)).ToArray());
				grid.Rows[i].Tag = item;
			}
			grid.ClearSelection();
			foreach (DataGridViewRow row in grid.Rows)
				row.Selected = selected.Contains((T)row.Tag);
			refreshing = false;
		}
	}

	class SpecForm : Form, IUIFrameworkForm
	{
		readonly List<Action> refreshers = new List<Action>();

		public SpecForm(DefaultFormSpec spec)
		{
			Text = spec.Title;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(540, 640);
			var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
			Controls.Add(panel);
			spec.CollectControls(new Group(panel, this, refreshers), this);
		}

		public void RebuildContents()
		{
			refreshers.ForEach(refresh => refresh());
		}
	}

	class Group : IGroup
	{
		readonly FlowLayoutPanel panel;
		readonly IUIFrameworkForm form;
		readonly List<Action> refreshers;

		public Group(FlowLayoutPanel panel, IUIFrameworkForm form, List<Action> refreshers)
		{
			this.panel = panel;
			this.form = form;
			this.refreshers = refreshers;
			panel.FlowDirection = FlowDirection.TopDown;
			panel.WrapContents = false;
		}

		public IGroup AddGroupBox(string caption)
		{
			var box = new GroupBox { Text = caption, AutoSize = true, Padding = new Padding(6) };
			var groupPanel = new FlowLayoutPanel { Location = box.DisplayRectangle.Location, AutoSize = true };
			box.Controls.Add(groupPanel);
			panel.Controls.Add(box);
			return new Group(groupPanel, form, refreshers);
		}

		public CheckBoxField AddCheckBox(string caption)
		{
			var checkBox = new CheckBox { Text = caption, AutoSize = true };
			panel.Controls.Add(checkBox);
			var field = new CheckBoxField(checkBox, form);
			refreshers.Add(field.Refresh);
			return field;
		}

		public GridField<T> AddGrid<T>(string label, Func<IEnumerable<T>> rows, Action<GridConfig<T>> init, int height)
		{
			panel.Controls.Add(new Label { Text = label, AutoSize = true });
			var grid = new DataGridView { Width = 500, Height = height, ReadOnly = true, RowHeadersVisible = false,
				AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
			panel.Controls.Add(grid);
			var field = new GridField<T>(grid, rows, init);
			refreshers.Add(field.Refresh);
			return field;
		}
	}
}
