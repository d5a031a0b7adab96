/*
 * Loads message lists for display, either from the local SQLite store or by syncing with the
 * server and then reading back what was stored. Local reads take a row's stored partial JSON
 * letter roll, deserialize it and map it through MessageLists into EvbelioMsgItem values.
 * Validation counts as passed only when both of the row's nullable validation flags are true.
 * PullServerMessages runs in a fixed order: peek, drop ids already stored, optimize, download,
 * write, confirm, record the confirmation and apply read receipts. It then returns the stored
 * items for the downloaded ids. A one-slot semaphore held for the whole pull means only one pull
 * runs at a time.
 */
using System;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Evbelio.Mail;
using Evbelio.Mail.Transport;
using Evbelio.Mail.Message;
using Evbelio.Mobile.Profile;
using Evbelio.Mobile.SQLite;
using Evbelio.Mobile.Helpers;
using Evbelio.Mobile.FrontFacing;


namespace Evbelio.Mobile.DataPuller
{
    public static class DataPuller
    {
         /// <summary>
         /// Read and set only while DataPullerDoorMan is held, and reset in PullServerMessages'
         /// finally block.
         /// </summary>
         private static bool PullServerMessagesBusy{get;set;} = false;
        private readonly static SemaphoreSlim DataPullerDoorMan = new SemaphoreSlim(1,1);
        /// <summary>
        /// Returns every letter of one stored conversation as display items sorted by time, with
        /// the row's flags applied to all of them; null validation flags count as false.
        /// </summary>
        public async static Task<List<EvbelioMsgItem>> PullSingleLetterRollLocal(string MessageId, bool IsReceivedItems)
        {
            EvbelioMsgs DBItem = await PullSingleLetterRollLocalRaw(MessageId, IsReceivedItems);

            // EvbelioMsgPartial stores the whole letter roll as a JSON list of letters without
            // attachment content.
            List<LetterWithoutAttachments> LettersWithoutAttachments = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LetterWithoutAttachments>>(DBItem.EvbelioMsgPartial);

            DataPullerHelper DataPullHelper = new DataPullerHelper
            {
                RecipientEvbelioId = DBItem.EvbelioRecipientId,
                IsFlag = DBItem.IsFlag,
                IsNew = DBItem.IsNew,
                MsgId = MessageId,
                IsValidatonSuccess = (DBItem.IsLetterRollValidated ?? false) && (DBItem.IsLetterValidated ?? false)
            };

            return await MessageLists.GetLetterRollList(LettersWithoutAttachments, DataPullHelper, IsReceivedItems);


        }

        /// <summary>
        /// The flag picks the table: received messages when true, sent messages otherwise; both use
        /// the partial read.
        /// </summary>
        private async static Task<EvbelioMsgs> PullSingleLetterRollLocalRaw(string MessageId, bool IsReceivedItems)
        {
            if(IsReceivedItems) {
                return await SQLiteReadOperations.GetItemPartialAsync<EvbelioReceivedMsgs>(MessageId);
            }
            else
            {
                return await SQLiteReadOperations.GetItemPartialAsync<EvbelioSentMsgs>(MessageId);
            }
        }


        /// <summary>
        /// Same table choice as the partial variant, but through the full-item reads.
        /// </summary>
        public async static Task<EvbelioMsgs> PullSingleLetterRollLocalRawFull(string MessageId, bool IsReceivedItems)
        {
            if(IsReceivedItems) {
                return await SQLiteReadOperations.GetItemAsync(MessageId);
            }
            else
            {
                return await SQLiteReadOperations.GetSentItemAsync(MessageId);
            }
        }


        private async static Task<List<EvbelioMsgItem>> PullDBLocal (List<string> MessageIds, bool IsReceivedItems = true)
        {
            // An empty clause, used when MessageIds is null, selects every row in the table.
            string WhereClause = "";
            if(MessageIds != null) {
                // Single quotes are doubled so each id stays inside its SQL literal; for example
                // a'b becomes 'a''b'. An empty list yields IN (''), which matches only an empty
                // MsgId.
                WhereClause = " WHERE MsgId IN ('" + string.Join("','", MessageIds.Select(i => i?.Replace("'", "''")) ) + "')";
            }

            if(IsReceivedItems) {
                return await GetMessageItems<EvbelioReceivedMsgs>(await SQLiteReadOperations.GetItemsByWhereClausePartialAsync<EvbelioReceivedMsgs>(WhereClause), IsReceivedItems);
            }
            else 
            {
                return await GetMessageItems<EvbelioSentMsgs>(await SQLiteReadOperations.GetItemsByWhereClausePartialAsync<EvbelioSentMsgs>(WhereClause), IsReceivedItems);
            }
        }

