/*
 * Gatekeeper whose constructor fixes GateType to CreateNewProfile.
 */
namespace Evbelio.Mail.GateKeepers
{
    public class NewProfileCreateGateKeeper : BasicGateKeeper
    {
        public NewProfileCreateGateKeeper() : base(GateKeeperType.CreateNewProfile)
        {
        }
    }
}
