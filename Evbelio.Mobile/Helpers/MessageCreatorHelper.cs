/*
 * Validates message recipients in two stages. BasicRecipientValidate checks a comma-separated
 * string of phone numbers locally and turns each into digits only; the resulting list can be
 * passed to ServerRecipientValidate, which asks the server for matching profiles using the
 * profile's private signing and encryption keys. The server check reports outcomes through its
 * return value rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Chaos.NaCl;
using Evbelio.Mail;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using System.Threading.Tasks;
using Evbelio.Mobile.Profile;

namespace Evbelio.Mobile.Helpers
{
    class MessageCreatorHelper
    {
        /// <summary>
        /// Fails on an empty string or on the first entry that IsPhoneNumberValid rejects, naming
        /// that entry in ErrorMessage and leaving validRecipients null. Entries are trimmed before
        /// checking, so "a, b" tests "a" and "b"; a trailing comma produces an empty entry that is
        /// checked too. A null RawRecipients throws.
        /// </summary>
        internal static bool BasicRecipientValidate(string RawRecipients, out List<string> validRecipients, out string ErrorMessage)
        {
            validRecipients = null;
            ErrorMessage = "";

            if (RawRecipients.Length == 0)
            {
                ErrorMessage = "Please specify at least one recipient";
                return false;
            }

            var ReceivedRecipients = RawRecipients.Split(',').Select(s => s.Trim()).ToList();

            foreach (var ReceivedRecipient in ReceivedRecipients)
            {
                if (!Evbelio.Mobile.RegEx.ProfilePhoneNumber.IsPhoneNumberValid(ReceivedRecipient))
                {
                    ErrorMessage = "Wrong phone format with: " + ReceivedRecipient;
                    return false;
                }
            }

            validRecipients = ReceivedRecipients.Select(p => { return PhoneNumber.GetOnlyNumbers(p); }).ToList();

            return true;
        }

        /// <summary>
        /// Returns null when the HTTP client cannot be initialized or any exception occurs, an
        /// empty list when the server reports Success false, and otherwise each returned profile. A
        /// null response passes the Success test, then throws on ProfiesDateStampled; the inner
        /// catch swallows that and null is returned.
        /// </summary>
        internal static async Task<List<BasicIndividualProfile>> ServerRecipientValidate(List<string> RecipientPhoneNumbers, System.Threading.CancellationToken cancellation)
        {
            try
            {
                if (await App.MainClientComMgr.InitializeHttpClient())
                {
                    try
                    {
                        var RawBasicProfiles = await App.MainClientComMgr.GetProfilesByPhone(RecipientPhoneNumbers, OpenProfile.MultiUseProfile.PrivateSigningKeyBase64, OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64, cancellation);
                        if (RawBasicProfiles?.Success == false)
                            return new List<BasicIndividualProfile>();
                        return RawBasicProfiles.ProfiesDateStampled.Select((p) => { return p.Profile; }).ToList();
                    }
                    catch { };
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
