/*
 * Gatekeeper whose constructor fixes GateType to ContactInvite.
 */
namespace Evbelio.Mail.GateKeepers
{
    public class ContactInviteGateKeeper : BasicGateKeeper
    {
        public ContactInviteGateKeeper() : base(GateKeeperType.ContactInvite)
        {
        }
    }
}
