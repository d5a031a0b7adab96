/*
 * Holds the base server address; it is a mutable static field rather than a constant, so code can
 * change it at run time.
 */
namespace Evbelio.Mobile.Constants
{
    public class ServerRoot
    {
        public static string ServerRootURL="https://www.messaging-service.example";
    }
}
