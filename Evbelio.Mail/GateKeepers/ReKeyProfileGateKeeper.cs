/*
 * Gatekeeper whose constructor fixes GateType to ReKeyProfile; no other members.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Evbelio.Mail.GateKeepers
{
    public class ReKeyProfileGateKeeper : BasicGateKeeper
    {
        public ReKeyProfileGateKeeper() : base(GateKeeperType.ReKeyProfile)
        {
        }
    }
}
