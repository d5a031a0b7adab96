/*
 * Id sizes in bytes plus conversions between byte counts and base64 text lengths.
 */
namespace Evbelio.Mail.Ids
{
    public class IdConstants
    {
        public const int EvbelioIdSizeBytes = 24;
        public const int MessageIdSizeBytes = 24;

        public static int GetBase64LengthFromByte(int ByteLength)
        {
            // Rounds 4n/3 up to a multiple of 4: 24 bytes gives 32+3=35, masked to 32; 1 byte
            // gives 1+3=4.
            return ((4 * ByteLength / 3) + 3) & ~3;
        }

        public static int GetRoughByteLengthFromBase64(int Base64Length)
        {
            // Ignores padding, so 4 characters give 3 even when they decode to 1 byte.
            return (Base64Length * 3) / 4;
        }
    }
}
