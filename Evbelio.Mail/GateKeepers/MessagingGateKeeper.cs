/*
 * Messaging gatekeeper that adds an IP address, an outcome and an error message.
 */
using Newtonsoft.Json;

namespace Evbelio.Mail.GateKeepers
{
    public class MessagingGateKeeper : BasicGateKeeper
    {
        public MessagingGateKeeper() : base(GateKeeperType.Messaging)
        {
        }

        public string IPAddress { get; set; }
        /// <summary>
        /// Nullable, so an unset outcome stays distinct from true or false.
        /// </summary>
        public bool? Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
