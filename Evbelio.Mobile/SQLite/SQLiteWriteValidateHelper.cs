/*
 * Carries the envelope JSON, the signature-check results and the send date from GetJsonEnvelope
 * into ReceivedMsgFromTransportEnv.
 */
using System;

namespace Evbelio.Mobile.SQLite
{
    class SQLiteWriteValidateHelper
    {
        internal string json { get; set; }
        internal bool IsLetterValid { get; set; }
        internal bool IsLetterRollValid { get; set; }
        internal DateTime DateEnvelopeSent { get; set; }
    }
}
