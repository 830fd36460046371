/*
 * Loads the SM_DNS plugin assembly, looks the plugin type up by name and stacks a layer-2, an IP
 * and a DNS plugin on a port group of two ports. It gives the IP and DNS plugins matching ranges
 * and marks the first DNS range to resolve through a server address. It then calls Validate,
 * ConfigurePorts, GetStatsConfig, ClearStats and DeconfigurePorts on the group in that order,
 * printing what each yields. Last, it creates client-side objects in one TransactionContext and
 * prints a range before and after editing.
 */
using System;
using System.Reflection;
using Ixlevik.RpFramework.Client;
using Ixlevik.Valdelin.ChassisManager;
using Ixlevik.Valdelin.StackManager;
using Client = Ixlevik.Valdelin.StackManager.stubs;

/// <summary>
/// Plays the stack manager host's part for the SM_DNS plugin on the stand-in host under stubs/StackManagerHost.
/// </summary>
static class Program
{
	static void Main()
	{
		// The host loads the plugin assembly; its types' static constructors register the plugin.
		SMSession.LoadPluginAssembly(Assembly.Load("Ixlevik.Valdelin.StackManager.SM_DNS"));
		// The lookup depends on the load above; if it gives null, Activator.CreateInstance below
		// throws ArgumentNullException.
		Type pluginType = SMSession.FindPlugin("SM_DNS");
		Console.WriteLine("registered plugin SM_DNS: {0}", pluginType);

		PortDescription port1 = new PortDescription("1/1"), port2 = new PortDescription("1/2");
		PortGroup group = new PortGroup(new SMSession(), port1, port2);
		// Add returns the plugin it was given, so each one can be kept and passed as the second
		// argument of the next Add.
		Layer2Plugin l2 = group.Add(new Layer2Plugin { Distributor = new Distributor(port1, port2) });
		IpV4V6Plugin ip = group.Add(new IpV4V6Plugin(), l2);
		SM_DNSPlugin dns = group.Add((SM_DNSPlugin)Activator.CreateInstance(pluginType), ip);
		// Each pass adds one IP range and one DNS range with the same count, so the lists line up
		// by index: 10 addresses at index 0, 5 at index 1.
		foreach (long count in new long[] { 10, 5 })
		{
			ip.Ranges.Add(new LayerRange { IpCount = count });
			dns.dnsRangeList.Add(new SM_DNSRange { IpCount = count });
		}
		// Only range 0 resolves DNS; range 1 keeps its defaults.
		dns.dnsRangeList[0].resolveDns = true;
		dns.dnsRangeList[0].serverIp = "10.0.0.53";
		Console.WriteLine("port-group data: {0}, pcpuLogLevel {1}", dns.PortGroupData.GetType().Name, dns.DNSPortGroupData.pcpuLogLevel);

		Console.WriteLine("-- validate");
		group.Validate();
		Console.WriteLine("-- configure ports");
		group.ConfigurePorts();
		Console.WriteLine("-- statistics config");
		foreach (PluginStatPublisherDefs.ConfigInfo config in group.GetStatsConfig())
			foreach (PluginStatPublisherDefs.PluginInterfaceInfo info in config.interfaces)
				Console.WriteLine("port {0} range {1} rangeId {2} index {3} count {4} interfaceId {5}", info.port, info.range.GetRangeIndex(), info.rangeId, info.index, info.count, info.interfaceId);
		Console.WriteLine("-- clear stats");
		group.ClearStats();
		Console.WriteLine("-- deconfigure ports");
		group.DeconfigurePorts();
		// Read after DeconfigurePorts, so the count shows what deconfiguration left in the first
		// range.
		Console.WriteLine("subranges left in range 0: {0}", dns.dnsRangeList[0].Distribution.Count);

		Console.WriteLine("-- client stubs");
		TransactionContext context = new TransactionContext();
		// The three client objects share one context, and the range is tied to the plugin only by
		// the dnsRangeList.Add below.
		Client.SM_DNSPlugin clientPlugin = Client.SM_DNSPlugin._Create(context);
		Client.SM_DNSRange clientRange = Client.SM_DNSRange._Create(context);
		Client.SM_DNSPluginPortGroupData clientData = Client.SM_DNSPluginPortGroupData._Create(context);
		clientPlugin.dnsRangeList.Add(clientRange);
		// Printed before any edit, so these are the values that _Create leaves.
		Console.WriteLine("new range: resolveDns {0}, ednsReceiveBufferSize {1}, serverIp {2}; pcpuLogLevel {3}", clientRange.resolveDns, clientRange.ednsReceiveBufferSize, clientRange.serverIp, clientData.pcpuLogLevel);
		clientRange.resolveDns = true;
		clientRange.serverIp = "10.0.0.54";
		clientData.pcpuLogLevel = "4";
		// IndexOf and Count locate the added range in the list, and reading through
		// dnsRangeList[0] shows the edits reached that same object.
		Console.WriteLine("edited range {0} of {1}: resolveDns {2}, serverIp {3}; pcpuLogLevel {4}", clientPlugin.dnsRangeList.IndexOf(clientRange), clientPlugin.dnsRangeList.Count, clientPlugin.dnsRangeList[0].resolveDns, clientPlugin.dnsRangeList[0].serverIp, clientData.pcpuLogLevel);
	}
}
