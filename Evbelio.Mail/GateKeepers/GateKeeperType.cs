/*
 * Kinds of gatekeeper, one per subclass constructor; members are implicitly numbered from 0, so
 * reordering changes stored values.
 */
namespace Evbelio.Mail.GateKeepers
{
    public enum GateKeeperType
    {
        Messaging,
        CreateNewProfile,
        RequestNewProfile,
        AlterProfile,
        RequestAlterProfile,
        ReKeyProfile,
        RequestReKeyProfile,
        ProfileByPhoneLookup,
        ContactInvite,
        UpdatePushNotify
    }
}
