/*
 * User-facing error text for a sub-user name that is already taken.
 */
namespace Evbelio.Mobile.Constants
{
    public static class CreateSubUserPageStrings
    {
        public const string NameNotUnique = "Name already exists. Please input unique name";
    }
}
