/*
 * Gatekeeper whose constructor fixes GateType to RequestReKeyProfile; it adds no members of its
 * own.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Evbelio.Mail.GateKeepers
{
    public class ReKeyProfileRequestGateKeeper : BasicGateKeeper
    {
        public ReKeyProfileRequestGateKeeper() : base(GateKeeperType.RequestReKeyProfile)
        {
        }
    }
}
