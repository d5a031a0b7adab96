/*
 * Four profile tiers; member order fixes their numeric values, Basic being 0.
 */
namespace Evbelio.Mail
{
    public enum ProfileType
    {
        Basic,
        Standard,
        Enhanced,
        Max
    }
}
