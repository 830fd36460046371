/*
 * Describes one DNS range entry, the element type held in SM_DNSPlugin's dnsRangeList. It carries
 * resolver options such as EDNS, reply caching, TCP use and the server address, on top of what
 * LayerRange supplies. Each option follows the same pattern: a key constant, a backing Property
 * object created in init under that key, and a public accessor that calls _Prefetch before reading
 * or writing the backing value. Defaults, display order, choices and ranges live in attributes.
 * The static constructor turns these into per-type metadata that all instances share through
 * _Schema and _MetadataMap.
 */
namespace Ixlevik.Valdelin.StackManager.stubs
{
	using System;
	using Ixlevik.RpFramework.Client;
	using Ixlevik.RpFramework.Metaschema;
	
	/// <summary>
	///DNS Range
	/// </summary>

	[Help("DNS Range")]


	public class SM_DNSRange : LayerRange 
	{
		protected SM_DNSRange(ITransactionContext i_context, System.Guid i_objectId) : base(i_context, i_objectId)
		{
			// All nine backing fields are created here. Every accessor dereferences its field
			// without a null check, so a property added to this class needs a matching line in
			// init.
			init();
		}
		
		private void init()
		{
			// Each backing object is registered under its k_ constant, and each constant equals
			// its property's name; for example, k_useEdns is "useEdns".
			m_resolveDns = new PropertyBool(this, k_resolveDns);
			m_isClassicNaptr = new PropertyBool(this, k_isClassicNaptr);
			m_useEdns = new PropertyBool(this, k_useEdns);
			m_ednsReceiveBufferSize = new PropertyInt(this, k_ednsReceiveBufferSize);
			m_cacheReplies = new PropertyBool(this, k_cacheReplies);
			m_useAdditionalRecords = new PropertyBool(this, k_useAdditionalRecords);
			m_useTcp = new PropertyBool(this, k_useTcp);
			m_optimizeTcp = new PropertyBool(this, k_optimizeTcp);
			m_serverIp = new PropertyString(this, k_serverIp);
		}
		
		public static SM_DNSRange _Create(ITransactionContext i_context)
		{
			return ((SM_DNSRange)(i_context.CreateNewObject(typeof(SM_DNSRange))));
		}
		public static SM_DNSRange _Create(ITransactionContext i_context, System.Guid i_objectId)
		{
			// Unlike the first overload, this one passes a caller-chosen id to CreateOrGetObject
			// instead of asking the context for a new object.
			return ((SM_DNSRange)(i_context.CreateOrGetObject(typeof(SM_DNSRange), i_objectId)));
		}
		#region Schema Members

        public const string k_resolveDns = "resolveDns";

        public const string k_isClassicNaptr = "isClassicNaptr";

        public const string k_useEdns = "useEdns";

        public const string k_ednsReceiveBufferSize = "ednsReceiveBufferSize";

        public const string k_cacheReplies = "cacheReplies";

        public const string k_useAdditionalRecords = "useAdditionalRecords";

        public const string k_useTcp = "useTcp";

        public const string k_optimizeTcp = "optimizeTcp";

        public const string k_serverIp = "serverIp";

        #endregion
		/// <summary>
		/// Resolve DNS
		/// </summary>

		[SerializableProperty][DisplayOrder(0)][Help("Resolve DNS")][DefaultValue(false)]
		public bool resolveDns
		{
			get
			{
				this._Prefetch();
				return m_resolveDns.Value;
			}
			set
			{
				this._Prefetch();
				m_resolveDns.Value = value;
			}
		}
		
		/// <summary>
		/// FQDN GW selection option; this is ignored when using spec version older than DECEMBER2011
		/// </summary>

		[DisplayOrder(1)][SerializableProperty][Choices(false,
			"TAI/RAI", true, "",
			"eNodeB-ID/RNC-ID", false, "")][Help("FQDN GW selection option; this is ignored when using spec version older than DECEMBER2011")]
		[System.ComponentModel.Description("FQDN GW selection option; this is ignored when using spec version older than DECEMBER2011")]
		[DefaultValue(true)]
		public bool isClassicNaptr
		{
			// A value of true is shown as TAI/RAI and false as eNodeB-ID/RNC-ID, so the default of
			// true selects TAI/RAI.
			get
			{
				this._Prefetch();
				return m_isClassicNaptr.Value;
			}
			set
			{
				this._Prefetch();
				m_isClassicNaptr.Value = value;
			}
		}
		
		/// <summary>
		/// Use EDNS
		/// </summary>

		[DisplayOrder(2)][Help("Use EDNS")][SerializableProperty][DefaultValue(false)]
		public bool useEdns
		{
			get
			{
				this._Prefetch();
				return m_useEdns.Value;
			}
			set
			{
				this._Prefetch();
				m_useEdns.Value = value;
			}
		}
		
