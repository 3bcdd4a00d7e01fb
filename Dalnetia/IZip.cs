/*
 * COM contract for zip archive operations that each return a bool, next to settable LastError and
 * ErrorCode properties.
 */
using System;

namespace Dalnetia
{
    [System.Runtime.InteropServices.Guid("0A66DE3F-B750-419B-90A6-F77D9F632777")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IZip
    {
        string LastError { get; set; }
        int ErrorCode { get; set; }
        /// <summary>
        /// Each operation takes its archive or destination path as an argument rather than reading
        /// it from a property.
        /// </summary>
        bool ZipDirectory(string Source, string Destination, string Password);
        bool Extract(string ExistingZipFile, string Destination, string Password, bool Overwrite);
        bool AddFile(string ExistingZipFile, string File, string Folder, string Password);
        bool RemoveFile(string ExistingZipFile, string Entry);
        bool create(string Filename);
    }
}
