// Stand-in for the stack manager host (session, port group, plugin base classes), not the real thing.
// It holds only what the SM_DNS plugin uses; where the real host sends directives to ports, this one keeps and prints them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Ixlevik.RpFramework.Server.Core;
using Ixlevik.Valdelin.ChassisManager;
using Ixlevik.Valdelin.StackManager.Fsm;

namespace Ixlevik.Valdelin.ChassisManager
{
	public class PortDescription
	{
		public PortDescription(string i_name) { Name = i_name; }
		public string Name { get; private set; }
		public override string ToString() { return Name; }
	}
}

namespace Ixlevik.Valdelin.StackManager.Fsm
{
	public class FsmJob
	{
		public FsmJob(string i_name) { Name = i_name; }
		public string Name { get; private set; }
	}
}

namespace Ixlevik.Valdelin.StackManager.SharedTools
{
	/// <summary>
	/// One IM request for one plugin on one port: a command wrapped around the lines added to it.
	/// </summary>
	public class IMDirective
	{
		private readonly string m_pluginType;
		private readonly PortDescription m_port;
		private readonly string m_command;
		private readonly StringBuilder m_body = new StringBuilder();

		public IMDirective(string i_pluginType, PortDescription i_port, string i_command)
		{
			m_pluginType = i_pluginType;
			m_port = i_port;
			m_command = i_command;
		}
		public void addLn(string i_line) { m_body.Append(i_line).Append('\n'); }
		public void addTagLn(string i_tag, object i_value)
		{
			string value = i_value is bool ? ((bool)i_value ? "true" : "false") : Convert.ToString(i_value, System.Globalization.CultureInfo.InvariantCulture);
			addLn(string.Format("<{0}>{1}</{0}>", i_tag, value));
		}
		public string wrapRequestTag()
		{
			return string.Format("<request plugin=\"{0}\" port=\"{1}\" command=\"{2}\">\n{3}</request>", m_pluginType, m_port, m_command, m_body);
		}
	}
}

namespace Ixlevik.Valdelin.StackManager
{
	public enum eApplications { MacCycle }
	public class PluginNameAttribute : Attribute
	{
		public PluginNameAttribute(string i_name) { Name = i_name; }
		public string Name { get; private set; }
		public static string Of(Type i_type)
		{
			PluginNameAttribute name = (PluginNameAttribute)GetCustomAttribute(i_type, typeof(PluginNameAttribute));
			return name != null ? name.Name : i_type.Name;
		}
	}
	public class DuplicateMacRangeAttribute : Attribute { public bool Allow { get; set; } }
	public class UseBaseStylesAttribute : Attribute { public UseBaseStylesAttribute(params string[] i_styles) { Styles = i_styles; } public string[] Styles { get; private set; } }
	public class PluginCategoryAttribute : Attribute { public PluginCategoryAttribute(string i_category) { Category = i_category; } public string Category { get; private set; } }
	public class PluginDescriptionAttribute : Attribute { public PluginDescriptionAttribute(string i_text) { Text = i_text; } public string Text { get; private set; } }
	public class PluginApplicationsAttribute : Attribute { public PluginApplicationsAttribute(eApplications i_applications) { Applications = i_applications; } public eApplications Applications { get; private set; } }

	/// <summary>
	/// Session: the registry of plugin types and the client log.
	/// </summary>
	public class SMSession
	{
		private static readonly Dictionary<string, Type> ms_plugins = new Dictionary<string, Type>();

		public static void RegisterPlugin(Type i_type) { ms_plugins[PluginNameAttribute.Of(i_type)] = i_type; }
		public static Type FindPlugin(string i_name)
		{
			Type type;
			ms_plugins.TryGetValue(i_name, out type);
			return type;
		}
		/// <summary>
		/// Runs the static constructors of a plugin assembly's types, where plugins register themselves.
		/// </summary>
		public static void LoadPluginAssembly(Assembly i_assembly)
		{
			foreach (Type type in i_assembly.GetTypes())
				if (!type.ContainsGenericParameters)
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
		}

		public readonly List<string> Log = new List<string>();
		public void ClientLogInfo(string i_message)
		{
			Log.Add(i_message);
			Console.WriteLine("[info] " + i_message);
		}
	}

