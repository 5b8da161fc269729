/*
 * Wraps one lease named "Edit" in a LeaseClient. Initialize creates the client, and every query,
 * hold and revoke method goes through it, so they only work between Initialize and ShutDown.
 * ShutDown and HandleMasterUnavailable both release the held lease. IsOtherEditingSelectedRoute
 * combines the lease state with the current selection.
 */
using Torrimex.Navsuite.LeaseManagement;
using System;


namespace Torrimex.Navsuite.SharedLocalModules
{
    #region LeaseHandler

    public class LeaseHandler : SharedModule
    {
        #region Private members
        private const string EditLease = "Edit";
        private LeaseClient _LeaseClient;
        #endregion

        #region SharedModule
        public override bool Initialize()
        {
            _LeaseClient = new LeaseClient("AppLeaseClient");
            return true;
        }
        public override void ShutDown()
        {
            // The lease is revoked before the client is dropped, because CancelLeases needs the
            // client.
            CancelLeases();
            _LeaseClient = null;
        }
        public override void HandleMasterUnavailable()
        {
            // We need to cancel the lease as there will be no one to cancel for us
            CancelLeases();
        }
        #endregion

        void CancelLeases()
        {
            CancelEditLease();
        }

        #region Edit lease
        public bool OtherHoldsEditLease()
        {
            return _LeaseClient.IsLeaseHeldByOther(EditLease);
        }

        public bool ThisHoldsEditLease()
        {
            return _LeaseClient.IsLeaseHeld(EditLease);
        }
        public bool RequestEditLease()
        {
            // The lease is held for 10 seconds. The returned lease object is discarded, and only
            // whether one came back is reported.
            Lease l = _LeaseClient.HoldLease(EditLease, TimeSpan.FromSeconds(10));
            return null != l;
        }

        public void CancelEditLease()
        {
            _LeaseClient.RevokeHeldLease(EditLease);
        }

        #endregion

        #region RoutesTracks
        public bool IsOtherEditingSelectedRoute()
        {
            Guid edited = SharedModuleManager.SelectionHandler.Edited;
            Guid selected = SharedModuleManager.SelectionHandler.SelectedRoute;
            // Guid.Empty is excluded so that having no edited item and no selected route does not
            // count as a match.
            return SharedModuleManager.LeaseHandler.OtherHoldsEditLease() && edited == selected && edited != Guid.Empty;
        }
        #endregion RoutesTracks

    }
    #endregion LeaseHandler
}
