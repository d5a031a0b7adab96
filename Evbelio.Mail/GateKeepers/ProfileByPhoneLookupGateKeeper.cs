/*
 * Gatekeeper whose constructor fixes GateType to ProfileByPhoneLookup.
 */
namespace Evbelio.Mail.GateKeepers
{
    public class ProfileByPhoneLookupGateKeeper : BasicGateKeeper
    {
        public ProfileByPhoneLookupGateKeeper() : base(GateKeeperType.ProfileByPhoneLookup)
        {
        }
    }
}