	/// <summary>
	/// Keeps and prints each batch of directives, where the real host sends them to the ports.
	/// </summary>
	public class IMExec
	{
		public readonly List<ArrayList> Batches = new List<ArrayList>();
		public void ApplyIMDirectives(ArrayList i_directives)
		{
			ArrayList batch = new ArrayList(i_directives);
			Batches.Add(batch);
			Console.WriteLine("IM batch {0}: {1} directive(s)", Batches.Count, batch.Count);
			foreach (object directive in batch)
				Console.WriteLine(directive);
		}
	}

	public class PackageInfo
	{
		public PackageInfo(string i_path) { Path = i_path; }
		public string Path { get; private set; }
	}

	/// <summary>
	/// Ports and the plugins over them, in stack order (a parent before its children); it drives their lifecycle.
	/// </summary>
	public class PortGroup : ServerObjectBase
	{
		private static readonly Dictionary<Type, Type> ms_dataTypes = new Dictionary<Type, Type>();
		private readonly Dictionary<Type, PortGroupDatawAssociates> m_data = new Dictionary<Type, PortGroupDatawAssociates>();
		private readonly ArrayList m_ports;

		public PortGroup(SMSession i_session, params PortDescription[] i_ports)
		{
			Session = i_session;
			m_ports = new ArrayList(i_ports);
			IMExec = new IMExec();
			Plugins = new List<StackPlugin>();
		}
		public SMSession Session { get; private set; }
		public IMExec IMExec { get; private set; }
		public List<StackPlugin> Plugins { get; private set; }
		public ArrayList GetPortDescriptions() { return new ArrayList(m_ports); }

		public T Add<T>(T i_plugin, StackPlugin i_parent = null) where T : StackPlugin
		{
			i_plugin.m_parent = (ServerObjectBase)i_parent ?? this;
			Plugins.Add(i_plugin);
			return i_plugin;
		}

		public static void RegisterPortGroupSpecificDataType(Type i_pluginType, Type i_dataType) { ms_dataTypes[i_pluginType] = i_dataType; }
		public PortGroupDatawAssociates GetPortGroupData(Type i_pluginType)
		{
			PortGroupDatawAssociates data;
			Type dataType;
			if (!m_data.TryGetValue(i_pluginType, out data) && ms_dataTypes.TryGetValue(i_pluginType, out dataType))
			{
				m_data[i_pluginType] = data = (PortGroupDatawAssociates)Activator.CreateInstance(dataType);
				data.m_parent = this;
			}
			return data;
		}

		public void Validate() { FsmJob job = new FsmJob("validate"); foreach (StackPlugin p in Plugins) p.OnValidate(job); }
		public void ConfigurePorts() { FsmJob job = new FsmJob("configure"); foreach (StackPlugin p in Plugins) p.OnConfigurePorts(job); }
		public void ClearStats() { foreach (StackPlugin p in Plugins) p.OnClearStats(); }
		/// <summary>
		/// Top of the stack first.
		/// </summary>
		public void DeconfigurePorts() { FsmJob job = new FsmJob("deconfigure"); for (int i = Plugins.Count - 1; i >= 0; i--) Plugins[i].OnDeconfigurePorts(job); }

		public List<PluginStatPublisherDefs.ConfigInfo> GetStatsConfig()
		{
			List<PluginStatPublisherDefs.ConfigInfo> configs = new List<PluginStatPublisherDefs.ConfigInfo>();
			foreach (StackPlugin p in Plugins)
				foreach (PluginStatPublisherDefs defs in p.GetStatPublisherDefs())
					configs.Add(p.GetStatsConfigInfo(defs.ProtocolValue));
			return configs;
		}
		public Dictionary<string, PackageInfo> GetDoDPackages()
		{
			Dictionary<string, PackageInfo> packages = new Dictionary<string, PackageInfo>();
			foreach (StackPlugin p in Plugins)
				p.GetDoDPackages(packages);
			return packages;
		}
	}

	/// <summary>
	/// The plugins of one type in a port group, in stack order.
	/// </summary>
	public class LayerAndHiddenPluginCollector
	{
		public LayerAndHiddenPluginCollector(PortGroup i_portGroup, Type i_type) { Elements = i_portGroup.Plugins.Where(i_type.IsInstanceOfType).ToList(); }
		public List<StackPlugin> Elements { get; private set; }
	}

