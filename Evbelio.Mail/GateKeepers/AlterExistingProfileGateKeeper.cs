/*
 * Gatekeeper whose GateType is fixed to AlterProfile by its constructor; it adds no members.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Evbelio.Mail.GateKeepers
{
    public class AlterExistingProfileGateKeeper : BasicGateKeeper
    {
        public AlterExistingProfileGateKeeper() : base(GateKeeperType.AlterProfile)
        {
        }
    }
}
