/*
 * Holds port-group settings for the DNS plugin, adding one string property, pcpuLogLevel, to what
 * PortGroupDatawAssociates supplies. Instances are made through the _Create factories on a
 * transaction context. The constructor binds the backing PropertyString to the k_pcpuLogLevel key.
 * The static constructor reads the property attributes once into metadata shared by every
 * instance.
 */
namespace Ixlevik.Valdelin.StackManager.stubs
{
	using System;
	using Ixlevik.RpFramework.Client;
	using Ixlevik.RpFramework.Metaschema;
	
	/// <summary>
	///Port group settings for SM_DNS Plugin
	/// </summary>

	[Help("Port group settings for SM_DNS Plugin")]


	public class SM_DNSPluginPortGroupData : PortGroupDatawAssociates 
	{
		protected SM_DNSPluginPortGroupData(ITransactionContext i_context, System.Guid i_objectId) : base(i_context, i_objectId)
		{
			// m_pcpuLogLevel must be created here, since both accessors dereference it without a
			// null check.
			init();
		}
		
		private void init()
		{
			m_pcpuLogLevel = new PropertyString(this, k_pcpuLogLevel);
		}
		
		public static SM_DNSPluginPortGroupData _Create(ITransactionContext i_context)
		{
			return ((SM_DNSPluginPortGroupData)(i_context.CreateNewObject(typeof(SM_DNSPluginPortGroupData))));
		}
		public static SM_DNSPluginPortGroupData _Create(ITransactionContext i_context, System.Guid i_objectId)
		{
			return ((SM_DNSPluginPortGroupData)(i_context.CreateOrGetObject(typeof(SM_DNSPluginPortGroupData), i_objectId)));
		}
		#region Schema Members

        public const string k_pcpuLogLevel = "pcpuLogLevel";

        #endregion
		/// <summary>
		/// PCPU log level
		/// </summary>

		[DisplayOrder(0)][Help("PCPU log level")]
		[System.ComponentModel.Description("PCPU log level")]
		[DefaultValue("1")]
		[Choices(false,
		"Error", "0", "",
		"Warn", "1", "",
		"Trace", "2", "",
		"Info", "3", "",
		"Debug", "4", "")][SerializableProperty]
		public string pcpuLogLevel
		{
			// The value is the numeric string from the Choices list, not the label. For example,
			// the default "1" pairs with Warn, and Debug is "4".
			get
			{
				this._Prefetch();
				return m_pcpuLogLevel.Value;
			}
			set
			{
				this._Prefetch();
				m_pcpuLogLevel.Value = value;
			}
		}
		
		internal PropertyString m_pcpuLogLevel;
		
		protected static bool ms_serverInstantiate = false;
		protected static int ms_serverClassVersion = 1;
		public static readonly SchemaNode ms_metaSchema;
		public static readonly ReadOnlyDictionary<string, PropertyMetadata> ms_propertyMetadataMap;
		
		static SM_DNSPluginPortGroupData()
		{
			// Order matters here, because the schema node is built from this map.
			ms_propertyMetadataMap = PropertyMetadata.GetPropertiesMetadata(typeof(SM_DNSPluginPortGroupData));
			ms_metaSchema = new SchemaNode(typeof(SM_DNSPluginPortGroupData), ms_propertyMetadataMap);
		}

		public override SchemaNode _Schema
		{
			get
			{
				return (SM_DNSPluginPortGroupData.ms_metaSchema);
			}
		}
		
		public override ReadOnlyDictionary<string, PropertyMetadata> _MetadataMap
		{
			get
			{
				return (SM_DNSPluginPortGroupData.ms_propertyMetadataMap);
			}
		}
	}
}
