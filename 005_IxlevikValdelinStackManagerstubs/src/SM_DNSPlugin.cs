/*
 * Describes a plugin object that declares one schema property, a list of SM_DNSRange entries, on
 * top of what IpProvider supplies. Instances come from a transaction context through the two
 * _Create factories. The constructor builds the list wrapper under the k_dnsRangeList key. The
 * static constructor reads the property attributes once into metadata that every instance shares
 * through _Schema and _MetadataMap. The nested list class narrows the untyped base list to
 * SM_DNSRange.
 */
namespace Ixlevik.Valdelin.StackManager.stubs
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Ixlevik.RpFramework.Client;
	using Ixlevik.RpFramework.Metaschema;
	
	/// <summary>
	///Plugin that provides asynchronous DNS resolution services for other Stack Manager plugins
	/// </summary>

	[Help("Plugin that provides asynchronous DNS resolution services for other Stack Manager plugins")]
	[System.ComponentModel.Description("DNS StackManager Plugin")]


	public class SM_DNSPlugin : IpProvider 
	{
		protected SM_DNSPlugin(ITransactionContext i_context, System.Guid i_objectId) : base(i_context, i_objectId)
		{
			// The list must exist before any accessor runs, because dnsRangeList returns
			// m_dnsRangeList without a null check.
			init();
		}
		
		private void init()
		{
			m_dnsRangeList = new SM_DNSRange_List(this, k_dnsRangeList);
		}
		
		public static SM_DNSPlugin _Create(ITransactionContext i_context)
		{
			// The constructor is protected, so code outside the class hierarchy gets instances
			// through these factories. The cast assumes the context returns an object of the
			// requested type.
			return ((SM_DNSPlugin)(i_context.CreateNewObject(typeof(SM_DNSPlugin))));
		}
		public static SM_DNSPlugin _Create(ITransactionContext i_context, System.Guid i_objectId)
		{
			return ((SM_DNSPlugin)(i_context.CreateOrGetObject(typeof(SM_DNSPlugin), i_objectId)));
		}
		#region Schema Members

        public const string k_dnsRangeList = "dnsRangeList";

        #endregion
		/// <summary>
		/// see DNSRange for more info
		/// </summary>

		[DisplayOrder(0)][SerializableProperty][Shadowed, Synchronized][Help("see DNSRange for more info")]
		public SM_DNSRange_List dnsRangeList
		{
			// There is no setter, so outside callers change the list's contents rather than
			// replacing the list.
			get
			{
				this._Prefetch();
				return m_dnsRangeList;
			}
		}
		
		internal SM_DNSRange_List m_dnsRangeList;
		
		protected static bool ms_serverInstantiate = false;
		protected static int ms_serverClassVersion = 1;
		public static readonly SchemaNode ms_metaSchema;
		public static readonly ReadOnlyDictionary<string, PropertyMetadata> ms_propertyMetadataMap;
		
		static SM_DNSPlugin()
		{
			// The map is built first because the schema node is constructed from it.
			ms_propertyMetadataMap = PropertyMetadata.GetPropertiesMetadata(typeof(SM_DNSPlugin));
			ms_metaSchema = new SchemaNode(typeof(SM_DNSPlugin), ms_propertyMetadataMap);
		}

		public override SchemaNode _Schema
		{
			get
			{
				return (SM_DNSPlugin.ms_metaSchema);
			}
		}
		
		public override ReadOnlyDictionary<string, PropertyMetadata> _MetadataMap
		{
			get
			{
				return (SM_DNSPlugin.ms_propertyMetadataMap);
			}
		}
		
		public class SM_DNSRange_List : PropertySubNodeList
		{
			public SM_DNSRange_List (ClientObjectBase i_container, string i_name) : base(i_container, i_name, typeof(SM_DNSRange))
			{
			}
			
			/// <summary>
			/// These members hide the base ones with new rather than overriding them, so code
			/// holding the list as a PropertySubNodeList reaches the untyped base versions.
			/// </summary>
			public new SM_DNSRange this[int i_index]
			{
				get
				{
					// The cast throws InvalidCastException if the stored element is not an
					// SM_DNSRange.
					return ((SM_DNSRange)(base[i_index]));
				}
				set
				{
					base[i_index] = value;
				}
			}

			public new SM_DNSRange[] ToArray()
			{
				return ((SM_DNSRange[])(base.ToArray(typeof(SM_DNSRange))));
			}

			public new void Insert(int i_index, SM_DNSRange i_value)
			{
				base.Insert(i_index, i_value);
			}
			
			public new void AddRange(IEnumerable<SM_DNSRange> i_values)
			{
				base.AddRange(i_values.Cast<ClientObjectBase>());
			}
			
			public new int Add(SM_DNSRange i_value)
			{
				return base.Add(i_value);
			}
			
			public new bool Contains(SM_DNSRange i_value)
			{
				return base.Contains(i_value);
			}
			
			public new int IndexOf(SM_DNSRange i_value)
			{
				return base.IndexOf(i_value);
			}
			
			public new void Remove(SM_DNSRange i_value)
			{
				base.Remove(i_value);
			}
			
			public new SM_DNSRange Get(int i_index)
			{
				return this[i_index];
			}
		}
		
	}
}
