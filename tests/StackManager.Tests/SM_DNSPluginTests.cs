/*
 * Exercises the DNS stack-manager plugin inside a port group of two ports, whose layer 2 plugin
 * spreads ranges over both ports. Helpers stack an IP plugin and a DNS plugin on top of it, and
 * tests then call Validate, ConfigurePorts, ClearStats and DeconfigurePorts in that order. Results
 * are read from the command batches that IMExec records and from the stats config. Other tests
 * check setting defaults and change events, the client stubs that work through a
 * TransactionContext, and how the plugin reads EGTP properties from a layer beneath its own layer
 * 2 plugin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixlevik.RpFramework.Client;
using Ixlevik.RpFramework.Server.Core;
using Ixlevik.Valdelin.ChassisManager;
using Ixlevik.Valdelin.StackManager;
using Xunit;
using Client = Ixlevik.Valdelin.StackManager.stubs;

// A layer that the tests put under the layer 2 plugin: the DNS plugin reads these two properties by reflection.
public class EGTPPlugin : LayerPlugin
{
	public bool IsInterRat { get; set; }
	/// <summary>
	/// Though internal, its value still has to reach the DNS plugin for
	/// SpecYearIsReadFromSpecVersion to pass.
	/// </summary>
	internal string SpecVersion { get; set; }
}

public class SM_DNSPluginTests
{
	private readonly PortDescription m_port1 = new PortDescription("1/1"), m_port2 = new PortDescription("1/2");
	private readonly PortGroup m_group;
	private readonly Layer2Plugin m_l2;

	/// <summary>
	/// xUnit builds a new instance per test, so each test gets a fresh session and group. Loading
	/// the assembly is what lets FindPlugin resolve "SM_DNS".
	/// </summary>
	public SM_DNSPluginTests()
	{
		SMSession.LoadPluginAssembly(typeof(SM_DNSPlugin).Assembly);
		m_group = new PortGroup(new SMSession(), m_port1, m_port2);
		// The Distributor over both ports is what splits every range into one subrange per port.
		m_l2 = m_group.Add(new Layer2Plugin { Distributor = new Distributor(m_port1, m_port2) });
	}

	// An IP plugin over one DNS plugin, with one IP range and one DNS range per count.
	private SM_DNSPlugin AddDns(params long[] i_counts)
	{
		IpV4V6Plugin ip = m_group.Add(new IpV4V6Plugin(), m_l2);
		SM_DNSPlugin dns = m_group.Add(new SM_DNSPlugin(), ip);
		foreach (long count in i_counts)
		{
			// Each DNS range gets the same count as the IP range at the same position.
			ip.Ranges.Add(new LayerRange { IpCount = count });
			dns.dnsRangeList.Add(new SM_DNSRange { IpCount = count });
		}
		return dns;
	}

	// A DNS plugin in a stack whose layer 2 plugin sits over an EGTP layer.
	private SM_DNSPlugin AddGnDns(bool i_interRat, string i_specVersion)
	{
		EGTPPlugin egtp = m_group.Add(new EGTPPlugin { IsInterRat = i_interRat, SpecVersion = i_specVersion });
		// Stack order from the bottom is EGTP, then a separate layer 2 plugin, then IP, then DNS.
		// This stack does not use m_l2.
		return m_group.Add(new SM_DNSPlugin(), m_group.Add(new IpV4V6Plugin(), m_group.Add(new Layer2Plugin(), egtp)));
	}

	/// <summary>
	/// Commands are joined with "\n", so one Contains check can span adjacent commands, as the
	/// multi-tag XML checks do.
	/// </summary>
	private string Batch(int i_index) { return string.Join("\n", m_group.IMExec.Batches[i_index].Cast<string>()); }

	private List<PluginStatPublisherDefs.PluginInterfaceInfo> Interfaces(SM_DNSPlugin i_dns)
	{
		// Keeps only the interfaces whose range belongs to the given DNS plugin, since several
		// plugins may share the group.
		return m_group.GetStatsConfig().SelectMany(c => c.interfaces).Where(i => i.range.GetParent() == i_dns).ToList();
	}

	[Fact]
	public void LoadingRegistersPluginAndPortGroupData()
	{
		SM_DNSPlugin dns = (SM_DNSPlugin)Activator.CreateInstance(SMSession.FindPlugin("SM_DNS"));
		m_group.Add(dns, m_l2);
		// Adding the plugin attaches port group data of the DNS type, exposed through both
		// properties as one object with log level "1".
		Assert.IsType<SM_DNSPluginPortGroupData>(dns.PortGroupData);
		Assert.Same(dns.PortGroupData, dns.DNSPortGroupData);
		Assert.Equal("1", dns.DNSPortGroupData.pcpuLogLevel);
	}

	[Fact]
	public void ValidateConfigureClearDeconfigure()
	{
		SM_DNSPlugin dns = AddDns(4, 2);
		m_group.Validate();
		m_group.ConfigurePorts();
		// Configuring yields four batches of 4, 2, 4 and 4 commands: load and initialize, offsets,
		// subrange distribution, then apply and start.
		Assert.Equal(new[] { 4, 2, 4, 4 }, m_group.IMExec.Batches.Select(b => b.Count));
		Assert.Contains("ixim-load-protocol", Batch(0));
		Assert.Contains("<layer-initialize>", Batch(0));
		Assert.Contains("<rangeIdOffset>0</rangeIdOffset>\n<sessionIdOffset>0</sessionIdOffset>", Batch(1));
		// The second range, count 2, splits 1+1. Its part on port index 1 therefore starts at 1
		// with count 1, and rangeIndex 1 is its zero-based list position.
		Assert.Contains("<rangeIndex>1</rangeIndex>\n<portIndex>1</portIndex>\n<startIndex>1</startIndex>\n<count>1</count>", Batch(2));
		Assert.Contains("<apply-config>", Batch(3));
		Assert.Contains("ixim-start-protocol", Batch(3));

		m_group.ClearStats();
		Assert.Contains("<clear-stats>", Batch(4));

		m_group.DeconfigurePorts();
		// Deconfiguring adds a sixth batch of 6 commands and empties each range's Distribution.
		Assert.Equal(6, m_group.IMExec.Batches[5].Count);
		Assert.Contains("ixim-unload-protocol", Batch(5));
		Assert.Empty(dns.dnsRangeList[0].Distribution);

		// A receive buffer size of 4097 makes Validate throw.
		dns.dnsRangeList[1].ednsReceiveBufferSize = 4097;
		Assert.Throws<ArgumentOutOfRangeException>(() => m_group.Validate());
	}

	[Fact]
	public void StatsConfigHasSubrangesOfEnabledResolvingRanges()
	{
		SM_DNSPlugin dns = AddDns(4, 2, 2);
		// Range 1 resolves and is enabled, while range 2 resolves but is disabled, so only range
		// 1's two subranges of 1 each appear, one per port.
		dns.dnsRangeList[1].resolveDns = true;
		dns.dnsRangeList[2].resolveDns = true;
		dns.dnsRangeList[2].enabled = false;
		m_group.Validate();
		m_group.ConfigurePorts();
		List<PluginStatPublisherDefs.PluginInterfaceInfo> interfaces = Interfaces(dns);
		Assert.Equal(new[] { m_port1, m_port2 }, interfaces.Select(i => i.port));
		Assert.All(interfaces, i => Assert.Same(dns.dnsRangeList[1], i.range));
		Assert.Equal(new[] { 1, 1 }, interfaces.Select(i => i.rangeId));
		Assert.Equal(new[] { 0, 1 }, interfaces.Select(i => i.index));
	}

	[Fact]
	public void SettingsKeepDefaultsAndRaiseEventsOnChange()
	{
		SM_DNSRange range = new SM_DNSRange();
		// Defaults in order: no resolving, classic NAPTR, no EDNS, a 1280 buffer, no caching,
		// additional records, UDP, optimized TCP, and the server address.
		Assert.Equal(new object[] { false, true, false, 1280L, false, true, false, true, "192.168.0.1" },
			new object[] { range.resolveDns, range.isClassicNaptr, range.useEdns, range.ednsReceiveBufferSize, range.cacheReplies, range.useAdditionalRecords, range.useTcp, range.optimizeTcp, range.serverIp });
		SM_DNSPluginPortGroupData data = new SM_DNSPluginPortGroupData();
		Assert.Equal("1", data.pcpuLogLevel);

		List<string> events = new List<string>();
		range.EventServerIpChanging += (s, e) => events.Add("changing " + e.Name + " " + e.OldValue + ">" + e.NewValue);
		range.EventServerIpChanged += (s, e) => events.Add("changed " + range.serverIp);
		data.EventPcpuLogLevelChanging += (s, e) => events.Add("changing " + e.Name + " " + e.OldValue + ">" + e.NewValue);
		data.EventPcpuLogLevelChanged += (s, e) => events.Add("changed " + data.pcpuLogLevel);
		range.serverIp = "10.0.0.1";
		data.pcpuLogLevel = "4";
		// Changing fires before the store with the name and old and new values, and Changed fires
		// after it, when the new value can already be read.
		Assert.Equal(new[] { "changing serverIp 192.168.0.1>10.0.0.1", "changed 10.0.0.1", "changing pcpuLogLevel 1>4", "changed 4" }, events);
	}

	[Fact]
	public void HandsOnToIpAncestorAndL2Parent()
	{
		SM_DNSPlugin dns = AddDns(3, 2);
		IpV4V6Plugin ip = (IpV4V6Plugin)dns.GetParent();
		// The DNS plugin hands these queries to its IP parent, so both return the same counts.
		Assert.Equal(ip.GetIpDistributionList().Cast<IpDistributionInfo>().Select(d => d.count), dns.GetIpDistributionList().Cast<IpDistributionInfo>().Select(d => d.count));
		Assert.Equal(ip.GetReservedInterfaceRanges(), dns.GetReservedInterfaceRanges());
		// 3 + 2 = 5 addresses over the two ranges.
		Assert.Equal(5, dns.GetIpCount());
		Assert.Equal(5, dns.GetIpToIpInfoMap().Count);
		Assert.Same(dns.dnsRangeList, dns.GetRangeLists().Single());
		Assert.Equal(new[] { "ixsm_dns.tar", "ixsm_pscore.tar" }, m_group.GetDoDPackages().Keys.OrderBy(k => k));
		// The stack over m_l2 has no EGTP layer, so this is false, while an EGTP layer with
		// IsInterRat set makes it true.
		Assert.False(dns.IsIratGnStack);

		Assert.True(AddGnDns(true, "DECEMBER2011").IsIratGnStack);
	}

	[Fact]
	public void ClientCreatesAndEditsThroughTransactionContext()
	{
		TransactionContext context = new TransactionContext();
		Client.SM_DNSPlugin plugin = Client.SM_DNSPlugin._Create(context);
		Client.SM_DNSRange range = Client.SM_DNSRange._Create(context);
		Client.SM_DNSPluginPortGroupData data = Client.SM_DNSPluginPortGroupData._Create(context);
		plugin.dnsRangeList.AddRange(new[] { range, Client.SM_DNSRange._Create(context) });
		// Creating with an existing object id returns the same instance rather than a new one.
		Assert.Same(range, Client.SM_DNSRange._Create(context, range._ObjectId));
		Assert.Equal(1280L, range.ednsReceiveBufferSize);
		Assert.Equal("1", data.pcpuLogLevel);

		// A setting changed on one client range does not show on the other range.
		range.useTcp = true;
		data.pcpuLogLevel = "3";
		Assert.True(plugin.dnsRangeList.ToArray()[0].useTcp);
		Assert.False(plugin.dnsRangeList[1].useTcp);
		Assert.Equal("3", data.pcpuLogLevel);
	}

	[Fact]
	public void OffsetsCountOnlyEnabledRangesOfEarlierPlugins()
	{
		// The first plugin's enabled ranges are 4 and 2, so the second plugin's offsets are 2
		// ranges and 4 + 2 = 6 sessions. The disabled 6 is not counted.
		SM_DNSPlugin first = AddDns(4, 6, 2);
		first.dnsRangeList[1].enabled = false;
		SM_DNSPlugin second = AddDns(3);
		second.dnsRangeList[0].resolveDns = true;
		m_group.Validate();
		m_group.ConfigurePorts();
		Assert.Contains("<rangeIdOffset>0</rangeIdOffset>\n<sessionIdOffset>0</sessionIdOffset>", Batch(1));
		Assert.Contains("<rangeIdOffset>2</rangeIdOffset>\n<sessionIdOffset>6</sessionIdOffset>", Batch(5));
		// The second plugin's single range takes rangeId 2 and interfaceId 6 on both ports, which
		// is its offsets plus zero.
		Assert.Equal(new[] { 2, 2 }, Interfaces(second).Select(i => i.rangeId));
		Assert.Equal(new[] { 6, 6 }, Interfaces(second).Select(i => i.interfaceId));
	}

	[Fact]
	public void SubrangesOfOneRangeLieBackToBack()
	{
		SM_DNSPlugin dns = AddDns(5, 3);
		m_group.Validate();
		m_group.ConfigurePorts();
		// Count 5 splits 3 on port 0 from 0, then 2 on port 1 from 3, and count 3 splits 2 then 1
		// the same way. Start indexes run on across ports, and the first port takes the larger
		// half.
		Assert.Equal(new[] { "0:0+3", "1:3+2" }, dns.dnsRangeList[0].Distribution.Keys.Select(s => s.PortIndex + ":" + s.startIndex + "+" + s.count));
		Assert.Equal(new[] { "0:0+2", "1:2+1" }, dns.dnsRangeList[1].Distribution.Keys.Select(s => s.PortIndex + ":" + s.startIndex + "+" + s.count));
	}

	[Fact]
	public void SessionIdsCountPerPortAcrossRanges()
	{
		SM_DNSPlugin dns = AddDns(4, 6);
		dns.dnsRangeList[0].resolveDns = true;
		dns.dnsRangeList[1].resolveDns = true;
		m_group.Validate();
		m_group.ConfigurePorts();
		// Range 0 (4) puts 2 on each port. Range 1 therefore starts at interfaceId 2 on each port,
		// because ids are counted per port, not across the group.
		Assert.Equal(new[] { "1/1:0", "1/2:0", "1/1:2", "1/2:2" }, Interfaces(dns).Select(i => i.port + ":" + i.interfaceId));
	}

	[Fact]
	public void NoEventWhenValueIsUnchanged()
	{
		SM_DNSRange range = new SM_DNSRange();
		SM_DNSPluginPortGroupData data = new SM_DNSPluginPortGroupData();
		int events = 0;
		ValueChangeHandler count = (s, e) => events++;
		range.EventEdnsReceiveBufferSizeChanging += count;
		range.EventEdnsReceiveBufferSizeChanged += count;
		data.EventPcpuLogLevelChanging += count;
		data.EventPcpuLogLevelChanged += count;
		// Assigning the value a setting already holds raises neither event.
		range.ednsReceiveBufferSize = 1280;
		data.pcpuLogLevel = "1";
		Assert.Equal(0, events);
	}

	[Fact]
	public void SpecYearIsReadFromSpecVersion()
	{
		// The year is read from the SpecVersion text. "DECEMBER2011" counts as 2011 or newer but
		// not 2012, and text without a year fails even for 0.
		SM_DNSPlugin dated = AddGnDns(false, "DECEMBER2011"), undated = AddGnDns(false, "unversioned");
		Assert.True(dated.IsEqualOrNewerSpec(2011));
		Assert.False(dated.IsEqualOrNewerSpec(2012));
		Assert.False(undated.IsEqualOrNewerSpec(0));
	}
}
