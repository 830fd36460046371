/*
 * Port-group data for SM_DNSPlugin. Its static constructor registers this type with PortGroup as
 * the data for SM_DNSPlugin, each instance runs InitOnce when constructed, and TargetType reports
 * SM_DNSPlugin.
 */
using System;
using Ixlevik.RpFramework.Server.Core;
using Ixlevik.RpFramework.Metaschema;

using Ixlevik.Valdelin.StackManager.Fsm;
using Ixlevik.Valdelin.StackManager.SharedTools;
using Ixlevik.Valdelin.ChassisManager;

namespace Ixlevik.Valdelin.StackManager
{
	/// <summary>
	/// PortGroupData that associates with SM_DNSPlugin
	/// </summary>
	public class SM_DNSPluginPortGroupData : SM_DNSPluginPortGroupDataSkeleton 
	{
        public static bool StaticInitOnce = false;

        public SM_DNSPluginPortGroupData()
        {
            InitOnce();
        }

        static SM_DNSPluginPortGroupData()
        {
            PortGroup.RegisterPortGroupSpecificDataType(typeof(SM_DNSPlugin), typeof(SM_DNSPluginPortGroupData));
        }

		public override Type TargetType { get { return typeof(SM_DNSPlugin); } }
	}
}
