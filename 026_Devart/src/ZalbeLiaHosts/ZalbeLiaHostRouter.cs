using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using HostManagement;
using WpfHostIntegration;
using WpfKuelBGCDPoaOeDiQ;

namespace ZalbeLiaHosts
{
    /// <summary>
    /// Passes editor sessions to the subscriber registered for their host type.
    /// </summary>
    internal class ZalbeLiaHostRouter : IHostManagerSubscriber, IDisposable
    {
        /// <summary>
        /// Maps each host type to the one subscriber that handles its sessions; filled only in the
        /// constructor, so only VS and SSMS sessions can be routed.
        /// </summary>
        private readonly Dictionary<ZalbeLiaHostType, IHostManagerSubscriber> _managersFactory =
            new Dictionary<ZalbeLiaHostType, IHostManagerSubscriber>();

        [MethodImpl( MethodImplOptions.NoInlining )]
        public ZalbeLiaHostRouter()
        {
            _managersFactory.Add(ZalbeLiaHostType.VS, new WpfZalbeLiaHost());
            _managersFactory.Add(ZalbeLiaHostType.SSMS, new WpfMessagesProvider());
        }

        /// <summary>
        /// Attaches the session manager to the subscriber for its host type.
        /// </summary>
        /// 
        /// <param name="manager">The session manager.</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void Attach( IHostManager manager ) {
            ZalbeLiaHostType hostType = manager.Host.HostType;
            // The indexer throws KeyNotFoundException for any host type without a registered
            // subscriber.
            _managersFactory[hostType].Attach( manager );
        }

        /// <summary>
        /// Detaches the session manager from the subscriber for its host type.
        /// </summary>
        /// 
        /// <param name="manager">The session manager.</param>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public void Detach( IHostManager manager ) {
            ZalbeLiaHostType hostType = manager.Host.HostType;
            // Looks up the same subscriber that Attach used, so a session is detached by the
            // handler it was attached to.
            _managersFactory[hostType].Detach( manager );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public void Dispose() {
            foreach (IHostManagerSubscriber factory in _managersFactory.Values) {
                factory.Dispose();
            }
            // Clearing after disposing leaves no disposed subscriber reachable, so a later Attach
            // or Detach throws instead of reaching one.
            _managersFactory.Clear();
        }
    }
}
