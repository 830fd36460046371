using System;
using System.Collections.Generic;
using Ixlevik.RpFramework.Server.Core;
using Ixlevik.RpFramework.Metaschema;

using Ixlevik.Valdelin.StackManager.SharedTools;

namespace Ixlevik.Valdelin.StackManager
{
	/// <summary>
	/// server-side DNS range: its settings and the port subranges they go to
	/// </summary>
	public class SM_DNSRange : SM_DNSRangeSkeleton
	{
		private readonly Dictionary<PortSubrange, IpDistributionInfo> m_distribution = new Dictionary<PortSubrange, IpDistributionInfo>();

		/// <summary>
		/// Subranges of this range on the ports, set by the plugin while it configures them.
		/// </summary>
		public Dictionary<PortSubrange, IpDistributionInfo> Distribution { get { return m_distribution; } }

		/// <summary>
		/// Checks each setting against the limits that its metadata declares.
		/// </summary>
		public void OnValidate()
		{
			foreach (PropertyMetadata metadata in _MetadataMap.Values)
			{
				ValidationMinMaxAttribute limits = metadata.MinMax;
				if (limits == null)
					continue;

				long value = Convert.ToInt64(metadata.Property.GetValue(this, null));
				if (value < limits.Min || value > limits.Max)
					throw new ArgumentOutOfRangeException(metadata.Name, value, string.Format("DNS range {0}: {1} must be between {2} and {3}", GetRangeIndex(), metadata.Name, limits.Min, limits.Max));
			}
		}

		/// <summary>
		/// The directive that carries this range's settings to the port and subrange of i_distribution.
		/// </summary>
		public string GetImDirective(IpDistributionInfo i_distribution)
		{
			PortSubrange subrange = null;
			foreach (KeyValuePair<PortSubrange, IpDistributionInfo> item in m_distribution)
			{
				if (item.Value == i_distribution)
					subrange = item.Key;
			}
			SM_DNSPlugin plugin = (SM_DNSPlugin)GetParent();

			IMDirective rangeConfig = new IMDirective(plugin.PluginType, i_distribution.portDesc, "ixim-pass");
			rangeConfig.addTagLn("protocol-id", plugin.im_ProvideIdForStacking(i_distribution.portDesc));
			rangeConfig.addLn("<batch>");
			rangeConfig.addLn("<range-config>");
			rangeConfig.addTagLn("rangeIndex", GetRangeIndex());
			rangeConfig.addTagLn("portIndex", subrange.PortIndex);
			rangeConfig.addTagLn("startIndex", subrange.startIndex);
			rangeConfig.addTagLn("count", subrange.count);
			rangeConfig.addTagLn("resolveDns", resolveDns);
			rangeConfig.addTagLn("isClassicNaptr", isClassicNaptr);
			rangeConfig.addTagLn("useEdns", useEdns);
			rangeConfig.addTagLn("ednsReceiveBufferSize", ednsReceiveBufferSize);
			rangeConfig.addTagLn("cacheReplies", cacheReplies);
			rangeConfig.addTagLn("useAdditionalRecords", useAdditionalRecords);
			rangeConfig.addTagLn("useTcp", useTcp);
			rangeConfig.addTagLn("optimizeTcp", optimizeTcp);
			rangeConfig.addTagLn("serverIp", serverIp);
			rangeConfig.addLn("</range-config>");
			rangeConfig.addLn("</batch>");
			return rangeConfig.wrapRequestTag();
		}
	}
}
