/*
 * File names for the locally stored main profile and the sub-user profiles.
 */
namespace Evbelio.Mobile.Constants
{
    public static class ProfileConstants
    {
        public const string LocalProfileFileName = "EvbelioProfile.dat";
        public const string LocalSubUsersProfileFileName = "EvbelioSubUserProfiles.dat";
    }
}
