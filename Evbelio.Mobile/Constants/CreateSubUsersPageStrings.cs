/*
 * User-facing texts for managing sub-users: a delete failure, the add button label and an
 * invalid-password prompt.
 */
namespace Evbelio.Mobile.Constants
{
    public static class CreateSubUsersPageStrings
    {
        public const string UnableToDeleteSubUser = "Unable to delete selected user";
        public const string SubUserAddButtonText = "Add";
        public const string SubUserAddPasswordNotValid = "Please enter a valid password to proceed";
    }
}
