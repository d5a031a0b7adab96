/*
 * Result of a biometric password operation: the password, a success flag and an error message.
 */
namespace Evbelio.Mobile.BioMetrics
{
    public class BiometricsStore
    {
        public string Password { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }

        public BiometricsStore() { }
    }
}
