/*
 * Limits one download batch by size: the leading messages are taken while their running total
 * stays within 4 MiB, but at least one message is always returned when any exist.
 */
using System.Collections.Generic;
using System.Linq;
using Evbelio.Mail.Transport;
using Evbelio.Mobile.Profile;
using System.Net.NetworkInformation;

namespace Evbelio.Mobile.Helpers
{
    class MessageDowloadOptimizer
    {
        /// <summary>
        /// 4194304 is 4 × 1024 × 1024 bytes.
        /// </summary>
        public const long LetterSizeOptimizationBytes = 4194304; // 4MB
        public static List<TransportPeekResult> OptimizeMessages(List<TransportPeekResult> Messages)
        {
            long current = 0;
            var BeingSent = Messages
            .TakeWhile((p) => {
                // Missing sizes count as zero; the first message that pushes the total over the
                // limit ends the batch even if later ones would fit, e.g. sizes 3 MiB, 2 MiB, 0.5
                // MiB yield only the first.
                return (current += p.LetterSize ?? 0) <= LetterSizeOptimizationBytes;
            }).ToList();

            // A first message larger than the limit alone would give an empty batch, so it is sent
            // alone instead; an empty input stays empty.
            if(BeingSent.Count == 0 && Messages.Count > 0)
            {
                BeingSent = Messages.Take(1).ToList();
            }

            return BeingSent;
        }
    }
}
