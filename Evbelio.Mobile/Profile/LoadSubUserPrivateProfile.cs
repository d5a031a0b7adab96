/*
 * Builds, encrypts and reloads a sub-user's private profile, and the shared access that lets the
 * main user pass a password to the sub-user. GenerateNewSubUserProfile creates fresh keys and
 * copies the public ones into exportable string properties. GenerateCryptProfileJson then
 * password-encrypts the profile into JSON, and ProfileFromJson reverses that. GenerateSharedAccess
 * encrypts the main password under a key-agreement secret, which GetSharedAccess recomputes from
 * the sub-user's side.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evbelio.Mobile.Helpers;
using Xamarin.Forms;

namespace Evbelio.Mobile.Profile
{
    public class LoadSubUserPrivateProfile : PrivateProfilePackager, INotifyPropertyChanged
    {
        private string mainUserPK = string.Empty;
        public string MainUserPK
        {
            get { return mainUserPK; }
            set
            {
                mainUserPK = value;
                OnPropertyChanged();
            }
        }
        private SecureSharedAccess sharedAccess;
        public SecureSharedAccess SharedAccess
        {
            get { return sharedAccess; }
            set
            {
                sharedAccess = value;
                OnPropertyChanged();
            }
        }
        private string jsonSubUserPrivateProfile = string.Empty;
        public string JsonSubUserPrivateProfile
        {
            get { return jsonSubUserPrivateProfile; }
            set
            {
                jsonSubUserPrivateProfile = value;
                OnPropertyChanged();
            }
        }
        private SubUserPrivateProfileType subUserType;
        public SubUserPrivateProfileType SubUserType
        {
            get { return subUserType; }
            set
            {
                subUserType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the decrypted private keys. JsonIgnore keeps it out of Newtonsoft output, so only
        /// the encrypted JsonSubUserPrivateProfile carries it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] private SubUserPrivateProfile subUserProfile;
        [Newtonsoft.Json.JsonIgnore] public SubUserPrivateProfile SubUserProfile
        {
            get { return subUserProfile; }
            set
            {
                subUserProfile = value;
                OnPropertyChanged();
            }
        }

        #region Exportable Data

        private string displayNameFromProfile = string.Empty;
        [Newtonsoft.Json.JsonProperty] public string DisplayNameFromProfile
        {
            get { return displayNameFromProfile; }
            set
            {
                displayNameFromProfile = value;
                OnPropertyChanged();
            }
        }
        private string subUserSignPkFromProfile = string.Empty;
        [Newtonsoft.Json.JsonProperty] public string SubUserSignPkFromProfile
        {
            get { return subUserSignPkFromProfile; }
            set
            {
                subUserSignPkFromProfile = value;
                OnPropertyChanged();
            }
        }
        private string subUserCryptPkFromProfile = string.Empty;
        [Newtonsoft.Json.JsonProperty] public string SubUserCryptPkFromProfile
        {
            get { return subUserCryptPkFromProfile; }
            set
            {
                subUserCryptPkFromProfile = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The null-conditional chain turns any missing level into null rather than an exception,
        /// replacing the empty-string defaults. It must run after every change to SubUserProfile,
        /// because GenerateSharedAccess reads SubUserCryptPkFromProfile.
        /// </summary>
        void PullDataFromPrivateProfile()
        {
            DisplayNameFromProfile = SubUserProfile?.Profile?.UnverifiedFullName;
            SubUserSignPkFromProfile = SubUserProfile?.Profile?.Ids?.PublicSigningKeyBase64;
            SubUserCryptPkFromProfile = SubUserProfile?.Profile?.Ids?.PublicEncryptionKeyBase64;
        }

        #endregion

        #region Shared Access getters and setters

        /// <summary>
        /// Pairs the sub-user's private key with the main user's public key, the mirror of the
        /// pairing in GenerateSharedAccess, so key agreement yields the same secret. SharedAccess,
        /// SubUserProfile and MainUserPK must be set first.
        /// </summary>
        public string GetSharedAccess()
        {
            return Crypt.Decrypt(SharedAccess.CryptSharedAccess, SharedSecret.GetSecret(Convert.FromBase64String(SubUserProfile.PrivateEncryptKeyBase64), Convert.FromBase64String(MainUserPK)),
                Convert.FromBase64String(SharedAccess.Nonce));
        }
        /// <summary>
        /// Needs SubUserCryptPkFromProfile filled, so call it after GenerateNewSubUserProfile or
        /// ProfileFromJson.
        /// </summary>
        public SecureSharedAccess GenerateSharedAccess(string MainPassword)
        {
            // A fresh nonce is made on each call and stored beside the ciphertext, because
            // GetSharedAccess must pass the same nonce to decrypt.
            var nonce = EncryptionHelper.GetNonceBase64();
            var shareAccess = new SecureSharedAccess()
            {
                CryptSharedAccess = Crypt.Encrypt(MainPassword, SharedSecret.GetSecret(
                    Convert.FromBase64String(OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64),
                    Convert.FromBase64String(SubUserCryptPkFromProfile)),
                    Convert.FromBase64String(nonce)),
                Nonce = nonce
            };

            // Replaces any earlier shared access. The returned object is the same instance now
            // held in SharedAccess.
            SharedAccess = shareAccess;
            return shareAccess;
        }

        #endregion

        /// <summary>
        /// Wraps new key pairs from NewProfile as a sub-user profile flagged NeedToResetPassword.
        /// MainUserPK comes from OpenProfile.MultiUseProfile, which must already be loaded.
        /// </summary>
        public void GenerateNewSubUserProfile(string SubUserName, SubUserPrivateProfileType profileType)
        {
            var newPrivateSubProfile = new NewProfile().GetNewBasicProfile(SubUserName, "");
            SubUserProfile = new SubUserPrivateProfile()
            {
                Profile = newPrivateSubProfile.Profile,
                PrivateEncryptKeyBase64 = newPrivateSubProfile.PrivateEncryptKeyBase64,
                PrivateSigningKeyBase64 = newPrivateSubProfile.PrivateSigningKeyBase64,
                NeedToResetPassword = true
            };

            PullDataFromPrivateProfile();

            MainUserPK = OpenProfile.MultiUseProfile.Profile.Ids.PublicEncryptionKeyBase64;
            SubUserType = profileType;
        }

        /// <summary>
        /// Encrypts SubUserProfile with the sub-user's password into JsonSubUserPrivateProfile, so
        /// SubUserProfile must be set first.
        /// </summary>
        public void GenerateCryptProfileJson(string SubUserPassword)
        {
            JsonSubUserPrivateProfile = PrivateProfilePackager.PackagePrivateData(SubUserPassword, SubUserProfile).GetJson();
        }

        /// <summary>
        /// Reverses GenerateCryptProfileJson: it parses JsonSubUserPrivateProfile, decrypts it with
        /// the same password, then refreshes the exported name and keys.
        /// </summary>
        public void ProfileFromJson(string SubUserPassword)
        {
            SubUserProfile = PrivateProfilePackager.GetPrivateData<SubUserPrivateProfile>(SubUserPassword,
                Newtonsoft.Json.JsonConvert.DeserializeObject<SecureStorageProfile>(JsonSubUserPrivateProfile));
            PullDataFromPrivateProfile();
        }

        #region Property Changing

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters pass nothing.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