        /// <summary>
        /// Builds one list item per stored row, showing the last letter of the roll. A roll of
        /// three letters shows its third letter and is marked as multi-message; a roll with no
        /// letters makes Last() throw. LetterRollSize comes from the stored EvbelioMsgLength, not
        /// from the deserialized count. Task.Run moves the JSON work off the caller's thread.
        /// </summary>
        private async static Task<List<EvbelioMsgItem>> GetMessageItems<T>(List<T> DBMessages, bool IsRecipientMode) where T: EvbelioMsgs, new()
        {
            try
            {
                return await Task.Run(() =>
                {
                    return (from rm in DBMessages
                            let letterRoll = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LetterWithoutAttachments>>(rm.EvbelioMsgPartial)
                            let MsgLength = letterRoll.Count
                            let Letter = letterRoll.Last()
                            let DataHelper = new DataPullerHelper
                                {
                                    IsFlag = rm.IsFlag,
                                    IsNew = rm.IsNew,
                                    MsgId = rm.MsgId,
                                    IsValidatonSuccess = (rm.IsLetterRollValidated ?? false) && (rm.IsLetterValidated ?? false),
                                    IsSingleMessage = MsgLength <= 1,
                                    RecipientEvbelioId = rm.EvbelioRecipientId,
                                    LetterRollSize = rm.EvbelioMsgLength
                                }
                            select MessageLists.GetLetterRollItem(Letter, DataHelper, IsRecipientMode)).ToList();
                });
            }
            catch (Exception)
            {
                throw;
            }
        }

    
    
    
    
    
    
        /// <summary>
        /// Returns every row of the received or sent table.
        /// </summary>
        public async static Task<List<EvbelioMsgItem>> PullDBLocal(bool IsReceivedItems)
        {
            return await PullDBLocal(null,IsReceivedItems);
        }


        public async static Task<List<EvbelioMsgItem>> PullServerMessages(string SigningSk , string CryptSk, CancellationToken CancelToken)
        {
            // The slot is held until the finally block, so a second caller waits here until the
            // running pull ends.
            await DataPullerDoorMan.WaitAsync();//wait for freedom
            if (PullServerMessagesBusy)
            {
                // The slot is released by hand here because the try/finally that normally releases
                // it has not been entered yet.
                DataPullerDoorMan.Release();
                throw new PullServerMessagesIsBusy("");
            }
            PullServerMessagesBusy = true;




            try
            {
                // If the HTTP client fails to initialize, control falls through to the throw
                // below; that throw is still inside try, so the finally block still runs.
                if(await App.MainClientComMgr.InitializeHttpClient())
                {



                    List<TransportPeekResult> peekmsgs =  await App.MainClientComMgr.PeekMessages(OpenProfile.MultiUseProfile.Profile.Ids.EvbelioNumber, SigningSk, CryptSk, CancelToken);

                    // Finds which peeked ids are already in the received table, using the same
                    // quote-doubling as PullDBLocal.
                    List<EvbelioReceivedMsgs> alreadystoredmsgsRaw = await SQLiteReadOperations.GetItemsByWhereClausePartialAsync<EvbelioReceivedMsgs>(" WHERE MsgId IN ('" +string.Join("','", peekmsgs.Select(i => i.LetterId?.Replace("'", "''")) ) + "')");
                    IEnumerable<string> alreadystoredmsgs = alreadystoredmsgsRaw.Select(m => m.MsgId);



                    List<TransportPeekResult> NotAlreadyStoredPeekMessages = peekmsgs.Where(pm => !alreadystoredmsgs.Contains(pm.LetterId)).ToList();

                    // These optimized ids are the only ones that are downloaded, confirmed,
                    // recorded and returned.
                    List<string> OptimizedMessages = MessageDowloadOptimizer.OptimizeMessages(NotAlreadyStoredPeekMessages).Select(m => m.LetterId).ToList();
                    List<SimpleTransportEnvelope> messages = await App.MainClientComMgr.ReadMessagesFromServer(OptimizedMessages, SigningSk, CryptSk, CancelToken);




                    // False for both a null list and an empty list, so nothing is written or
                    // confirmed in those cases.
                    if(messages?.Count > 0) //if nothing to store no need to write to db
                    {
                        // The local write comes before the server confirmation, so if storing
                        // throws, the server is never told the messages were received.
                        await new SQLiteWriteOperations().WriteReceivedMessages(messages, CryptSk);
                        await App.MainClientComMgr.ConfirmReceivedMessage(OptimizedMessages, SigningSk, CryptSk, CancelToken);
                        await new LocalDBSaveConfirmationReceivedMsgSent(OptimizedMessages).SaveAsync();
                    }
                    
                    // Gets read receipts for sent messages and marks each successful one as read,
                    // running all updates at once and waiting for them all.
                    await Task.WhenAll((await App.MainClientComMgr.CheckIfMessageReceived(OpenProfile.MultiUseProfile.Profile.Ids.EvbelioNumber, SigningSk,  CryptSk, CancelToken))
                                .Where(m => m.Success == true).Select(async (m) => {await new SQLiteWriteOperations().MarkSentMessageRead(m.MessageId);}));


                    // Reads the optimized ids back from the received table, even when nothing was
                    // downloaded.
                    return await PullDBLocal(OptimizedMessages);
                }


                throw new ServiceClient.Transport.TransportManager.HttpClientCouldNotInitialize();
            }
            catch (Exception)
            {
                throw;
            }

            finally
            {
                // Runs on success and on any exception, so the flag is cleared and the slot is
                // freed every time.
                PullServerMessagesBusy = false; 
                DataPullerDoorMan.Release();
            }

            
        }

        

    }


    /// <summary>
    /// Thrown when PullServerMessages finds its busy flag already set after taking the semaphore.
    /// </summary>
    public class PullServerMessagesIsBusy:Exception
    {
        public PullServerMessagesIsBusy(string message):base(message)
        {

        }
    }

}
