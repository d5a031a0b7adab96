/*
 * Lists, extracts and packages the attachments of a stored message, received or sent. The same
 * local database record, chosen by IsForReceving, is read and its JSON is deserialized; the
 * listing uses the partial record (LetterWithoutAttachments), while saving uses the full Envelope
 * that carries each file as base64. Every saved file goes through SaveAttachmentLocally, which
 * writes into a directory named after the hex form of the message id and refuses names that would
 * land outside it. The whole-roll variant writes all files into a second "zip"-prefixed directory
 * and then archives that directory.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Evbelio.Mail.Message;
using Evbelio.Mobile.SQLite;
using Xamarin.Forms;

namespace Evbelio.Mobile.Helpers
{
    public static class  AttachmentPuller
    {
        /// <summary>
        /// Prefix for the archive name built in PullAndSaveLetterRollAttachmentsLocally, followed
        /// by GetFlatDate and ".zip".
        /// </summary>
        private static readonly string ZipFilePreName = "Attachments";
        /// <summary>
        /// Returns one entry per attachment across all letters of the roll, without loading file
        /// contents: letters whose FilesBare is null are skipped, a null file entry yields a null
        /// name and size 0, and each entry carries its letter's LetterIdBase64 so a later
        /// PullAndSaveAttachmentLocally call can find the letter again.
        /// </summary>
        public static async Task<List<AttachmentPullerStorage>> PullLetterRollAttachmentInfo(string MessageId, bool IsForReceving)
        {
            EvbelioMsgs DBLetterRoll = null;
            if (IsForReceving)
            {
                DBLetterRoll = await SQLiteReadOperations.GetItemPartialAsync<EvbelioReceivedMsgs>(MessageId);
            }
            else
            {
                DBLetterRoll = await SQLiteReadOperations.GetItemPartialAsync<EvbelioSentMsgs>(MessageId);
            }
            // Deserialization and flattening run on the thread pool.
            return await Task.Run(() => {
                    return JsonConvert.DeserializeObject<
                        List<LetterWithoutAttachments>>(DBLetterRoll.EvbelioMsgPartial)
                        .Where((LetterWithoutAttachments lwa) => { return lwa.FilesBare != null; })
                        .SelectMany((LetterWithoutAttachments lwa) => { return lwa.FilesBare; }, (LetterWithoutAttachments lwa, BareAttachment FileInfo) =>
                        {
                            return  new AttachmentPullerStorage() 
                            { 
                                FileName = FileInfo?.FileName, 
                                FileSize = FileInfo?.FileSize ?? 0, 
                                LetterRollMessageId = lwa.LetterIdBase64 
                            };
                        }).ToList();
                    });
        }

        /// <summary>
        /// Finds the first attachment whose FileName equals Filename inside the letter whose
        /// LetterIdBase64 equals LetterRollMessageId; First throws InvalidOperationException when
        /// nothing matches. The base64 contents are decoded into a memory stream and written by
        /// SaveAttachmentLocally, whose path is returned.
        /// </summary>
        public static async Task<string> PullAndSaveAttachmentLocally(string MessageId, string LetterRollMessageId, string Filename, bool IsForReceving)
        {
            EvbelioMsgs DBLetterRoll = null;
            if (IsForReceving)
            {
                DBLetterRoll = await SQLiteReadOperations.GetItemAsync(MessageId);
            }
            else
            {
                DBLetterRoll = await SQLiteReadOperations.GetSentItemAsync(MessageId);
            }
            Attachment AttachmentFound =
                                    JsonConvert.DeserializeObject<Envelope>(DBLetterRoll.EvbelioMsg)
                                .EnclosedLetterRoll.EnclosedLetter
                                .Where(l => l.InternalLetter.LetterIdBase64 == LetterRollMessageId)
                                .SelectMany(r => { return r.InternalLetter.Files; })
                                .Where<Attachment>(f => f.FileName == Filename).First();

            // Directory name is the message id's bytes in uppercase hex without separators, e.g.
            // bytes 0x0A, 0xFF give "0A-FF" from BitConverter and then "0AFF".
            string temporaryDirectory = BitConverter.ToString(Convert.FromBase64String(MessageId)).Replace("-", string.Empty);

            using (var memStream = new System.IO.MemoryStream(Convert.FromBase64String(AttachmentFound.FileInBase64String)))
            {
                return await SaveAttachmentLocally(temporaryDirectory, Filename, memStream);
            }
        }

        /// <summary>
        /// Writes every attachment of every letter with non-null Files, then zips them and returns
        /// the archive path.
        /// </summary>
        public static async Task<string> PullAndSaveLetterRollAttachmentsLocally(string MessageId, bool IsForReceving)
        {
            EvbelioMsgs DBLetterRoll = null;
            if (IsForReceving)
            {
                DBLetterRoll = await SQLiteReadOperations.GetItemAsync(MessageId);
            }
            else
            {
                DBLetterRoll = await SQLiteReadOperations.GetSentItemAsync(MessageId);
            }
            var AttachmentAll = JsonConvert.DeserializeObject<Envelope>(DBLetterRoll.EvbelioMsg)
                                .EnclosedLetterRoll.EnclosedLetter
                                .Where(f => f.InternalLetter.Files != null)
                                .SelectMany(r => { return r.InternalLetter.Files; });

            string TempDir = BitConverter.ToString(Convert.FromBase64String(MessageId)).Replace("-", string.Empty);
            // A separate staging directory, so the archive written into TempDir is not inside the
            // directory being compressed.
            string TempDirZip = "zip" + BitConverter.ToString(Convert.FromBase64String(MessageId)).Replace("-", string.Empty);

            // All files are decoded and saved concurrently; Task.WhenAll completes once every
            // write has finished, which must happen before the directory is zipped.
            await Task.WhenAll(AttachmentAll.Select(async (Evbelio.Mail.Message.Attachment a) =>
            {
                using (var memStream = new System.IO.MemoryStream(Convert.FromBase64String(a.FileInBase64String)))
                {
                    return await SaveAttachmentLocally(TempDirZip, a.FileName, memStream);
                }
            }).ToList());

            var FileIOZipDir = await DependencyService.Get<IFileIO>().CreateDirectory(TempDir);

            var FullPathToLocalFile = System.IO.Path.Combine(FileIOZipDir, ZipFilePreName + GetFlatDate() + ".zip");
            // includeBaseDirectory false puts the files at the archive root instead of under a
            // folder named after the staging directory.
            ZipFile.CreateFromDirectory(await DependencyService.Get<IFileIO>().CreateDirectory(TempDirZip), FullPathToLocalFile, CompressionLevel.Optimal, false);

            return FullPathToLocalFile;
        }

        /// <summary>
        /// Creates the directory, keeps only the last path segment of filename, and checks that the
        /// resolved full path still starts with the directory plus a trailing separator, throwing
        /// ArgumentException otherwise. When the created directory path is empty nothing is written
        /// and only the bare file name is returned.
        /// </summary>
        private static async Task<string> SaveAttachmentLocally(string temporaryDirectory, string filename, System.IO.Stream filecontents)
        {
            var localDirectory = await DependencyService.Get<IFileIO>().CreateDirectory(temporaryDirectory);
            var localFilePath = System.IO.Path.Combine(localDirectory, System.IO.Path.GetFileName(filename));
            if (localDirectory.Length > 0)
            {
                // Trimming and re-adding one separator makes the prefix test exact, so a sibling
                // such as "0AFF2" cannot pass as inside "0AFF".
                var baseDir = System.IO.Path.GetFullPath(localDirectory).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                if (!System.IO.Path.GetFullPath(localFilePath).StartsWith(baseDir, StringComparison.Ordinal))
                {
                    throw new ArgumentException("Invalid attachment file name", nameof(filename));
                }
                await DependencyService.Get<IFileIO>().SaveBinaryFileWithPath(localFilePath, filecontents);
            }
            return localFilePath;
        }

        /// <summary>
        /// Concatenates UTC hour, minute, second, day, month and year as unpadded numbers in that
        /// order.
        /// </summary>
        private static string GetFlatDate()
        {
            return DateTime.UtcNow.Hour.ToString() + DateTime.UtcNow.Minute.ToString() + DateTime.UtcNow.Second.ToString() + DateTime.UtcNow.Day.ToString() + DateTime.UtcNow.Month.ToString() + DateTime.UtcNow.Year.ToString();
        }
    }

    /// <summary>
    /// A BareAttachment plus the id of the letter it belongs to within the roll.
    /// </summary>
    public class AttachmentPullerStorage : BareAttachment
    {
        public string LetterRollMessageId { get; set; }
    }
}