		/// <summary>
		/// UDP Payload Size
		/// </summary>

		[ValidationMinMax(512L, 4096L, null)][DisplayOrder(3)][SerializableProperty][DefaultValue(1280L)][Help("UDP Payload Size")]
		public long ednsReceiveBufferSize
		{
			// The setter below does no range check itself. The 512 to 4096 bounds appear only in
			// the ValidationMinMax attribute, so any enforcement depends on that metadata. The
			// default of 1280 lies inside the range.
			get
			{
				this._Prefetch();
				return m_ednsReceiveBufferSize.Value;
			}
			set
			{
				this._Prefetch();
				m_ednsReceiveBufferSize.Value = value;
			}
		}
		
		/// <summary>
		/// Cache DNS Replies
		/// </summary>

		[DisplayOrder(4)][SerializableProperty][DefaultValue(false)][Help("Cache DNS Replies")]
		public bool cacheReplies
		{
			get
			{
				this._Prefetch();
				return m_cacheReplies.Value;
			}
			set
			{
				this._Prefetch();
				m_cacheReplies.Value = value;
			}
		}
		
		/// <summary>
		/// Use Additional Records if included by the server to avoid doing redundant A/AAAA queries
		/// </summary>

		[DisplayOrder(5)][Help("Use Additional Records if included by the server to avoid doing redundant A/AAAA queries")]
		[SerializableProperty][DefaultValue(true)]
		public bool useAdditionalRecords
		{
			get
			{
				this._Prefetch();
				return m_useAdditionalRecords.Value;
			}
			set
			{
				this._Prefetch();
				m_useAdditionalRecords.Value = value;
			}
		}
		
		/// <summary>
		/// Use TCP connections for DNS queries instead of UDP packets
		/// </summary>

		[SerializableProperty][Help("Use TCP connections for DNS queries instead of UDP packets")][DefaultValue(false)]
		[DisplayOrder(6)]
		public bool useTcp
		{
			get
			{
				this._Prefetch();
				return m_useTcp.Value;
			}
			set
			{
				this._Prefetch();
				m_useTcp.Value = value;
			}
		}
		
		/// <summary>
		/// Optimize TCP queries by sending multiple ones in the same message
		/// </summary>

		[DisplayOrder(7)][SerializableProperty][DefaultValue(true)][Help("Optimize TCP queries by sending multiple ones in the same message")]
		public bool optimizeTcp
		{
			// This defaults to true while useTcp defaults to false. They are separate properties,
			// and nothing in this class ties them together.
			get
			{
				this._Prefetch();
				return m_optimizeTcp.Value;
			}
			set
			{
				this._Prefetch();
				m_optimizeTcp.Value = value;
			}
		}
		
		/// <summary>
		/// DNS server IP address
		/// </summary>

		[DisplayOrder(8)][SerializableProperty][DefaultValue("192.168.0.1")][Help("DNS server IP address")]
		public string serverIp
		{
			// The address is stored as a plain string, and neither accessor parses or validates
			// it.
			get
			{
				this._Prefetch();
				return m_serverIp.Value;
			}
			set
			{
				this._Prefetch();
				m_serverIp.Value = value;
			}
		}
		
		/// <summary>
		/// These fields are internal rather than private, so other code in the same assembly can
		/// reach the Property objects directly and bypass the _Prefetch call made by the public
		/// accessors.
		/// </summary>
		internal PropertyBool m_resolveDns;
		
		internal PropertyBool m_isClassicNaptr;
		
		internal PropertyBool m_useEdns;
		
		internal PropertyInt m_ednsReceiveBufferSize;
		
		internal PropertyBool m_cacheReplies;
		
		internal PropertyBool m_useAdditionalRecords;
		
		internal PropertyBool m_useTcp;
		
		internal PropertyBool m_optimizeTcp;
		
		internal PropertyString m_serverIp;
		
		protected static bool ms_serverInstantiate = false;
		protected static int ms_serverClassVersion = 1;
		public static readonly SchemaNode ms_metaSchema;
		public static readonly ReadOnlyDictionary<string, PropertyMetadata> ms_propertyMetadataMap;
		
		static SM_DNSRange()
		{
			// The map is filled before the schema node because the node is constructed from it.
			// Both are readonly and set once per type.
			ms_propertyMetadataMap = PropertyMetadata.GetPropertiesMetadata(typeof(SM_DNSRange));
			ms_metaSchema = new SchemaNode(typeof(SM_DNSRange), ms_propertyMetadataMap);
		}

		public override SchemaNode _Schema
		{
			get
			{
				return (SM_DNSRange.ms_metaSchema);
			}
		}
		
		public override ReadOnlyDictionary<string, PropertyMetadata> _MetadataMap
		{
			get
			{
				return (SM_DNSRange.ms_propertyMetadataMap);
			}
		}
	}
}
