/*
 * Letter variant that hides attachments and serializes bare attachments under the same "Files"
 * name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evbelio.Mail.Message
{
    public class LetterWithoutAttachments : Letter
    {
        [JsonIgnore()]
        public override List<Attachment> Files => null;

        [JsonProperty(PropertyName = "Files")]
        public List<BareAttachment> FilesBare { get; set; }
    }
}
