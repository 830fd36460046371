/*
 * Holds nine DNS settings for a range layer, each stored in a framework property object and
 * exposed through a public property with changing and changed events. The static constructor
 * builds shared per-type state once: it copies the base layer's remote-method table and reads
 * property metadata for this type. Instances then answer schema, metadata and remote-method
 * lookups from that static state. Every setter follows the same order: initialise, compare, raise
 * the changing event, store, then hand the changed event to the execution context. Dispose
 * releases all nine property objects before the base class cleans up.
 */
namespace Ixlevik.Valdelin.StackManager
{
	using System;
	using System.Collections;
	using System.Threading;
	using Ixlevik.RpFramework.Server.Core;
	using Ixlevik.RpFramework.Metaschema;

	// DNSRangeSkeleton.
	public abstract class SM_DNSRangeSkeleton : LayerRange
	{
		/// <summary>
		/// Runs once per type before first use. Cloning gives this class its own table, so entries
		/// added to ms_Methods leave LayerRangeSkeleton's table unchanged. Hashtable.Clone is
		/// shallow, so the method objects themselves are shared between the two tables.
		/// </summary>
		static SM_DNSRangeSkeleton()
		{
			ms_Methods = null; ms_Methods = (Hashtable) LayerRangeSkeleton.ms_Methods.Clone();
			// Metadata is looked up for this skeleton type, while the schema node built on the
			// next line is keyed to SM_DNSRange and pairs that type with the same map.
			ms_propertyMetadataMap = PropertyMetadata.GetPropertiesMetadata(typeof(SM_DNSRangeSkeleton));
			ms_metaSchema = new SchemaNode(typeof(SM_DNSRange), ms_propertyMetadataMap);
		}
		/// <summary>
		/// Each property object is created with this instance as owner and a name matching its
		/// public property. That name is what ValueChangeEvent reports in the setters.
		/// </summary>
		public SM_DNSRangeSkeleton()
		{
			m_resolveDns	= new PropertyBool(this, "resolveDns");
			m_isClassicNaptr	= new PropertyBool(this, "isClassicNaptr");
			m_useEdns	= new PropertyBool(this, "useEdns");
			m_ednsReceiveBufferSize	= new PropertyInt(this, "ednsReceiveBufferSize");
			m_cacheReplies	= new PropertyBool(this, "cacheReplies");
			m_useAdditionalRecords	= new PropertyBool(this, "useAdditionalRecords");
			m_useTcp	= new PropertyBool(this, "useTcp");
			m_optimizeTcp	= new PropertyBool(this, "optimizeTcp");
			m_serverIp	= new PropertyString(this, "serverIp");
		}

		/// <summary>
		/// Property objects are released only when disposing is true. The finally block makes sure
		/// the base class still runs its own cleanup if one of those Dispose calls throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					m_resolveDns.Dispose();
					m_isClassicNaptr.Dispose();
					m_useEdns.Dispose();
					m_ednsReceiveBufferSize.Dispose();
					m_cacheReplies.Dispose();
					m_useAdditionalRecords.Dispose();
					m_useTcp.Dispose();
					m_optimizeTcp.Dispose();
					m_serverIp.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Both overrides return static per-type objects, so every instance shares one schema and
		/// one metadata map.
		/// </summary>
		public override SchemaNode schema { get { return ms_metaSchema; } }
		 public override ReadOnlyDictionary<string, PropertyMetadata> _MetadataMap { get { return ms_propertyMetadataMap; } }
	
		[SerializableProperty]
		[DefaultValue(false)]
		[Help("Resolve DNS")]

