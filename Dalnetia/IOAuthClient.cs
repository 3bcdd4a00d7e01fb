/*
 * COM contract that keeps request state in read/write string properties plus an int Status, next
 * to Prepare, Send and AddParameter. The OAuth helper methods take every input as an argument, so
 * none of them depends on the properties. Its members are bound through a fixed GUID and slot
 * order, so renaming, reordering or changing signatures breaks COM clients that were already
 * compiled against it.
 */
using System;

namespace Dalnetia
{
    /// <summary>
    /// The GUID is the identity COM clients bind to, so changing it breaks existing registrations
    /// and callers.
    /// </summary>
    [System.Runtime.InteropServices.Guid("FDE7A4C2-75C6-482D-9984-E5E44A87446D")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IOAuthClient
    {
        string URL { get; set; }
        string normalizedURL { get; set; }
        string normalizedParameters { get; set; }
        string Signature { get; set; }
        string Response { get; set; }
        string ConsumerKey { get; set; }
        string ConsumerSecret { get; set; }
        string Token { get; set; }
        string Timestamp { get; set; }
        string Nonce { get; set; }
        string TokenSecret { get; set; }
        string Method {get; set;}
        string Protocol { get; set; }
        string LastError { get; set; }
        /// <summary>
        /// Status is the only non-string property.
        /// </summary>
        int Status { get; set; }

        void Prepare();
        bool Send();
        void AddParameter(string Name, string Value);
        /// <summary>
        /// This is the only helper here that takes a URLEncode flag.
        /// </summary>
        string OAuthSignature
          (
            string url,
            string consumerKey,
            string consumerSecret,
            string token,
            string tokenSecret,
            string httpMethod,
            string timeStamp,
            string nonce,
            bool URLEncode
          );
        string OAuthRequestURI
          (
            string url,
            string consumerKey,
            string consumerSecret,
            string token,
            string tokenSecret,
            string httpMethod,
            string timeStamp,
            string nonce
          );
        /// <summary>
        /// These take no arguments, and their string results match the timeStamp and nonce
        /// parameters of the other helpers.
        /// </summary>
        string OAuthTimestamp();
        string OAuthNonce();
        string OAuthRequestHeader
          (
            string url,
            string consumerKey,
            string consumerSecret,
            string token,
            string tokenSecret,
            string httpMethod,
            string timeStamp,
            string nonce
          );
    }
}
