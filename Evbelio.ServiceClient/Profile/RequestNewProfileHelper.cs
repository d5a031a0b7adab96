/*
 * Declares an internal class with no members in the Profile namespace.
 */
using Evbelio.Mail;
using Evbelio.Mail.Transport;

using Evbelio.ServiceClient.Transport;
using Evbelio.ServiceClient.HeaderAuth;
using Evbelio.Mail.GateKeepers;

namespace Evbelio.ServiceClient.Profile
{
    class RequestNewProfileHelper
    {
    }
}
