/*
 * Sub-user profile levels with explicit values: Readonly 0, Modify 1, Send 2.
 */
namespace Evbelio.Mobile.Profile
{
    public enum SubUserPrivateProfileType { Readonly = 0, Modify = 1, Send = 2 };
}
