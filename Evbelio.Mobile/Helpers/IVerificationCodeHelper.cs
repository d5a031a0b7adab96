/*
 * Contract exposing a readable and writable ProfileConfirmationCode property.
 */
using Evbelio.Mail;

namespace Evbelio.Mobile.Helpers
{
    public interface IVerificationCodeHelper
    {
        ProfileConfirmationCode VerificationProfileConfirmationCode { get; set; }
    }
}
