using System;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using System.IO;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Receives log lines pushed by the server over a one-shot loopback TCP connection.
	/// </summary>
	internal class TcpJsonLogSubscriber
	{
		readonly RALMETIXClient client;
		readonly string subscriberName;
		
		/// <summary>
		/// Starts with no-op delegates, so invoking them never needs a null check even after all
		/// handlers are removed.
		/// </summary>
		Action<LogLine> logLineReceived = 
			(LogLine logline) =>
		{
		};
		
		Action loggingDisconnected = 
			() =>
		{
		};
		
		bool connected;
		
		
		public event Action<LogLine> LogLineReceived
		{
			add{ 
				logLineReceived += value;
			}
			remove{
				logLineReceived -= value;
			}
		}
		
		public event Action LoggingDisconnected
		{
			add{ 
				loggingDisconnected += value;
			}
			remove{
				loggingDisconnected -= value;
			}
		}

			
		public TcpJsonLogSubscriber(RALMETIXClient client, string subscriberName)
		{
			this.client = client;
			this.subscriberName = subscriberName;
		}
		
		 
		public string Name
		{
			get { return subscriberName; }
		}
		
		public bool Connected
		{
			get { return connected; }
		}
		
		/// <summary>
		/// Port 0 lets the OS choose a free port. The listener must be accepting before the server
		/// is told the port, or its connect attempt could be refused.
		/// </summary>
		public void SubscribeAndListen(LogLevel autoSubscribeLevel)
		{
			// start a temporary tcp listener to receive all log events and pour them in the built-in log window
			TcpListener subscriberListener = new TcpListener(new IPEndPoint(IPAddress.Loopback, 0));
			subscriberListener.Start();
			subscriberListener.BeginAcceptTcpClient(HandleConnection, subscriberListener);
			int port = ((IPEndPoint)subscriberListener.LocalEndpoint).Port;

			try
			{
				client.CreateTcpJsonLogSubscriber(subscriberName, autoSubscribeLevel, "127.0.0.1", port);
			}
			catch
			{
				subscriberListener.Stop();
				throw;
			}
		}
		
		public void Unsubscribe()
		{
			// Skips the server call when no connection was ever accepted or the stream has ended.
			// Server errors on removal are swallowed.
			if (!connected)
				return;

			try
			{
				client.RemoveLogSubscriber(subscriberName);
			}
			catch (RALMETIXException){}
		}
		
		/// <summary>
		/// Accepts exactly one connection, then stops the listener. Any exit, including the server
		/// closing the stream, resets connected and raises LoggingDisconnected.
		/// </summary>
		private void HandleConnection(IAsyncResult asyncResult)
		{
			TcpListener subscriberListener = (TcpListener)asyncResult.AsyncState;
			try
			{
				using (TcpClient subscriberClient = subscriberListener.EndAcceptTcpClient(asyncResult))
				{
					try
					{
						subscriberListener.Stop();
					}
					catch { }
					// Set on the thread-pool callback thread. Readers on other threads see it
					// without synchronization.
					connected = true;
					StreamLog(subscriberClient.GetStream());
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				connected = false;
				loggingDisconnected();
			}
		}

		/// <summary>
		/// Reads a json formatted log stream from a given Stream instance
		/// and passes new lines to the LogLineReceived event
		/// </summary> 
		/// <param name="stream"></param>
		private void StreamLog(Stream stream)
		{
			using (JsonTextReader jsonReader = new JsonTextReader(new StreamReader(stream)))
			{
				// receiver.bsl receives strings in the form {"0": {the remainder of the message}}}
				// so for each item with depth 2 in jsonReader, we want to send a line.
				while (jsonReader.Read())
					if (jsonReader.Depth == 2 && jsonReader.TokenType == JsonToken.StartObject)
					{
						LogLine logLine = new LogLine();
						while (jsonReader.Read())
						{
							if (jsonReader.Depth == 2 && jsonReader.TokenType == JsonToken.EndObject)
								// we just finished this object
								break;
							if (jsonReader.TokenType == JsonToken.PropertyName)
							{
								var propertyName = (string)jsonReader.Value;
								// Advances to the value token. A nested object or array value
								// would leave the reader inside it, not at its end.
								jsonReader.Read(); // we now know that the propertyName applies to the next item in the json stream
								var propertyValue = jsonReader.Value;
								if (propertyName == "timestampmillis")
									logLine.TimeStamp = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)propertyValue).ToLocalTime();
								else if (propertyName == "node")
									logLine.Node = (string)propertyValue;
								else if (propertyName == "level")
									logLine.Level = (LogLevel)Enum.Parse(typeof(LogLevel), (string)propertyValue, true);
								else if (propertyName == "message")
									logLine.Message = (string)propertyValue;
								else if (propertyName == "cause")
									logLine.Cause = (string)propertyValue;
							}
						}
						logLineReceived(logLine);
					}
			}
		}
	}
}
