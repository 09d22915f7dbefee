/*
 * Test fixture that starts RuntimeStandIn.exe under mono on a chosen loopback port with a fixed
 * password, writes its model into model/model.json under a fresh temporary base path, and connects
 * a RALMETIXClient to it. The constructor blocks until the process answers a ping, and Dispose
 * kills a still-running process and deletes the base path. Static helpers poll conditions while
 * pumping the message loop and search control trees. Test parallelisation is turned off for the
 * whole assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenranix.RALMETIX;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenranix.RALMETIX.Tests
{
	/// <summary>
	/// Runs the runtime stand-in on a free loopback port with a base path of its own, whose model
	/// is the given JSON.
	/// </summary>
	sealed class StandInRuntime : IDisposable
	{
		public const string Password = "secret";
		/// <summary>
		/// A new GUID per instance gives each runtime its own directory.
		/// </summary>
		public readonly string BasePath = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
		public readonly int Port = FreePort();
		public readonly RALMETIXClient Client;
		readonly Process process;

		public StandInRuntime(string model = "{\"entities\": {\"Sales.Customer\": [\"Name\"]}}")
		{
			Directory.CreateDirectory(Path.Combine(BasePath, "model"));
			File.WriteAllText(Path.Combine(BasePath, "model", "model.json"), model);
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RuntimeStandIn.exe");
			process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " " + Password) { UseShellExecute = false, RedirectStandardOutput = true });
			Client = new RALMETIXClient("http://127.0.0.1:" + Port, Password);
			// Pings with a 500 ms timeout, retrying for up to 10 s.
			Assert.True(Wait(() => Client.Ping(500), 10000), "the stand-in did not answer");
		}

		public StartupInfo StartupInfo(StartupMode mode = StartupMode.Development)
		{
			// Only the base path and mode vary; the other arguments are the same for every test.
			return new StartupInfo("/opt/runtime", 8080, null, BasePath) { StartupMode = mode };
		}

		public bool HasExited
		{
			// Reading this blocks for up to 5 s and yields false if the process is still running
			// then.
			get { return process.WaitForExit(5000); }
		}

		public void Dispose()
		{
			if (!process.HasExited)
				process.Kill();
			Directory.Delete(BasePath, true);
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick a free port; the listener is stopped so the process can
			// bind it.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Pumps the message loop of this thread until the condition holds or the time is up.
		/// </summary>
		public static bool Wait(Func<bool> condition, int milliseconds = 5000)
		{
			var watch = Stopwatch.StartNew();
			// A condition that already holds returns true at once; otherwise it is rechecked about
			// every 20 ms, and false comes back once more than the limit has elapsed.
			while (!condition())
			{
				if (watch.ElapsedMilliseconds > milliseconds)
					return false;
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		public static T Find<T>(Control parent, string name = null) where T : Control
		{
			// Returns the first control of type T in pre-order whose name matches, any name when
			// name is null, or null if none does.
			return All(parent).OfType<T>().FirstOrDefault(c => name == null || c.Name == name);
		}

		public static IEnumerable<Control> All(Control parent)
		{
			// Recursively lists every descendant, each before its own children; the parent itself
			// is excluded.
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}
	}
}
