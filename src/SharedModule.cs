/*
 * A base module whose lifecycle methods and master-availability callbacks do nothing, except that
 * Initialize reports success. A derived class overrides only the virtual members it needs.
 */
namespace Torrimex.Navsuite.SharedLocalModules
{
    using System.Security.Permissions;

    using Torrimex.Navsuite.ServerStatusTracking;

    public class SharedModule : ISharedModule, IMasterAvailabilityHandler
    {
        /// <summary>
        /// Creating an instance demands, through code access security, that callers on the stack
        /// carry the strong-name identity with this public key. A failed demand throws a security
        /// exception.
        /// </summary>
        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = "00240000048000009400000006020000002400005253413100040000010001006F1F6A263BACCEBA23AA9400DDE9354FE7779BF2CB7B79813971BCD9A66FB23692ACA9BC3786937DBF9FAC296E6C407C4EB3B71DFD8703A10311512639EF1A18B557EC1D8E2984EDA208E4C0D41B8D779552CB4795B0958EDECE2F0969A297CA6DCEA5D1A3DB09FB9CCB0D044BBDA1654CCFFDEBF8EF5A0E0DDB57885F4394C0")]
        public SharedModule()
        {
        }

        /// <summary>
        /// Returning true means a subclass that does not override this counts as initialized.
        /// </summary>
        public virtual bool Initialize()
        {
            return true;
        }

        public virtual void Suspend()
        {
        }

        public virtual void Resume()
        {
        }

        public virtual void ShutDown()
        {
        }

        public virtual void HandleMasterStartingLocally()
        {
        }

        public virtual void HandleMasterAvailable()
        {
        }

        public virtual void HandleMasterUnavailable()
        {
        }
    }
}
