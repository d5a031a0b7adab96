/*
 * Wraps a single string key/value pair, named for a hash and signature.
 */
using System.Collections.Generic;

namespace Evbelio.Mail.GateKeepers
{
    public class ProfileHashSignaturePair
    {
        public KeyValuePair<string, string> HashSignature { get; set; }
    }
}
