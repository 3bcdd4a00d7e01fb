namespace Dalnetia
{
    public class AttachmentFile
    {
        public string Path;
        public bool BurnAfterReading;

        public AttachmentFile(string Path)
        {
            this.Path = Path;
            // The single-argument form keeps the file after sending; only the two-argument
            // constructor can mark it for deletion.
            this.BurnAfterReading = false;
        }
        public AttachmentFile(string Path, bool BurnAfterReading)
        {
            this.Path = Path;
            this.BurnAfterReading = BurnAfterReading;
        }

        /// <summary>
        /// The file's path, as the SMTP log names the attachment.
        /// </summary>
        public override string ToString()
        {
            return Path;
        }
    }
}
