/*
 * Runs a DNS protocol on the ports beneath it by building IM directives and applying them through
 * the port group's IM executor. Validation computes range and session id offsets from the
 * SM_DNSPlugin instances ahead of this one in the port group, then validates each range.
 * Configuring splits the IP ancestor's distribution into per-range port slices, then loads,
 * initializes, configures and starts the protocol per port in ordered batches. Deconfiguring stops
 * and unloads the protocol and clears the slices. IP queries go to the nearest IpProvider
 * ancestor, and statistics ids come from the offsets and the slices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixlevik.RpFramework.Server.Core;
using Ixlevik.RpFramework.Metaschema;
using System.Reflection;

using Ixlevik.Valdelin.StackManager.Fsm;
using Ixlevik.Valdelin.StackManager.SharedTools;
using Ixlevik.Valdelin.ChassisManager;

namespace Ixlevik.Valdelin.StackManager
{
	/// <summary>
	/// manages a collection of DNS ranges
	/// </summary>
	[PluginName("SM_DNS")]
    [DuplicateMacRange(Allow = true)]
    [UseBaseStyles("IpV4V6Plugin", "DualStackIPPlugin")]
    [PluginCategory("DNS")]
    [PluginDescription("StackManager's DNS")]
    [PluginApplications(eApplications.MacCycle)]
	public class SM_DNSPlugin : SM_DNSPluginSkeleton, IOneToOneRangeProvider
	{		
        #region static

        public static bool StaticInitOnce = true;

        /// <summary>
        /// A static constructor runs once, before the first instance or static member use, so the
        /// type is registered with SMSession without an explicit call.
        /// </summary>
        static SM_DNSPlugin()
        {
            SMSession.RegisterPlugin(typeof(SM_DNSPlugin));
        }

        #endregion

        #region other

        /// <summary>
        /// Created in the constructor, initialized in OnInitOnce and handed out through
        /// OneToOneRangeHelper.
        /// </summary>
        private OneToOneRangeHelper m_1_1Helper;

        /// <summary>
        /// Cache for IsIratGnStack; null means not yet computed. Only a fully evaluated answer is
        /// stored, so the early false results are retried on the next read.
        /// </summary>
        private bool? m_isIrat;

        /// <summary>
        /// Both lookups use an as-cast, so each yields null when no such ancestor exists; callers
        /// try DualStackIpPlugin first and fall back to IpPlugin.
        /// </summary>
        private IpV4V6Plugin IpPlugin { get { return GetAncestor(typeof(IpV4V6Plugin)) as IpV4V6Plugin; } }
        private DualStackIPPlugin DualStackIpPlugin { get { return GetAncestor(typeof(DualStackIPPlugin)) as DualStackIPPlugin; } }

        /// <summary>
        /// Resolved anew on every read. The L2 plugin comes from the dual-stack ancestor if
        /// present, else from the IP ancestor, and its distributor supplies the ports. Without an
        /// L2 plugin or distributor, all ports of the port group are used. This list order gives
        /// the port indexes stored in PortSubrange.
        /// </summary>
        private System.Collections.ArrayList PortDescriptions
        {
            get
            {
                System.Collections.ArrayList interfaces = null;
                Layer2Plugin layer2 = DualStackIpPlugin != null ? DualStackIpPlugin.L2Plugin : IpPlugin != null ? IpPlugin.L2Plugin : null;

                if (layer2 != null && layer2.Distributor != null)
				{
                    interfaces = layer2.Distributor.GetPortDescriptions(this);
				}
                else
                {
                    interfaces = PortGroup.GetPortDescriptions();
				}
                return interfaces;
            }
        }

        /// <summary>
        /// True only when the L2 plugin's parent is a LayerPlugin whose runtime type is named
        /// EGTPPlugin and whose IsInterRat property, found by reflection, reads true; the
        /// &amp;&amp; order reads the property only after confirming it exists.
        /// </summary>
        public bool? IsIratGnStack
        {
            get
            {
                if (!m_isIrat.HasValue)
                {
                    if (L2Plugin == null)
                        return false; // IpPlugin & L2 cache assignment not initialized

                    LayerPlugin layer = L2Plugin.GetParent() as LayerPlugin;
                    if (layer == null)
                        return false; // IpPlugin & L2 parent not initialized

                    PropertyInfo irat = layer.GetType().GetProperty("IsInterRat");
                    m_isIrat = irat != null && (bool)irat.GetValue(layer, null) && layer.GetType().Name == "EGTPPlugin";
                }
                return m_isIrat;
            }
        }
        /// <summary>
        /// The capture group keeps the matched digits in the split result, and the lookahead limits
        /// the match to the last run of digits. For "Rel 2019" the parts are "Rel ", "2019" and "",
        /// so 2019 is returned. With no digits or an empty string nothing parses and the result is
        /// -1. specVersion must not be null.
        /// </summary>
        private static Int32 GetYearFromSpecVersion(string specVersion)
        {
            string[] parts = System.Text.RegularExpressions.Regex.Split(specVersion, @"(\d+)(?!.*\d)");
            Int32 specYear;
            foreach (string part in parts)
            {
                if (!string.IsNullOrEmpty(part))
                    if (Int32.TryParse(part, out specYear))
                        return specYear;

            }
            return -1;
        }
        /// <summary>
        /// Compares the trailing number of the L2 parent layer's non-public SpecVersion with
        /// i_spec. For i_spec 2015 and "Rel 2019" the result is true. A version without digits
        /// gives -1, and so false for any i_spec of zero or more.
        /// </summary>
        public bool IsEqualOrNewerSpec(int i_spec)
        {
            if (L2Plugin == null)
                return false; // L2 cache assignment not initialized

            LayerPlugin layer = L2Plugin.GetParent() as LayerPlugin;
            if (layer == null)
                return false; // only L2 parent not initialized

            PropertyInfo prop = layer.GetType().GetProperty("SpecVersion", BindingFlags.Instance | BindingFlags.NonPublic);
            string specVersion = (string)prop.GetValue(layer, null);

            return GetYearFromSpecVersion(specVersion) >= i_spec;
        }

        /// <summary>
        /// Set during OnValidate(eValidateMode) and read for layer-config and statistics ids; both
        /// stay 0 for the first SM_DNSPlugin in the port group.
        /// </summary>
        internal int RangeIdOffset { get; private set; }
        internal int SessionIdOffset { get; private set; }

        #endregion

        /// <summary>
        /// The Contains check keeps this plugin from being added twice when OnGetAboveER hands it
        /// the same list again.
        /// </summary>
        public SM_DNSPlugin()
            : base()
        {
            m_1_1Helper = new OneToOneRangeHelper(this);
            OnGetAboveER += new OnGetAboveErEvent((list) => { if (!list.Contains(this)) list.Add(this); });
        }

        public SM_DNSPluginPortGroupData DNSPortGroupData { get { return this.PortGroupData as SM_DNSPluginPortGroupData; } }

        #region Lifecycle Methods

        protected override void OnValidate(FsmJob i_job)
        {
            base.OnValidate(i_job);
            Session.ClientLogInfo("Validating DNSPlugin");
        }

        /// <summary>
        /// Offsets are recomputed on every validation, before each range's OnValidate and the base
        /// validation.
        /// </summary>
        protected override void OnValidate(RpFramework.XProtocolObjectSkeleton.eValidateMode i_mode)
        {
            UpdateRangeAndSessionOffsets();

            foreach (SM_DNSRange range in dnsRangeList)
            {
                range.OnValidate();
            }

            base.OnValidate(i_mode);
        }

        /// <summary>
        /// Sends four batches, each applied before the next is built. Every port therefore has the
        /// protocol loaded and layer-initialized before layer-config arrives, and all range
        /// directives are in place before apply-config and start. The shared list is cleared after
        /// each apply so no batch resends earlier directives.
        /// </summary>
        protected override void OnConfigurePorts(FsmJob i_job)
        {
            base.OnConfigurePorts(i_job);

            Session.ClientLogInfo("Configuring DNSPlugin");

            // Must come before the range batch, whose directives are built from the Distribution
            // slices filled here.
            UpdateDistribution();

            ArrayList lIMCmd = new ArrayList();
            foreach (PortDescription port in PortDescriptions)
            {
                /* load the protocol in Protocol Server */
                IMDirective loadProtocolOnPort = new IMDirective(this.PluginType, port, "ixim-load-protocol");
                loadProtocolOnPort.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                loadProtocolOnPort.addTagLn("protocol", "sm_dns");
                lIMCmd.Add(loadProtocolOnPort.wrapRequestTag());
                
                /* call layer-initialize in protocol */
                IMDirective createProtocolHandler = new IMDirective(this.PluginType, port, "ixim-pass");
                createProtocolHandler.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                createProtocolHandler.addLn("<batch>");
                createProtocolHandler.addTagLn("layer-initialize", "");
                createProtocolHandler.addLn("</batch>");
                lIMCmd.Add(createProtocolHandler.wrapRequestTag());
            }
            PortGroup.IMExec.ApplyIMDirectives(lIMCmd);
            lIMCmd.Clear();

            foreach (PortDescription port in PortDescriptions)
            {
                /* init general data */
                IMDirective initGeneral = new IMDirective(this.PluginType, port, "ixim-pass");
                initGeneral.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                initGeneral.addLn("<batch>");
                initGeneral.addLn("<layer-config>");
                // These come from the latest validation, so validation must run before configuring
                // for them to be current.
                initGeneral.addTagLn("rangeIdOffset", this.RangeIdOffset);
                initGeneral.addTagLn("sessionIdOffset", this.SessionIdOffset);
                initGeneral.addLn("</layer-config>");
                initGeneral.addLn("</batch>");
                lIMCmd.Add(initGeneral.wrapRequestTag());
            }
            PortGroup.IMExec.ApplyIMDirectives(lIMCmd);
            lIMCmd.Clear();

            foreach (SM_DNSRange range in dnsRangeList)
            {
                // Disabled ranges send nothing; an enabled range sends one directive per port
                // slice, so a range with no slices sends none.
                if (range.enabled)
                {
                    foreach (IpDistributionInfo distribution in range.Distribution.Values)
                    {
                        lIMCmd.Add(range.GetImDirective(distribution));
                    }
                }
            }
            PortGroup.IMExec.ApplyIMDirectives(lIMCmd);
            lIMCmd.Clear();

            foreach (PortDescription port in PortDescriptions)
            {
                /* apply range config */
                IMDirective applyConfig = new IMDirective(this.PluginType, port, "ixim-pass");
                applyConfig.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                applyConfig.addLn("<batch>");
                applyConfig.addTagLn("apply-config", "");
                applyConfig.addLn("</batch>");
                lIMCmd.Add(applyConfig.wrapRequestTag());

                /* start the protocol */
                IMDirective startProtocol = new IMDirective(this.PluginType, port, "ixim-start-protocol");
                startProtocol.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                lIMCmd.Add(startProtocol.wrapRequestTag());
            }
            PortGroup.IMExec.ApplyIMDirectives(lIMCmd);

            Session.ClientLogInfo("Configured DNSPlugin");
        }

        /// <summary>
        /// Sends clear-stats to the protocol on each port, in one batch, after the base statistics
        /// are cleared.
        /// </summary>
        public override void OnClearStats()
        {
            base.OnClearStats();

            ArrayList lIMCmd = new ArrayList();
            foreach (PortDescription port in PortDescriptions)
            {
                IMDirective clearStats = new IMDirective(this.PluginType, port, "ixim-pass");
                clearStats.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                clearStats.addLn("<batch>");
                clearStats.addTagLn("clear-stats", "");
                clearStats.addLn("</batch>");
                lIMCmd.Add(clearStats.wrapRequestTag());
            }
            PortGroup.IMExec.ApplyIMDirectives(lIMCmd);

            Session.ClientLogInfo("Cleared DNSPlugin stats");
        }

        protected override void OnDeconfigurePorts(FsmJob i_job)
        {
            base.OnDeconfigurePorts(i_job);

            Session.ClientLogInfo("Deconfiguring DNSPlugin");

            ArrayList lIMCmd = new ArrayList();
            // Each port gets the reverse of the configure order: stop, layer-deinitialize, then
            // unload, all in a single batch.
            foreach (PortDescription port in PortDescriptions)
            {
                /* stop the protocol */
                IMDirective stopProtocol = new IMDirective(this.PluginType, port, "ixim-stop-protocol");
                stopProtocol.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                lIMCmd.Add(stopProtocol.wrapRequestTag());

                /* call layer-deinitialize in protocol */
                IMDirective removeProtocolHandler = new IMDirective(this.PluginType, port, "ixim-pass");
                removeProtocolHandler.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                removeProtocolHandler.addLn("<batch>");
                removeProtocolHandler.addTagLn("layer-deinitialize", "");
                removeProtocolHandler.addLn("</batch>");
                lIMCmd.Add(removeProtocolHandler.wrapRequestTag());

                /* Remove the protocol in Protocol Server */
                IMDirective unloadProtocolOnPort = new IMDirective(this.PluginType, port, "ixim-unload-protocol");
                unloadProtocolOnPort.addTagLn("protocol-id", im_ProvideIdForStacking(port));
                lIMCmd.Add(unloadProtocolOnPort.wrapRequestTag());
            }
            PortGroup.IMExec.ApplyIMDirectives(lIMCmd);

            // With the slices cleared, GetStatsConfigInfo lists no interfaces until the next
            // configure.
            ResetDistribution();

            Session.ClientLogInfo("Deconfigured DNSPlugin");
        }
        #endregion

        protected override void OnInitOnce()
        {
            base.OnInitOnce();

            m_1_1Helper.OnInitOnce();
        }

        #region IOneToOneRange
        /// <summary>
        /// Only dnsRangeList is offered to the one-to-one range helper.
        /// </summary>
        public PropertyObjectList[] GetRangeLists()
        {
            return new PropertyObjectList[] { this.dnsRangeList };
        }
        public void LinkRange(ServerObjectBase i_myRange, IOneToOneRangeProvider i_owner, ServerObjectBase i_otherRange)
        {
        }
        public OneToOneRangeHelper OneToOneRangeHelper { get { return m_1_1Helper; } }
        #endregion

        /// <skeletonGenerator internal="false" visibilty="public">
        /// template:getIpDistributionList-override:Resolves IP address space distribution</skeletonGenerator>
        #region implementation of getIpDistributionList
        public override ArrayList GetIpDistributionList()
        {
            // This and the three overrides below forward to the nearest IpProvider ancestor; the
            // as-cast yields null if there is none, so that ancestor is required.
            IpProvider parent = GetAncestor(typeof(IpProvider)) as IpProvider;
			return parent.GetIpDistributionList();
        }
        #endregion

        /// <skeletonGenerator internal="false" visibilty="public">
        /// template:getReservedInterfaceRanges-override:Resolves IP address space that has been allocated</skeletonGenerator>
        #region implementation of getReservedInterfaceRanges
        public override ArrayList GetReservedInterfaceRanges()
        {
            IpProvider parent = GetAncestor(typeof(IpProvider)) as IpProvider;
			return parent.GetReservedInterfaceRanges();
        }
        #endregion

        /// <skeletonGenerator internal="false" visibilty="public">
        /// template:getIpCount-override:Provides number of IP allocated to the object</skeletonGenerator>
        #region implementation of getIpCount
        public override int GetIpCount()
        {
            IpProvider parent = GetAncestor(typeof(IpProvider)) as IpProvider;
			return parent.GetIpCount();
        }
        #endregion

        /// <skeletonGenerator internal="false" visibilty="public">
        /// template:getIpToIpInfoMap-override:Provides IP-to-IpInfo map</skeletonGenerator>
        #region implementation of getIpToIpInfoMap
        public override Hashtable GetIpToIpInfoMap()
        {
            IpProvider parent = GetAncestor(typeof(IpProvider)) as IpProvider;
			return parent.GetIpToIpInfoMap();
        }
        #endregion

        /// <summary>
        /// Adds the DNS and pscore packages to those gathered by the base class.
        /// </summary>
        protected override void GetDoDPackages(Dictionary<string, PackageInfo> i_packages)
        {
            base.GetDoDPackages(i_packages);
            string tarLocation = base.GetTarLocation("ixsm_dns.tar");
            StackPlugin.AddDoDPackage(i_packages, tarLocation);
            tarLocation = base.GetTarLocation("ixsm_pscore.tar");
            StackPlugin.AddDoDPackage(i_packages, tarLocation);
        }

        /// <summary>
        /// Each distribution entry goes to the range at its GetRangeIndex position in dnsRangeList.
        /// It is keyed by the port's index in PortDescriptions (-1 if absent) and starts at the
        /// running count already placed in that range. For range 0, getting 10 addresses on port A
        /// and then 6 on port B gives the slices (A, 0, 10) and (B, 10, 6). IpPlugin is expected to
        /// exist when there is no dual-stack ancestor.
        /// </summary>
        private void UpdateDistribution()
        {
            // Without the reset, slices from an earlier configure would stay beside the new ones.
            ResetDistribution();

            ArrayList interfaces = PortDescriptions;
            ArrayList ipDistributionList = DualStackIpPlugin != null ? DualStackIpPlugin.GetIpDistributionList() : IpPlugin.GetIpDistributionList();

            Dictionary<int, int> lastIpInRangeDic = new Dictionary<int, int>();
            foreach (IpDistributionInfo ipDistributionInfo in ipDistributionList)
            {
                int iRangeIndex = ipDistributionInfo.ipRange.GetRangeIndex();
                int iPortIndex = interfaces.IndexOf(ipDistributionInfo.portDesc);
                int startIp;
                if (!lastIpInRangeDic.TryGetValue(iRangeIndex, out startIp))
                {
                    lastIpInRangeDic[iRangeIndex] = startIp = 0;
                }

                SM_DNSRange range = dnsRangeList[iRangeIndex];
                PortSubrange ps = new PortSubrange(iPortIndex, startIp, (int)ipDistributionInfo.count);
                range.Distribution[ps] = ipDistributionInfo;



                lastIpInRangeDic[iRangeIndex] += (int)ipDistributionInfo.count;
            }


        }

        /// <summary>
        /// Sums over the port group's SM_DNSPlugin instances in collector order, stopping at this
        /// one. If the earlier plugins have 2 enabled ranges with 100 addresses and 1 with 50, this
        /// plugin gets RangeIdOffset 3 and SessionIdOffset 150.
        /// </summary>
        private void UpdateRangeAndSessionOffsets()
        {
            this.RangeIdOffset = 0;
            this.SessionIdOffset = 0;
            LayerAndHiddenPluginCollector c = new LayerAndHiddenPluginCollector(PortGroup, typeof(SM_DNSPlugin));
            foreach (SM_DNSPlugin dnsPlugin in c.Elements)
            {
                if (dnsPlugin == this)
                    break;

                this.RangeIdOffset += dnsPlugin.GetEnabledRangeCount();
                this.SessionIdOffset += dnsPlugin.GetEnabledSessionCount();
            }
        }

        internal int GetEnabledRangeCount()
        {
            return this.dnsRangeList.Cast<SM_DNSRange>().Count(r => r.enabled);
        }

        /// <summary>
        /// The total IpCount of enabled ranges is the number of session ids this plugin adds to the
        /// offsets of later plugins.
        /// </summary>
        internal int GetEnabledSessionCount()
        {
            return (int)this.dnsRangeList.Cast<SM_DNSRange>().Where(r => r.enabled).Select(r => r.IpCount).Sum();
        }
        /// <summary>
        /// Called at the start of UpdateDistribution and at the end of deconfiguring.
        /// </summary>
        private void ResetDistribution()
        {
            foreach (SM_DNSRange range in dnsRangeList)
            {
                range.Distribution.Clear();
            }
        }

        protected override PluginStatPublisherDefsList GetStatPublisherDefs()
        {
            var lPluginStatPublisherDefsList = new PluginStatPublisherDefsList();
            lPluginStatPublisherDefsList.Add(DNSStatPublisherDefs.Instance);
            return lPluginStatPublisherDefsList;
        }

        /// <summary>
        /// Only enabled ranges with resolveDns add interfaces, one per port slice. rangeId is
        /// RangeIdOffset plus the range index. interfaceId is SessionIdOffset plus a per-port
        /// counter that grows by each slice's count across ranges in list order. With offset 150, a
        /// 10-address slice on port 0 in range 0 gets 150, and a later slice on port 0 gets 160.
        /// </summary>
        protected override PluginStatPublisherDefs.ConfigInfo GetStatsConfigInfo(string ProtocolValue)
        {
            var lConfigInfo = new PluginStatPublisherDefs.ConfigInfo();
            var sess_map = new Dictionary<int, int>();

            foreach (SM_DNSRange range in this.dnsRangeList)
            {
                if (range.enabled && range.resolveDns)
                {
                    foreach (KeyValuePair<PortSubrange, IpDistributionInfo> item in range.Distribution)
                    {
                        PortSubrange ps = item.Key;
                        IpDistributionInfo dni = item.Value;

                        int sess_id;
                        if (!sess_map.TryGetValue(ps.PortIndex, out sess_id))
                        {
                            sess_map[ps.PortIndex] = sess_id = 0;
                        }
                        var lInterfaceInfo = new PluginStatPublisherDefs.PluginInterfaceInfo();
                        lInterfaceInfo.port = dni.portDesc;
                        lInterfaceInfo.range = range;
                        lInterfaceInfo.rangeId = RangeIdOffset + range.GetRangeIndex();
                        lInterfaceInfo.index = ps.startIndex;
                        lInterfaceInfo.count = ps.count;
                        lInterfaceInfo.interfaceId = SessionIdOffset + sess_id;
                        lConfigInfo.interfaces.Add(lInterfaceInfo);
                        sess_map[ps.PortIndex] += ps.count;
                    }

                }
            }

            return lConfigInfo;
        }
    }
}
