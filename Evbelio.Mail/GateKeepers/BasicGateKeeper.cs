/*
 * Base for every gatekeeper: carries client profile info plus a GateType set once by each subclass
 * constructor.
 */
using Newtonsoft.Json;

namespace Evbelio.Mail.GateKeepers
{
    public class BasicGateKeeper
    {
        public BasicIndividualProfile ClientInfo { get; set; }

        /// <summary>
        /// Lets Json.NET restore GateType on deserialization despite the private setter.
        /// </summary>
        [JsonProperty()]
        public GateKeeperType GateType { get; private set; }

        public BasicGateKeeper(GateKeeperType keeperType)
        {
            GateType = keeperType;
        }
    }
}
