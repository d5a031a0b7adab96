/*
 * Declares an internal class with no members in the Profile namespace.
 */
using Evbelio.ServiceClient.Transport;
using Evbelio.Mail;

namespace Evbelio.ServiceClient.Profile
{
    class CreateNewProfileHelper
    {
    }
}
