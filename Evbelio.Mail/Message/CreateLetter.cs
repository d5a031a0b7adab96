/*
 * Builds a SignedLetter that wraps a new Letter filled from the arguments; no signature is made
 * here, because signing happens when a roll is built in CreateMessage.
 */
using System;
using System.Collections.Generic;

namespace Evbelio.Mail.Message
{
    public class CreateLetter
    {


        //Static Alternative Letter creator
        static public SignedLetter GenerateBasicLetter(BasicIndividualProfile Sender, List<BasicIndividualProfile> Recipients, String Subject, String Body, List<Attachment> Attachments)
        {
            //Create Letter
            var letterRecord = new SignedLetter() { InternalLetter = new Letter() };

            // The id is generated first and the UTC time last; the recipient and attachment lists
            // are stored by reference.
            letterRecord.InternalLetter.GenerateLetterId();
            letterRecord.InternalLetter.Sender = Sender;
            letterRecord.InternalLetter.Recipients = Recipients;
            letterRecord.InternalLetter.Subject = Subject;
            letterRecord.InternalLetter.Body = Body;
            letterRecord.InternalLetter.Files = Attachments;
            letterRecord.InternalLetter.GenerateLetterDateTime();

            return letterRecord;
        }
    }
}
