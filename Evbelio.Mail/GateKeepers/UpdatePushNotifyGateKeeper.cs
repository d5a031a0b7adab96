/*
 * Gatekeeper whose constructor fixes GateType to UpdatePushNotify.
 */
namespace Evbelio.Mail.GateKeepers
{
    public class UpdatePushNotifyGateKeeper : BasicGateKeeper
    {
        public UpdatePushNotifyGateKeeper() : base(GateKeeperType.UpdatePushNotify)
        {
        }
    }
}