	public delegate void OnGetAboveErEvent(IList i_list);

	public abstract class StackPlugin : ServerObjectBase
	{
		public event OnGetAboveErEvent OnGetAboveER;
		/// <summary>
		/// Lets each handler add the plugins that stand above the emulated range to i_list.
		/// </summary>
		public void GetAboveER(IList i_list) { if (OnGetAboveER != null) OnGetAboveER(i_list); }

		public PortGroup PortGroup { get { return GetAncestor(typeof(PortGroup)) as PortGroup; } }
		protected SMSession Session { get { return PortGroup.Session; } }
		public PortGroupDatawAssociates PortGroupData { get { return PortGroup.GetPortGroupData(GetType()); } }
		public string PluginType { get { return PluginNameAttribute.Of(GetType()); } }
		public Layer2Plugin L2Plugin { get { return GetAncestor(typeof(Layer2Plugin)) as Layer2Plugin; } }

		/// <summary>
		/// Id of this plugin's protocol on a port: its place in the port group's stack.
		/// </summary>
		public int im_ProvideIdForStacking(PortDescription i_port) { return PortGroup.Plugins.IndexOf(this) + 1; }

		protected internal virtual void OnValidate(FsmJob i_job) { OnValidate(eValidateMode.Full); }
		protected internal virtual void OnConfigurePorts(FsmJob i_job) { }
		public virtual void OnClearStats() { }
		protected internal virtual void OnDeconfigurePorts(FsmJob i_job) { }

