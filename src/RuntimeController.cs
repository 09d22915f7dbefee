using System;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Passes on the lines of its log subscriber, which lives from Start until Stop.
	/// </summary>
	public class RuntimeController : LogSource, IRuntimeController
	{
		const string SUBSCRIBER_NAME = "ConsoleLog";

		readonly StartupManager startupManager;
		readonly TcpJsonLogSubscriberFactory subscriberFactory;
		TcpJsonLogSubscriber subscriber;
		RALMETIXClient client;

		public RuntimeController(StartupManager startupManager, TcpJsonLogSubscriberFactory subscriberFactory)
		{
			this.startupManager = startupManager;
			this.subscriberFactory = subscriberFactory;
		}

		public bool IsConnected
		{
			get { return client != null; }
		}

		public RALMETIXClient Client
		{
			get { return client; }
		}

		public void Connect(RALMETIXClient client)
		{
			this.client = client;
		}

		public void Start(StartupInfo startupInfo, LogLevel logLevel)
		{
			RemoveSubscriber();
			subscriber = subscriberFactory.Create(client, SUBSCRIBER_NAME);
			subscriber.LogLineReceived += RaiseLogLineReceived;
			subscriber.SubscribeAndListen(logLevel);
			client.StartLogging();
			startupManager.Start(client, startupInfo);
		}

		/// <summary>
		/// Does nothing when not connected; otherwise the controller is disconnected afterwards,
		/// also when the runtime still answers the confirming ping.
		/// </summary>
		public void Stop()
		{
			if (client == null)
				return;
			RemoveSubscriber();
			client.Shutdown();
			bool stillRunning = client.Ping(1000);
			client = null;
			if (stillRunning)
				throw new InvalidOperationException("The runtime did not shut down.");
		}

		void RemoveSubscriber()
		{
			if (subscriber == null)
				return;
			subscriber.Unsubscribe();
			subscriber.LogLineReceived -= RaiseLogLineReceived;
			subscriber = null;
		}
	}
}
