// Part of the runtime stand-in: the console, file and tcpjson log subscribers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RuntimeStandIn
{
	enum Level { TRACE, DEBUG, INFO, WARNING, ERROR, CRITICAL }

	class LogEvent
	{
		public DateTime Time = DateTime.UtcNow;
		public string Node;
		public Level Level;
		public string Message;
		public string Cause;

		public override string ToString()
		{
			return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} - {3}{4}", Time.ToLocalTime(), Level, Node, Message,
				Cause == null ? "" : Environment.NewLine + Cause);
		}
	}

	abstract class LogSubscriber
	{
		public Level AutoSubscribe;
		public readonly Dictionary<string, Level> NodeLevels = new Dictionary<string, Level>();

		public Level LevelOf(string node)
		{
			Level level;
			return NodeLevels.TryGetValue(node, out level) ? level : AutoSubscribe;
		}

		public void Write(LogEvent e)
		{
			if (e.Level >= LevelOf(e.Node))
				Append(e);
		}

		protected abstract void Append(LogEvent e);

		public virtual void Close()
		{
		}
	}

	class ConsoleSubscriber : LogSubscriber
	{
		protected override void Append(LogEvent e)
		{
			Console.WriteLine(e);
		}
	}

	/// <summary>
	/// Before a write that finds the file over maxSize kB, it becomes file.1, file.1 becomes
	/// file.2 and so on up to maxRotate files.
	/// </summary>
	class FileSubscriber : LogSubscriber
	{
		readonly string path;
		readonly long maxSize;
		readonly int maxRotate;

		public FileSubscriber(string path, int maxSize, int maxRotate)
		{
			this.path = path;
			this.maxSize = maxSize * 1024L;
			this.maxRotate = maxRotate;
		}

		protected override void Append(LogEvent e)
		{
			if (File.Exists(path) && new FileInfo(path).Length > maxSize)
			{
				File.Delete(path + "." + maxRotate);
				for (int i = maxRotate; i > 0; i--)
				{
					string from = i == 1 ? path : path + "." + (i - 1);
					if (File.Exists(from))
						File.Move(from, path + "." + i);
				}
				File.Delete(path);
			}
			File.AppendAllText(path, e + Environment.NewLine);
		}
	}

	/// <summary>
	/// Writes one JSON array to the subscriber's server: an item {"n": {...}} per event, closed
	/// when the subscriber is removed. A subscriber that went away is no longer written to.
	/// </summary>
	class TcpJsonSubscriber : LogSubscriber
	{
		readonly TcpClient client;
		readonly StreamWriter writer;
		int count;

		public TcpJsonSubscriber(string host, int port)
		{
			client = new TcpClient(host, port);
			writer = new StreamWriter(client.GetStream());
			writer.Write("[");
			writer.Flush();
		}

		protected override void Append(LogEvent e)
		{
			var item = new JObject
			{
				[count.ToString()] = new JObject
				{
					["timestampmillis"] = (long)(e.Time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds,
					["node"] = e.Node,
					["level"] = e.Level.ToString(),
					["message"] = e.Message,
					["cause"] = e.Cause
				}
			};
			Send((count++ > 0 ? "," : "") + item.ToString(Formatting.None));
		}

		public override void Close()
		{
			Send("]");
			client.Close();
		}

		void Send(string text)
		{
			try
			{
				writer.Write(text);
				writer.Flush();
			}
			catch (IOException)
			{
			}
		}
	}
}
