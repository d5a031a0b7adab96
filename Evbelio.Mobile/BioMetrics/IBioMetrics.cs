using System.Threading.Tasks;

namespace Evbelio.Mobile.BioMetrics
{
    public interface IBioMetrics
    {
        /// <summary>
        /// Check for biometric authentication prior to getting the password
        /// </summary>
        Task<BiometricsStore> GetPassword();

        /// <summary>
        /// Setting the password also encrypts it locally
        /// so that it can be secured with biometrics
        /// </summary>
        Task<BiometricsStore> SetPassword(string password);
    }
}
