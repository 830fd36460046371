/*
 * Base for the DNS plugin, holding its metaschema and its one list property, dnsRangeList, a typed
 * list of SM_DNSRange objects. The static constructor builds the method table, property metadata
 * and schema node once, and every instance shares them. Each instance constructor creates its own
 * list, and Dispose releases it. Remote-method lookups by fingerprint read the shared table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixlevik.RpFramework.Server.Core;
using Ixlevik.RpFramework.Metaschema;
using System.ComponentModel;

using Ixlevik.Valdelin.StackManager.Fsm;
using Ixlevik.Valdelin.StackManager.SharedTools;
using Ixlevik.Valdelin.ChassisManager;

namespace Ixlevik.Valdelin.StackManager
{
	[Description("DNS StackManager Plugin")]
	public abstract class SM_DNSPluginSkeleton : IpProvider
	{
		/// <summary>
		/// Built once in the static constructor and shared by every instance; the schema and
		/// metadata getters return these.
		/// </summary>
		public static readonly SchemaNode ms_metaSchema;
		public static readonly ReadOnlyDictionary<string, PropertyMetadata> ms_propertyMetadataMap;
		/// <summary>
		/// A clone of the IpProvider table, so changes to this table do not reach
		/// IpProviderSkeleton's. Hashtable.Clone is shallow, so the method entries themselves are
		/// shared.
		/// </summary>
		protected static readonly Hashtable ms_Methods;
		/// <summary>
		/// Owned by this instance: created in the constructor and disposed in Dispose.
		/// </summary>
		protected MAISM_DNSRangeList m_dnsRangeList;
		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:staticConstructor:Static constructor that initializes the meta-schema for the class</skeletonGenerator>
		#region implementation of staticConstructor
		static SM_DNSPluginSkeleton()
		{
			ms_Methods = null;
			ms_Methods = (Hashtable)IpProviderSkeleton.ms_Methods.Clone();
			// Metadata is read from this skeleton type, while the schema node is built for the
			// concrete SM_DNSPlugin type.
			ms_propertyMetadataMap = PropertyMetadata.GetPropertiesMetadata(typeof(SM_DNSPluginSkeleton));
			ms_metaSchema = new SchemaNode(typeof(SM_DNSPlugin), ms_propertyMetadataMap);
		}
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:defaultConstructor:Default constructor that initializes properties</skeletonGenerator>
		#region implementation of defaultConstructor
		public SM_DNSPluginSkeleton()
		{	
			// Binds the list to this owner under the property name dnsRangeList, with its element
			// type fixed to SM_DNSRange.
			this.m_dnsRangeList = new MAISM_DNSRangeList(this, "dnsRangeList");
		}
		#endregion	

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:dispose:Performs actual cleanup work</skeletonGenerator>
		#region implementation of dispose
		protected override void Dispose(bool disposing)
		{
			// The finally block makes the base Dispose run even if disposing the list throws.
			try
			{
				if (disposing)
				{
					m_dnsRangeList.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:schema:Schema getter.</skeletonGenerator>
		#region implementation of schema
		public override SchemaNode schema { get { return ms_metaSchema; } }
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:_MetadataMap:_MetadataMap getter</skeletonGenerator>
		#region implementation of _MetadataMap
		public override ReadOnlyDictionary<string,PropertyMetadata> _MetadataMap { get { return ms_propertyMetadataMap; } }
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:Property:list</skeletonGenerator>
		#region implementation of the <dnsRangeList property>

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:typedProperty:List for property</skeletonGenerator>
        [Shadowed, Synchronized, Help("see DNSRange for more info"), SerializableProperty]
        #region implementation of dnsRangeList
        public MAISM_DNSRangeList dnsRangeList
		{
			// InitOnce runs before the list is handed out, and Value returns the list object
			// itself.
			get { InitOnce(); return this.m_dnsRangeList.Value; }
		}
		#endregion
		#endregion




		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:getRemoteMethodStatic:Provides static information regarding methods of this object</skeletonGenerator>
		#region implementation of getRemoteMethodStatic
		public static XRemoteMethod GetRemoteMethodStatic(string i_fingerprint)
		{
			// The Hashtable indexer returns null for an unknown fingerprint, so this yields null
			// rather than throwing.
			return (XRemoteMethod)ms_Methods[i_fingerprint];
		}
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:getRemoteMethodOverride:Provides static information regarding methods of this object</skeletonGenerator>
		#region implementation of getRemoteMethod
		public override XRemoteMethod GetRemoteMethod(string i_fingerprint)
		{
			// Reads the same shared table as the static lookup.
			return (XRemoteMethod)ms_Methods[i_fingerprint];
		}
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:eventMatcher:Event qualifying method</skeletonGenerator>
		#region implementation of eventMatcher
		public override bool EventMatcher(IRequest i_context){
			
			return base.EventMatcher(i_context);
		}
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:getClassInfo:Runtime class info</skeletonGenerator>
		#region implmentation of _classInfo
		public static Ixlevik.RpFramework.Server.Core.PackageManager.ClassInfo _classInfo
		{
			get
			{
				// No methods of its own are declared; the class info chains to
				// IpProviderSkeleton's and is built anew on each read.
				ArrayList ownMethods = new ArrayList();
				return new Ixlevik.RpFramework.Server.Core.PackageManager.ClassInfo(Ixlevik.Valdelin.StackManager.IpProviderSkeleton._classInfo, typeof(Ixlevik.Valdelin.StackManager.SM_DNSPlugin), 1, false, ownMethods, "");
			}
		}
		#endregion

        /// <summary>
        /// Typed wrapper over PropertyObjectList whose members take or cast to SM_DNSRange and
        /// forward to the base list.
        /// </summary>
        public class MAISM_DNSRangeList : PropertyObjectList
        {
            #region -Construct-

            internal MAISM_DNSRangeList(ServerObjectBase parent, string name) :
                base(parent, name, typeof(SM_DNSRange))
            {
            }

            #endregion //- Construct -
            #region -Property Value-

            /// <summary>
            /// Returns this, so dnsRangeList exposes the same object held in m_dnsRangeList.
            /// </summary>
            public virtual MAISM_DNSRangeList Value { get { return this; } }
            #endregion //- Property Value -
            #region -Index-

            /// <summary>
            /// The getter casts the stored element to SM_DNSRange, and the setter stores through
            /// the base indexer.
            /// </summary>
            public SM_DNSRange this[int i_index]
            {
                get
                {
                    return (SM_DNSRange)base[i_index];
                }
                set
                {
                    base[i_index] = value;
                }
            }
            #endregion //- Index -
            #region -Collection-

            public void Insert(int i_index, SM_DNSRange i_value)
            {
                base.Insert(i_index, i_value);
            }
            public int Add(SM_DNSRange i_value)
            {
                return base.Add(i_value);
            }
            public bool Contains(SM_DNSRange i_value)
            {
                return base.Contains(i_value);
            }
            public int IndexOf(SM_DNSRange i_value)
            {
                return base.IndexOf(i_value);
            }
            public void Remove(SM_DNSRange i_value)
            {
                base.Remove(i_value);
            }
            #endregion //- Collection -
        }
	}
}
