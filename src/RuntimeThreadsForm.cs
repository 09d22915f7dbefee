/*
 * Shows a thread dump from a server response as two grids: thread names and the stack trace of the
 * selected thread. The constructor turns each array-valued property of the feedback object into a
 * thread with its frames, and other properties are dropped. The grids read the fields through
 * delegates, and a selection change updates stackTrace and rebuilds the form.
 */
using System;
using System.Collections.Generic;
using Zenranix.Modeler.Utility.Forms;
using Zenranix.Modeler.Utility.Grids;
using Zenranix.Modeler.Utility.UIFramework.Forms;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Zenranix.RALMETIX
{
	public class RuntimeThreadsForm : DefaultFormSpec 
	{
		class ThreadInfo
		{
			public ThreadInfo(string name, IEnumerable<string> stacktrace)
			{
				Name = name;
				Stacktrace = stacktrace.ToArray();
			}
			public string Name { get; private set; }
			public string[] Stacktrace { get; private set; }
		}		
	
		readonly List<ThreadInfo> threads;
		/// <summary>
		/// Frames shown in the lower grid; empty unless exactly one thread is selected.
		/// </summary>
		string[] stackTrace = new string[0];
		
		bool showInactiveThreads = false;
		
		public RuntimeThreadsForm(JObject feedback)
		{
			threads = new List<ThreadInfo>();

			foreach (var jProperty in feedback.Children().OfType<JProperty>())
			{
				var jArray = jProperty.Value as JArray;
				if (jArray != null)
					threads.Add(new ThreadInfo(jProperty.Name, jArray.Values<string>()));
			}
		}

		public override string Title
		{
			get
			{
				return "Runtime threads";
			}
		}

		public override void CollectControls(IGroup grp, IUIFrameworkForm uiForm)
		{
			var threadsGroup = grp.AddGroupBox("Threads");

			threadsGroup.AddCheckBox("Show inactive threads (wait/park)")
			            .Get(() => showInactiveThreads)
			            .Set(v => showInactiveThreads = v);

			// The delegate filters on each call, not once here.
			threadsGroup
				.AddGrid("Threads", 
			            	() => showInactiveThreads ? threads : threads.Where(Active), 
				         config => InitThreadsGrid(config, uiForm), 
				         250)
				.Focused(true);

			var stackGroup = grp.AddGroupBox("Stacktrace");

			stackGroup.AddGrid("Stack trace", () => stackTrace, InitStacktraceGrid, 250);
		}

		/// <summary>
		/// A thread is inactive when its top frame is a native park or wait call, and an empty
		/// stack counts as active.
		/// </summary>
		bool Active(ThreadInfo info)
		{
			var firstMethod = info.Stacktrace.FirstOrDefault();
			return firstMethod == null 
				|| (firstMethod != "sun.misc.Unsafe.park(Native Method)" 
				&& firstMethod != "java.lang.Object.wait(Native Method)"); 
		}
		
		void InitStacktraceGrid(GridConfig<string> config)
		{
			config.AddTextColumn("Method", 100, t => t);
		}

		void InitThreadsGrid(GridConfig<ThreadInfo> config, IUIFrameworkForm form)
		{
			config.AddTextColumn("Name", 100, t => t.Name);
			config.SelectionChanged += infos => SelectionChanged(infos, form);
		}

		void SelectionChanged(List<ThreadInfo> threadInfos, IUIFrameworkForm form)
		{
			// No selected rows, or several, clear the stack grid.
			stackTrace = threadInfos.Count == 1 ? threadInfos[0].Stacktrace : new string[0];
			form.RebuildContents();
		}
	}
}
