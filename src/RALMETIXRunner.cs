/*
 * Starts the server as a windowless JVM process and waits until it answers a ping. Start creates
 * the process, pipes its output into a log file and polls in EnsureStarted. The shared javaProcess
 * field is cleared by the Exited handler, which makes IsRunning false. Failures throw an exception
 * chosen by exit code, and a cancel kills the process and returns null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Zenranix.RALMETIX
{
	public class RALMETIXRunner
	{
		#region Error codes with special meaning
		/// <summary>
		/// EnsureStarted maps 2 to PortInUseException and 4 to InvalidJdkException; 3 and any other
		/// code give UnableToStartServerException with the log text.
		/// </summary>
		const int EXIT_CODE_ADMIN_PORT_IN_USE = 2;
		const int EXIT_CODE_RUNTIME_PORT_IN_USE = 3;
		const int EXIT_CODE_INVALID_JDK_VERSION = 4;
		#endregion
		
		#region Constants
		/// <summary>
		/// Checked only at the top of each polling pass, so a pass already running finishes first.
		/// </summary>
		const int FELIX_START_TIMEOUT = 100000; // 100 seconds
		#endregion

		#region Instance variables
		Process javaProcess;
		/// <summary>
		/// Stays -1 until an exit is seen; both the Exited handler and EnsureStarted write it.
		/// </summary>
		int lastExitCode;
		#endregion
		
		#region Events
		public event Action ServerProcessExited;
		#endregion

		#region Constructor
		public RALMETIXRunner()
        {
			javaProcess = null;
			lastExitCode = -1;
        }
		#endregion

		#region Public Methods
		public bool IsRunning
		{
			get { return javaProcess != null; }
		}

		/// <summary>
		/// Returns null only on cancel, because EnsureStarted throws on exit or timeout. A
		/// ServerPort of 8090 gives a client for loopback port 8090.
		/// </summary>
		public RALMETIXClient Start(RALMETIXConfig ralmetixConfig, Func<bool> shouldCancel)
		{
			RALMETIXClient newClient = new RALMETIXClient("http://127.0.0.1:" + ralmetixConfig.ServerPort + "/", ralmetixConfig.ServerPassword);
			string logFileLocation = Path.Combine(ralmetixConfig.RALMETIXLogDir, "ralmetix_log.txt");
			StartRALMETIXServer(ralmetixConfig, logFileLocation);
			if (!EnsureStarted(javaProcess, logFileLocation, ralmetixConfig.ServerPort, newClient, shouldCancel))
			{
				ForceQuit();
				return null;
			}
			else
			{
				return newClient;
			}
		}
		#endregion
		
		#region Private routines
		void StartRALMETIXServer(RALMETIXConfig ralmetixConfig, string logFileLocation)
		{
			javaProcess = CreateJavaProcess(ralmetixConfig);
			StreamWriter logWriter = SetLogWriter(javaProcess, logFileLocation);

			// Wired before Start, so even an immediate exit records its code, closes the log and
			// clears javaProcess.
			javaProcess.Exited += (s, e) => 
			{
				javaProcess_Exited(logWriter);
			};

			try
			{
				javaProcess.Start();
				javaProcess.BeginOutputReadLine();
				javaProcess.BeginErrorReadLine();
			}
			catch
			{
				// Clearing the field keeps IsRunning false, and the original exception then
				// reaches Start's caller.
				CloseLogWriter(logWriter);
				// an error occured starting the Process
				javaProcess = null;
				throw;
			}
		}		
		
		
		void javaProcess_Exited(StreamWriter logWriter)
		{
			try
			{
				try { lastExitCode = javaProcess.ExitCode; } catch {}
				CloseLogWriter(logWriter);
				// Cleared before ServerProcessExited is raised, so subscribers already see
				// IsRunning as false.
				javaProcess = null;
				if (ServerProcessExited != null)
					ServerProcessExited();
			}
			catch{}
		}		

		static void CloseLogWriter(StreamWriter logWriter) 
		{
			try
			{
				logWriter.Close();
				logWriter.Dispose();
			}
			catch{}
		}
		
		/// <summary>
		/// Errors, such as a null field or an already-exited process, are swallowed.
		/// </summary>
		public void ForceQuit()
		{
			try{ javaProcess.Kill(); }
			catch {}
		}

		private static Process CreateJavaProcess(RALMETIXConfig ralmetixConfig)
		{
			Process process = new Process() 
			{ 
				StartInfo = 
				{
					FileName = ralmetixConfig.JvmExePath,
					WorkingDirectory = ralmetixConfig.BaseDir,
					Arguments = string.Format("{0} -cp \"{1}/felix/bin/felix.jar;{1}/lib/com.zenranix.xml-apis-1.4.1.jar\" org.apache.felix.main.Main",
						ralmetixConfig.JvmArguments, ralmetixConfig.RuntimeDir),
					CreateNoWindow = true,
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true
				},
				EnableRaisingEvents = true
			};
			process.StartInfo.EnvironmentVariables["RALMETIX_ADMIN_PORT"] = ralmetixConfig.ServerPort.ToString();
			process.StartInfo.EnvironmentVariables["RALMETIX_ADMIN_PASS"] = ralmetixConfig.ServerPassword;
			// Parent of the system directory, so C:\Windows\System32 gives C:\Windows.
			process.StartInfo.EnvironmentVariables["SystemRoot"] = new DirectoryInfo(Environment.SystemDirectory).Parent.FullName;
			if (ralmetixConfig.ServerPortPublic)
			{
				process.StartInfo.EnvironmentVariables["RALMETIX_ADMIN_LISTEN_ADDRESSES"] = "*";
			}
			return process;
		}

		private static StreamWriter SetLogWriter(Process process, string logFileLocation)
		{
			// Overwrites any earlier log. AutoFlush puts each line on disk at once, so the file
			// already holds it when an exception reads it.
			StreamWriter logWriter = new StreamWriter(logFileLocation, false);
			logWriter.AutoFlush = true;
			process.OutputDataReceived += (s, e) => { try { logWriter.WriteLine(e.Data); } catch { }};
			process.ErrorDataReceived += (s, e) => { try { logWriter.WriteLine(e.Data); } catch { }};
			return logWriter;
		}

		/// <summary>
		/// Process exit is checked before shouldCancel, so a dead process throws even when a cancel
		/// is pending.
		/// </summary>
		bool EnsureStarted(Process _javaProcess, string logFileLocation, int serverPort, RALMETIXClient client, Func<bool> shouldCancel)
		{
			bool succesfullyStarted = false;
			bool startedCancelled = false;
			DateTime pingStart = DateTime.Now;

			while (!succesfullyStarted && (DateTime.Now - pingStart).TotalMilliseconds < FELIX_START_TIMEOUT)
			{
				bool isRunning = IsProcessRunning(_javaProcess);
				if (!isRunning)
				{
					// Read here too, because the Exited handler that stores lastExitCode may not have
					// run yet.
					try { lastExitCode = _javaProcess.ExitCode; } catch {}
					switch (lastExitCode)
					{
						case EXIT_CODE_ADMIN_PORT_IN_USE:
							throw new PortInUseException(serverPort);
						case EXIT_CODE_INVALID_JDK_VERSION:
							throw new InvalidJdkException();
						case EXIT_CODE_RUNTIME_PORT_IN_USE:
						default:
							throw new UnableToStartServerException(File.ReadAllText(logFileLocation));
					}
				}
				if (shouldCancel())
				{
					startedCancelled = true;
					break;
				}
				if (client.Ping(5000))
				{
					succesfullyStarted = true;
				}
				else
				{
					System.Threading.Thread.Sleep(100);
				}
			}

			// On timeout KillFelixAndShowLog always throws, so false is returned only after a
			// cancel.
			if (!succesfullyStarted && !startedCancelled)
			{
				KillFelixAndShowLog(logFileLocation);
			}

			return succesfullyStarted;
		}		

		void KillFelixAndShowLog(string logFileLocation)
		{
			javaProcess.Kill();
			javaProcess.WaitForExit();
			throw new UnableToStartServerException(File.ReadAllText(logFileLocation));
		}
		
		/// <summary>
		/// Returns false after maxTimeout ms of 100 ms polls without killing anything; the default
		/// 5000 allows about 50 checks.
		/// </summary>
		public bool EnsureStopped(int maxTimeout = 5000)
		{
			DateTime timeoutStart = DateTime.Now;
			bool done = false;
			while (!done)
			{
				if ((DateTime.Now - timeoutStart).TotalMilliseconds > maxTimeout)
				{
					break;
				}
				bool isRunning = IsProcessRunning(javaProcess);
				if (isRunning)
				{
					System.Threading.Thread.Sleep(100);
				}
				else
				{
					done = true;
				}
			}
			return done;
		}
		
		static bool IsProcessRunning(Process process)
		{
			if (process == null)
			{
				return false;
			}

			bool isRunning = true;
			try
			{
				// If HasExited throws, the process is reported as running.
				isRunning = !process.HasExited;
			}
			catch{}
			return isRunning;
		}
		#endregion
	}
}
