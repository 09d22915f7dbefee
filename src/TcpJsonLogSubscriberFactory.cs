/*
 * Creates each TcpJsonLogSubscriber that RuntimeController uses, for a client and a subscriber
 * name.
 */
namespace Zenranix.RALMETIX
{
	public class TcpJsonLogSubscriberFactory
	{
		internal TcpJsonLogSubscriber Create(RALMETIXClient client, string subscriberName)
		{
			return new TcpJsonLogSubscriber(client, subscriberName);
		}
	}
}
