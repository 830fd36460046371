using System;

namespace Ixlevik.Valdelin.StackManager
{
	/// <summary>
	/// statistics publisher definitions of the DNS plugin; they publish for the protocol it loads on the ports
	/// </summary>
	public class DNSStatPublisherDefs : PluginStatPublisherDefs
	{
		public static readonly DNSStatPublisherDefs Instance = new DNSStatPublisherDefs();

		private DNSStatPublisherDefs()
			: base("sm_dns")
		{
		}
	}
}
