/*
 * Declares an internal class with no members in the Profile namespace.
 */
using Evbelio.ServiceClient.Transport;

namespace Evbelio.ServiceClient.Profile
{
    class ReKeyExistingProfileHelper
    {
    }
}
