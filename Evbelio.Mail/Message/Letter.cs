using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace Evbelio.Mail.Message
{
    public class Letter
    {
        //Letter to send to Server from Client
        public BasicIndividualProfile Sender { get; set; }
        public List<BasicIndividualProfile> Recipients { get; set; }

        public String Subject { get; set; }
        public String Body { get; set; }
        public virtual List<Attachment> Files { get; set; }

        /// <summary>
        /// Serialize as base64 somewhere on the http pipeline
        /// </summary>
        public string LetterIdBase64 { get { return Convert.ToBase64String(LetterId); } }

        /// <summary>
        /// 24 byte Global ID of the Record
        /// </summary>
        public byte[] LetterId { get; set; }

        /// <summary>
        /// Local Timestamp of this object
        /// </summary>
        public DateTime? DateOfLetter { get; set; }
 


        public void GenerateLetterId()
        {
            LetterId = Seed.RndSeed192();
        }

        public void GenerateLetterDateTime()
        {
            DateOfLetter =  DateTime.UtcNow;
        }

    }
}
