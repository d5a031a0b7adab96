/*
 * Phone lookup result: matching profiles, each paired with its last communication time, plus a
 * nullable success flag and an error.
 */
using System;
using System.Collections.Generic;

namespace Evbelio.Mail.Transport
{
    public class TransportProfileByPhoneResult
    {
        public List<TransportProfileByPhoneTimeWrapper> ProfiesDateStampled { get; set; }
        public bool? Success { get; set; }
        public string Error { get; set; }
    }

    public class TransportProfileByPhoneTimeWrapper
    {
        public BasicIndividualProfile Profile { get; set; }
        public DateTime? LastProfileCommunicationDateStamp { get; set; }
    }
}
