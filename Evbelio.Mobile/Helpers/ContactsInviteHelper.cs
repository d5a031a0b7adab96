/*
 * Decides which contacts may be invited and sends invitations through the server. Invite records
 * held in SQLite act as a cooldown: GetContactsWhoWeCanInvite first asks the database to drop
 * records using a two-day limit and then hides contacts that still have one, matching through
 * CompareContactItem. SendInvitationToContacts sends one fixed message per contact, records an
 * invite for each contact the server did not report as failed, and returns the failures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evbelio.Mobile.SQLite;
using System.Linq;
using Evbelio.Mail.Message;
using Evbelio.Mail.Transport;
using Evbelio.Mobile.Profile;

namespace Evbelio.Mobile.Helpers
{
    public class ContactsInviteHelper
    {
        private const int MaxDaysPreventFromInviting = 2;
        /// <summary>
        /// Runs the delete before reading, so the filter only sees records the delete kept.
        /// </summary>
        public async Task<List<EvbelioContacts>> GetContactsWhoWeCanInvite(List<EvbelioContacts> evbelioContacts)
        {
            await new SQLiteWriteOperations().DeleteOldInviteRecords(MaxDaysPreventFromInviting);
            var InvitedContacts = await SQLiteReadOperations.GetInvitedContacts();

            return evbelioContacts.Where(c => !InvitedContacts.Contains(c, new SQLiteWriteOperations.CompareContactItem())).ToList();
        }

        public async Task<List<EvbelioContacts>> SendInvitationToContacts(List<EvbelioContacts> evbelioContacts, System.Threading.CancellationToken cancellation = default)
        {
            var cil = evbelioContacts.Select(s => new ContactsInviteMessage() { CompoundName = s.CompoundName, FirstName = s.FirstName, LastName = s.LastName, Message = "You're invited to use secure Evbelio Mail!", NormalizedPhoneNumber = s.PhoneNumber });

            // An empty input returns an empty list without contacting the server or writing
            // records.
            if (cil.Count() == 0)
                return new List<EvbelioContacts>();

            // Despite its name, this holds the failures: non-null results with Success false, each
            // reduced to a contact carrying only the failed phone number.
            var invitedContacts = (await App.MainClientComMgr.ContactsInvite(cil.ToList(), OpenProfile.MultiUseProfile.PrivateSigningKeyBase64, OpenProfile.MultiUseProfile.PrivateEncryptKeyBase64, cancellation))
                .Where(r => { if(r == null) { return false; } return r.Success == false; } )
                .Select(r => { return new EvbelioContacts() { PhoneNumber = r.UnsuccessfulResult.NormalizedPhoneNumber }; });

            // Records an invite for every input contact not matching a failure under
            // CompareContactItem.
            await new SQLiteWriteOperations().InsertInviteRecords(evbelioContacts.Except(invitedContacts, new SQLiteWriteOperations.CompareContactItem()).ToList());

            return invitedContacts.ToList();
        }
    }
}
