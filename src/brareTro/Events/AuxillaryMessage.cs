/*
 * Message type for auxiliary device replies. EthernetDataView reads a Command of 0 as the IP
 * address and 1 as the MAC address, in both cases taken from Data.
 */
using brareTro.Design;
using brareTro.Device;
using brareTro.Infrastructure;

namespace brareTro.Events
{
	public class AuxillaryMessage
	{
	    public virtual int Command { get; set; }

		public virtual string Data { get; set; }

		public virtual string Value { get; set; }
	}
}
