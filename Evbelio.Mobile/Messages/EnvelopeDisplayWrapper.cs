/*
 * Pairs a transport envelope with new and flagged states; every member is private.
 */
using Evbelio.Mail.Transport;

namespace Evbelio.Mobile.Messages
{
    class EnvelopeDisplayWrapper
    {
        SimpleTransportEnvelope STE { get; set; }
        bool IsNew { get; set; }
        bool IsFlag { get; set; }
    }
}
