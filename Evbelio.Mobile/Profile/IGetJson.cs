/*
 * Single-method contract: GetJson takes no arguments and returns a string.
 */
namespace Evbelio.Mobile.Profile
{
    public interface IGetJson
    {
        string GetJson();
    }
}
