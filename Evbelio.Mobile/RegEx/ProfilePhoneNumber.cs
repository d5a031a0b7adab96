/*
 * Validates a phone number by passing the output of PhoneNumber.GetOnlyNumbers to
 * PhoneNumber.IsPhoneNumberValid.
 */
using Evbelio.Mail;

namespace Evbelio.Mobile.RegEx
{
    class ProfilePhoneNumber
    {
        public static bool IsPhoneNumberValid(string Phone)
        {
            return PhoneNumber.IsPhoneNumberValid(PhoneNumber.GetOnlyNumbers(Phone));
        }
    }
}