		public bool resolveDns
		{
			// Every getter and setter calls InitOnce before touching its property object. The
			// setters of all nine properties repeat the sequence shown here for resolveDns.
			get { InitOnce(); return m_resolveDns.Value; }
			set
			{
				InitOnce();
				object oldValue = m_resolveDns.Value; 
				// Equal values return early with no events. For example, setting true when the
				// stored value is already true stores nothing and notifies nobody.
				if ( object.Equals(oldValue, value) )  return;
				// Changing handlers run synchronously, before the new value is stored, and are
				// skipped when the current context has DisableEvents set.
				if( EventResolveDnsChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventResolveDnsChanging(this, new ValueChangeEvent(m_resolveDns.Name, oldValue, value));
				}
		
				m_resolveDns.Value = value;
		
				// Unlike the changing event, the changed event is not checked against
				// DisableEvents here. It goes to ProcessEvent with the old and new values, so how
				// and when it is delivered is left to the context.
				if( EventResolveDnsChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventResolveDnsChanged, this, new ValueChangeEvent(m_resolveDns.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventResolveDnsChanging;
		public event ValueChangeHandler EventResolveDnsChanged;
	
		[System.ComponentModel.Description("FQDN GW selection option; this is ignored when using spec version older than DECEMBER2011")]
		[Choices(false, "TAI/RAI", true,
			"",
			"eNodeB-ID/RNC-ID", false,
			"")]
		[SerializableProperty]
		[DefaultValue(true)]
		[Help("FQDN GW selection option; this is ignored when using spec version older than DECEMBER2011")]

		public bool isClassicNaptr
		{
			get { InitOnce(); return m_isClassicNaptr.Value; }
			set
			{
				InitOnce();
				object oldValue = m_isClassicNaptr.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventIsClassicNaptrChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventIsClassicNaptrChanging(this, new ValueChangeEvent(m_isClassicNaptr.Name, oldValue, value));
				}
		
				m_isClassicNaptr.Value = value;
		
				if( EventIsClassicNaptrChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventIsClassicNaptrChanged, this, new ValueChangeEvent(m_isClassicNaptr.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventIsClassicNaptrChanging;
		public event ValueChangeHandler EventIsClassicNaptrChanged;
	
		[SerializableProperty]
		[Help("Use EDNS")]
		[DefaultValue(false)]

		public bool useEdns
		{
			get { InitOnce(); return m_useEdns.Value; }
			set
			{
				InitOnce();
				object oldValue = m_useEdns.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventUseEdnsChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventUseEdnsChanging(this, new ValueChangeEvent(m_useEdns.Name, oldValue, value));
				}
		
				m_useEdns.Value = value;
		
				if( EventUseEdnsChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventUseEdnsChanged, this, new ValueChangeEvent(m_useEdns.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventUseEdnsChanging;
		public event ValueChangeHandler EventUseEdnsChanged;
	
		/// <summary>
		/// The validation attribute bounds this setting to 512 through 4096, with a default of
		/// 1280. The setter itself performs no range check, so any enforcement depends on code that
		/// reads the attribute.
		/// </summary>
		[SerializableProperty]
		[DefaultValue((long)1280)]
		[ValidationMinMax((long)512, (long)4096, null)]
		[Help("UDP Payload Size")]

		public long ednsReceiveBufferSize
		{
			get { InitOnce(); return m_ednsReceiveBufferSize.Value; }
			set
			{
				InitOnce();
				object oldValue = m_ednsReceiveBufferSize.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventEdnsReceiveBufferSizeChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventEdnsReceiveBufferSizeChanging(this, new ValueChangeEvent(m_ednsReceiveBufferSize.Name, oldValue, value));
				}
		
				m_ednsReceiveBufferSize.Value = value;
		
				if( EventEdnsReceiveBufferSizeChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventEdnsReceiveBufferSizeChanged, this, new ValueChangeEvent(m_ednsReceiveBufferSize.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventEdnsReceiveBufferSizeChanging;
		public event ValueChangeHandler EventEdnsReceiveBufferSizeChanged;
	
		[SerializableProperty]
		[DefaultValue(false)]
		[Help("Cache DNS Replies")]

		public bool cacheReplies
		{
			get { InitOnce(); return m_cacheReplies.Value; }
			set
			{
				InitOnce();
				object oldValue = m_cacheReplies.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventCacheRepliesChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventCacheRepliesChanging(this, new ValueChangeEvent(m_cacheReplies.Name, oldValue, value));
				}
		
				m_cacheReplies.Value = value;
		
				if( EventCacheRepliesChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventCacheRepliesChanged, this, new ValueChangeEvent(m_cacheReplies.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventCacheRepliesChanging;
		public event ValueChangeHandler EventCacheRepliesChanged;
	
		[SerializableProperty]
		[Help("Use Additional Records if included by the server to avoid doing redundant A/AAAA queries")]
		[DefaultValue(true)]

		public bool useAdditionalRecords
		{
			get { InitOnce(); return m_useAdditionalRecords.Value; }
			set
			{
				InitOnce();
				object oldValue = m_useAdditionalRecords.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventUseAdditionalRecordsChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventUseAdditionalRecordsChanging(this, new ValueChangeEvent(m_useAdditionalRecords.Name, oldValue, value));
				}
		
				m_useAdditionalRecords.Value = value;
		
				if( EventUseAdditionalRecordsChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventUseAdditionalRecordsChanged, this, new ValueChangeEvent(m_useAdditionalRecords.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventUseAdditionalRecordsChanging;
		public event ValueChangeHandler EventUseAdditionalRecordsChanged;
	
		[SerializableProperty]
		[Help("Use TCP connections for DNS queries instead of UDP packets")]
		[DefaultValue(false)]

		public bool useTcp
		{
			get { InitOnce(); return m_useTcp.Value; }
			set
			{
				InitOnce();
				object oldValue = m_useTcp.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventUseTcpChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventUseTcpChanging(this, new ValueChangeEvent(m_useTcp.Name, oldValue, value));
				}
		
				m_useTcp.Value = value;
		
				if( EventUseTcpChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventUseTcpChanged, this, new ValueChangeEvent(m_useTcp.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventUseTcpChanging;
		public event ValueChangeHandler EventUseTcpChanged;
	
		[SerializableProperty]
		[Help("Optimize TCP queries by sending multiple ones in the same message")]
		[DefaultValue(true)]

		public bool optimizeTcp
		{
			get { InitOnce(); return m_optimizeTcp.Value; }
			set
			{
				InitOnce();
				object oldValue = m_optimizeTcp.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventOptimizeTcpChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventOptimizeTcpChanging(this, new ValueChangeEvent(m_optimizeTcp.Name, oldValue, value));
				}
		
				m_optimizeTcp.Value = value;
		
				if( EventOptimizeTcpChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventOptimizeTcpChanged, this, new ValueChangeEvent(m_optimizeTcp.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventOptimizeTcpChanging;
		public event ValueChangeHandler EventOptimizeTcpChanged;
	
		/// <summary>
		/// Unlike the other settings this value can be null. object.Equals treats two nulls as
		/// equal, so assigning null when the stored value is already null raises no events.
		/// </summary>
		[Help("DNS server IP address")]
		[DefaultValue("192.168.0.1")]
		[SerializableProperty]

		public string serverIp
		{
			get { InitOnce(); return m_serverIp.Value; }
			set
			{
				InitOnce();
				object oldValue = m_serverIp.Value; 
				if ( object.Equals(oldValue, value) )  return;
				if( EventServerIpChanging != null && !ExecContext.CurrentContext.DisableEvents ) {
					EventServerIpChanging(this, new ValueChangeEvent(m_serverIp.Name, oldValue, value));
				}
		
				m_serverIp.Value = value;
		
				if( EventServerIpChanged != null ) {
					ExecContext.CurrentContext.ProcessEvent(EventServerIpChanged, this, new ValueChangeEvent(m_serverIp.Name, oldValue, value));
				}
			}
		}
		public event ValueChangeHandler EventServerIpChanging;
		public event ValueChangeHandler EventServerIpChanged;
	
		/// <summary>
		/// Looks up the fingerprint as a key in this class's cloned table. A fingerprint with no
		/// entry yields null, and a null fingerprint makes Hashtable throw ArgumentNullException.
		/// The modifier new hides the base class's static lookup, so callers naming this type get
		/// this table.
		/// </summary>
		public new static XRemoteMethod GetRemoteMethodStatic(string i_fingerprint)
		{
			return (XRemoteMethod)ms_Methods[i_fingerprint];
		}
		/// <summary>
		/// Reads the same static table as the static lookup above, so both give the same result for
		/// a given fingerprint.
		/// </summary>
		public override XRemoteMethod GetRemoteMethod(string i_fingerprint)
		{
			return (XRemoteMethod)ms_Methods[ i_fingerprint];
		}

		/// <summary>
		/// Adds no matching rules of its own and defers entirely to the base implementation.
		/// </summary>
		public override bool EventMatcher(IRequest i_context)
		{
			return base.EventMatcher(i_context);
		}
		
		/// <summary>
		/// Builds a fresh ClassInfo on every read. It links to the base class's info, names
		/// SM_DNSRange as the class and passes an empty allowed-parent list.
		/// </summary>
		public new static PackageManager.ClassInfo _classInfo
		{
			get
			{
				ArrayList allowedParentTypes = new ArrayList();
				return new PackageManager.ClassInfo(LayerRangeSkeleton._classInfo, typeof(SM_DNSRange), 1, false, allowedParentTypes,"");
			}
		}

		/// <summary>
		/// Set once in the static constructor and shared by all instances. Derived types can read
		/// them but never replace them.
		/// </summary>
		public static readonly SchemaNode ms_metaSchema;
		public static readonly ReadOnlyDictionary<string, PropertyMetadata> ms_propertyMetadataMap;
		/// <summary>
		/// Holds the remote methods inherited from LayerRangeSkeleton plus any this type adds. It
		/// is keyed by fingerprint.
		/// </summary>
		protected static readonly Hashtable ms_Methods;

		/// <summary>
		/// Backing stores for the public properties, created in the constructor and released in
		/// Dispose. Because they are protected, derived classes can write them directly, which
		/// bypasses the comparison and both events in the setters.
		/// </summary>
		protected PropertyBool m_resolveDns;
		protected PropertyBool m_isClassicNaptr;
		protected PropertyBool m_useEdns;
		protected PropertyInt m_ednsReceiveBufferSize;
		protected PropertyBool m_cacheReplies;
		protected PropertyBool m_useAdditionalRecords;
		protected PropertyBool m_useTcp;
		protected PropertyBool m_optimizeTcp;
		protected PropertyString m_serverIp;
	}
}
