/*
 * Plain data holder for one attachment: its size, file name and content stream, all set after
 * construction.
 */
using System;
using System.IO;

namespace Evbelio.Mobile.Attachments
{
    public class AttachmentStore
    {
        public Int64 FileSize { get; set; }
        public string FileName { get; set; }
        public Stream FileStream { get; set; }

        public AttachmentStore(){}
    }
}
