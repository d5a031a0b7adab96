/*
 * Gatekeeper whose constructor fixes GateType to RequestNewProfile; it adds nothing to
 * BasicGateKeeper.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Evbelio.Mail.GateKeepers
{
    public class NewProfileRequestGateKeeper : BasicGateKeeper
    {
        public NewProfileRequestGateKeeper() : base(GateKeeperType.RequestNewProfile)
        {
        }
    }
}