		protected internal virtual void GetDoDPackages(Dictionary<string, PackageInfo> i_packages) { }
		protected string GetTarLocation(string i_tarName) { return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), i_tarName); }
		public static void AddDoDPackage(Dictionary<string, PackageInfo> i_packages, string i_tarLocation) { i_packages[Path.GetFileName(i_tarLocation)] = new PackageInfo(i_tarLocation); }

		protected internal virtual PluginStatPublisherDefsList GetStatPublisherDefs() { return new PluginStatPublisherDefsList(); }
		protected internal virtual PluginStatPublisherDefs.ConfigInfo GetStatsConfigInfo(string i_protocolValue) { return new PluginStatPublisherDefs.ConfigInfo(); }
	}

	public class LayerPlugin : StackPlugin { }

	public class Layer2Plugin : LayerPlugin
	{
		public Distributor Distributor { get; set; }
	}

	/// <summary>
	/// The ports of a port group that a layer 2 plugin spreads its addresses over.
	/// </summary>
	public class Distributor
	{
		private readonly PortDescription[] m_ports;
		public Distributor(params PortDescription[] i_ports) { m_ports = i_ports; }
		public ArrayList GetPortDescriptions(StackPlugin i_plugin)
		{
			return new ArrayList(i_plugin.PortGroup.GetPortDescriptions().Cast<PortDescription>().Where(m_ports.Contains).ToList());
		}
	}

	public abstract class IpProviderSkeleton : LayerPlugin
	{
		protected static readonly Hashtable ms_Methods = new Hashtable();
		public static PackageManager.ClassInfo _classInfo { get { return new PackageManager.ClassInfo(null, typeof(IpProvider), 1, false, new ArrayList(), ""); } }
	}

	public abstract class IpProvider : IpProviderSkeleton
	{
		public abstract ArrayList GetIpDistributionList();
		public abstract ArrayList GetReservedInterfaceRanges();
		public abstract int GetIpCount();
		public abstract Hashtable GetIpToIpInfoMap();
	}

	/// <summary>
	/// IP layer: spreads each enabled range's addresses over its layer 2 ports, the first ports taking one more when they do not divide evenly.
	/// </summary>
	public class IpV4V6Plugin : IpProvider
	{
		public IpV4V6Plugin() { Ranges = new PropertyObjectList(this, "ranges", typeof(LayerRange)); }
		public PropertyObjectList Ranges { get; private set; }
		private IEnumerable<LayerRange> EnabledRanges { get { return Ranges.Cast<LayerRange>().Where(r => r.enabled); } }

		public override ArrayList GetIpDistributionList()
		{
			ArrayList ports = L2Plugin != null && L2Plugin.Distributor != null ? L2Plugin.Distributor.GetPortDescriptions(this) : PortGroup.GetPortDescriptions();
			ArrayList list = new ArrayList();
			foreach (LayerRange range in EnabledRanges)
				for (int i = 0; i < ports.Count; i++)
				{
					long count = range.IpCount / ports.Count + (i < range.IpCount % ports.Count ? 1 : 0);
					if (count > 0)
						list.Add(new IpDistributionInfo(range, (PortDescription)ports[i], count));
				}
			return list;
		}
		public override ArrayList GetReservedInterfaceRanges() { return new ArrayList(EnabledRanges.ToList()); }
		public override int GetIpCount() { return (int)EnabledRanges.Sum(r => r.IpCount); }
		/// <summary>
		/// Each address, numbered across the distribution list, to its distribution.
		/// </summary>
		public override Hashtable GetIpToIpInfoMap()
		{
			Hashtable map = new Hashtable();
			foreach (IpDistributionInfo info in GetIpDistributionList())
				for (long i = 0; i < info.count; i++)
					map[map.Count] = info;
			return map;
		}
	}

	public class DualStackIPPlugin : IpV4V6Plugin { }

	public class IpDistributionInfo
	{
		public IpDistributionInfo(LayerRange i_range, PortDescription i_port, long i_count) { ipRange = i_range; portDesc = i_port; count = i_count; }
		public readonly LayerRange ipRange;
		public readonly PortDescription portDesc;
		public readonly long count;
	}

	public class PortSubrange
	{
		public PortSubrange(int i_portIndex, int i_startIndex, int i_count) { PortIndex = i_portIndex; startIndex = i_startIndex; count = i_count; }
		public int PortIndex { get; private set; }
		public readonly int startIndex;
		public readonly int count;
	}

	public abstract class LayerRangeSkeleton : ServerObjectBase
	{
		protected static readonly Hashtable ms_Methods = new Hashtable();
		public static PackageManager.ClassInfo _classInfo { get { return new PackageManager.ClassInfo(null, typeof(LayerRange), 1, false, new ArrayList(), ""); } }
	}

	public class LayerRange : LayerRangeSkeleton
	{
		public LayerRange() { enabled = true; }
		public bool enabled { get; set; }
		public long IpCount { get; set; }
		/// <summary>
		/// Position in the owner's range list, -1 outside one.
		/// </summary>
		public int GetRangeIndex() { return m_container == null ? -1 : m_container.IndexOf(this); }
	}

	public abstract class PortGroupDatawAssociatesSkeleton : ServerObjectBase
	{
		protected static readonly Hashtable ms_Methods = new Hashtable();
		public static PackageManager.ClassInfo _classInfo { get { return new PackageManager.ClassInfo(null, typeof(PortGroupDatawAssociates), 1, false, new ArrayList(), ""); } }
	}

	public abstract class PortGroupDatawAssociates : PortGroupDatawAssociatesSkeleton
	{
		public abstract Type TargetType { get; }
	}

	public interface IOneToOneRangeProvider
	{
		PropertyObjectList[] GetRangeLists();
		void LinkRange(ServerObjectBase i_myRange, IOneToOneRangeProvider i_owner, ServerObjectBase i_otherRange);
		OneToOneRangeHelper OneToOneRangeHelper { get; }
	}

	/// <summary>
	/// Keeps no links here: the caller sets up the provider's ranges one to one with the IP ranges.
	/// </summary>
	public class OneToOneRangeHelper
	{
		public OneToOneRangeHelper(IOneToOneRangeProvider i_provider) { Provider = i_provider; }
		public IOneToOneRangeProvider Provider { get; private set; }
		public void OnInitOnce() { }
	}

	public class PluginStatPublisherDefs
	{
		public PluginStatPublisherDefs(string i_protocolValue) { ProtocolValue = i_protocolValue; }
		public string ProtocolValue { get; private set; }

		public class PluginInterfaceInfo
		{
			public PortDescription port;
			public LayerRange range;
			public int rangeId;
			public int index;
			public int count;
			public int interfaceId;
		}
		public class ConfigInfo
		{
			public readonly List<PluginInterfaceInfo> interfaces = new List<PluginInterfaceInfo>();
		}
	}

	public class PluginStatPublisherDefsList : List<PluginStatPublisherDefs> { }
}
