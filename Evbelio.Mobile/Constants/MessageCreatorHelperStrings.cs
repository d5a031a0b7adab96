/*
 * Validation texts for message creation; the second ends in a colon and reads as a prefix.
 */
namespace Evbelio.Mobile.Constants
{
    public static class MessageCreatorHelperStrings
    {
        public const string SpecifyAtLeastOneRecipientString = "Please specify at least one recipient";
        public const string PrefixWrongPhoneFormatString = "Wrong phone format with:";
    }
}
