/*
 * Decides which controls the logged-in user may use, and loads saved sub-user profiles into a
 * bound collection. A main-account login gets every control. A delegate login is checked against
 * the permission type of its profile.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evbelio.Mobile.Profile;
using Xamarin.Forms;

namespace Evbelio.Mobile.SubUsers
{
    public class SubUserHelper
    {
        public enum ControlFunctionType { CanEdit, CanSend, ViewOnly, Admin, CanDelete }        
        
        public static string MainSubUserName = "Site Admin";

        public static void LoadSubUserList(ObservableCollection<LoadSubUserPrivateProfile> SubUsers)
        {

            // With no profiles file, the collection is left untouched rather than emptied.
            if (SubUserProfileManager.IsProfilesFileAvailable())
            {
                List<LoadSubUserPrivateProfile> SubUserProfiles = SubUserProfileManager.GetLoadSubProfiles();
                // Clearing and refilling the same instance, instead of assigning a new one, keeps
                // existing bindings to it live.
                SubUsers.Clear();
                foreach (var x in SubUserProfiles)
                {
                    SubUsers.Add(x);
                }
            }
        }

        public static bool ShouldBeEnabled(ControlFunctionType ControlType)
        {
            if (!OpenProfile.IsSubUserDelegateLogin)
                return true; //must be main account

            // Relies on SubUserInfo being set whenever a delegate login is flagged.
            return ShouldBeEnabled(OpenProfile.SubUserInfo.SubUserType, ControlType);
        }

        /// <summary>
        /// Permissions nest: Readonly allows only ViewOnly, Send adds CanSend, and Modify adds
        /// CanEdit. Admin and CanDelete are never granted to a delegate, and any other profile type
        /// gets nothing. For example, a Send delegate asking for CanEdit gets false.
        /// </summary>
        private static bool ShouldBeEnabled(SubUserPrivateProfileType subUserPrivateProfileType, ControlFunctionType ControlType)
        {
            switch (subUserPrivateProfileType)
            {
                case SubUserPrivateProfileType.Modify:
                    if (ControlType == ControlFunctionType.CanEdit || ControlType == ControlFunctionType.CanSend || ControlType == ControlFunctionType.ViewOnly)
                        return true;
                    else
                        return false;
                case SubUserPrivateProfileType.Readonly:
                    if (ControlType == ControlFunctionType.ViewOnly)
                        return true;
                    else
                        return false;
                case SubUserPrivateProfileType.Send:
                    if (ControlType == ControlFunctionType.CanSend || ControlType == ControlFunctionType.ViewOnly)
                        return true;
                    else
                        return false;
                default:
                    return false;
            }
        }
    }
}
