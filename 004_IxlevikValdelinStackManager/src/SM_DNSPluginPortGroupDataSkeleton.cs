using System;
using System.Collections;
using Ixlevik.RpFramework.Server.Core;
using Ixlevik.RpFramework.Metaschema;
using System.ComponentModel;


using Ixlevik.Valdelin.StackManager.Fsm;
using Ixlevik.Valdelin.StackManager.SharedTools;
using Ixlevik.Valdelin.ChassisManager;

namespace Ixlevik.Valdelin.StackManager
{
	/// <summary>
	/// Per-port-group settings for the DNS plugin; currently only the PCPU log level.
	/// </summary>
	public abstract class SM_DNSPluginPortGroupDataSkeleton : PortGroupDatawAssociates
	{		
		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:eventChanging:definition of event that is fired before property change</skeletonGenerator>
		#region implementation of EventXXXChanging
		public event ValueChangeHandler EventPcpuLogLevelChanging;
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:eventChanged:definition of event that is fired after property change</skeletonGenerator>
		#region implementation of EventXXXChanged
		public event ValueChangeHandler EventPcpuLogLevelChanged;
		#endregion
	
		public static readonly SchemaNode ms_metaSchema;
		public static readonly ReadOnlyDictionary<string, PropertyMetadata> ms_propertyMetadataMap;
		protected static readonly Hashtable ms_Methods;
		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:staticConstructor:Static constructor that initializes the meta-schema for the class</skeletonGenerator>
		#region implementation of staticConstructor
		static SM_DNSPluginPortGroupDataSkeleton()
		{
			ms_Methods = null;
			// The method table is inherited by copy from PortGroupDatawAssociates, so later
			// changes to the base table do not show up here.
			ms_Methods = (Hashtable)PortGroupDatawAssociatesSkeleton.ms_Methods.Clone();
			ms_propertyMetadataMap = PropertyMetadata.GetPropertiesMetadata(typeof(SM_DNSPluginPortGroupDataSkeleton));
			ms_metaSchema = new SchemaNode(typeof(SM_DNSPluginPortGroupData), ms_propertyMetadataMap);
		}
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:defaultConstructor:Default constructor that initializes properties</skeletonGenerator>
		#region implementation of defaultConstructor
		public SM_DNSPluginPortGroupDataSkeleton()
		{	
			// The property is created eagerly so that Dispose and the accessors always find it.
			this.m_pcpuLogLevel = new PropertyString(this, "pcpuLogLevel");
		}
		#endregion	

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:dispose:Performs actual cleanup work</skeletonGenerator>
		#region implementation of dispose
		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in finally so that the base cleanup still happens if disposing the
			// property throws.
			try
			{
				if (disposing)
				{
					m_pcpuLogLevel.Dispose();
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
		/// template:Property:scalar</skeletonGenerator>
		#region implementation of the <pcpuLogLevel property>

		protected PropertyString m_pcpuLogLevel;
		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:typedProperty:Scalar property</skeletonGenerator>
        [SerializableProperty]
        [Help("PCPU log level")]
		[Ixlevik.RpFramework.Metaschema.DefaultValue("1")]
		[Choices(false, "Error", "0", "", "Warn", "1", "", "Trace", "2", "", "Info", "3", "", "Debug", "4", "")]
        #region implementation of pcpuLogLevel
        [Description("PCPU log level")]
		public string pcpuLogLevel
		{
			get 
			{
				InitOnce();

				return this.m_pcpuLogLevel.Value; 
			}
			set
			{
				InitOnce();

				// optimization
				object oldValue = this.m_pcpuLogLevel.Value;
				// Assigning an equal value raises no events and makes no write.
				if (Object.Equals(oldValue, value))
					return; // nothing to do


				// The Changing event fires synchronously, before the store, and is suppressed when
				// the context disables events.
				if (EventPcpuLogLevelChanging != null && !(ExecContext.CurrentContext.DisableEvents))
					EventPcpuLogLevelChanging(this, new ValueChangeEvent(m_pcpuLogLevel.Name, oldValue, value));

				this.m_pcpuLogLevel.Value = value; 

				// The Changed event goes through the context's event processing rather than being
				// invoked directly, and it is not gated on DisableEvents here.
				if (EventPcpuLogLevelChanged != null)
					ExecContext.CurrentContext.ProcessEvent(EventPcpuLogLevelChanged, this, new ValueChangeEvent(m_pcpuLogLevel.Name, oldValue, value));

			}
		}
		#endregion
		#endregion
	

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:getRemoteMethodStatic:Provides static information regarding methods of this object</skeletonGenerator>
		#region implementation of getRemoteMethodStatic
		public static XRemoteMethod GetRemoteMethodStatic(string i_fingerprint)
		{
			return (XRemoteMethod)ms_Methods[i_fingerprint];
		}
		#endregion

		/// <skeletonGenerator internal="false" visibilty="public">
		/// template:getRemoteMethodOverride:Provides static information regarding methods of this object</skeletonGenerator>
		#region implementation of getRemoteMethod
		public override XRemoteMethod GetRemoteMethod(string i_fingerprint)
		{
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
		/// template:getClassInfo:Runtime class info path</skeletonGenerator>
		#region implmentation of _classInfo
		public static Ixlevik.RpFramework.Server.Core.PackageManager.ClassInfo _classInfo
		{
			get
			{
				// The list stays empty; the class info reports no methods of its own beyond the
				// inherited ones.
				ArrayList ownMethods = new ArrayList();
				return new Ixlevik.RpFramework.Server.Core.PackageManager.ClassInfo(Ixlevik.Valdelin.StackManager.PortGroupDatawAssociatesSkeleton._classInfo, typeof(Ixlevik.Valdelin.StackManager.SM_DNSPluginPortGroupData), 1, false, ownMethods, "");
			}
		}
		#endregion

	}
}
