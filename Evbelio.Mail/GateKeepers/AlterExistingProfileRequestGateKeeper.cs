/*
 * Gatekeeper whose constructor fixes GateType to RequestAlterProfile; otherwise it is identical to
 * BasicGateKeeper.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Evbelio.Mail.GateKeepers
{
    public class AlterExistingProfileRequestGateKeeper : BasicGateKeeper
    {
        public AlterExistingProfileRequestGateKeeper() : base(GateKeeperType.RequestAlterProfile)
        {
        }
    }
}
