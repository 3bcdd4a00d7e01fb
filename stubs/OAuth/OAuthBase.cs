// Replacement for OAuth.OAuthBase, which no registry serves: OAuth 1.0 HMAC-SHA1 signing as RFC 5849 sets it
// out (signature base string from the method, the normalized URL and the sorted, encoded parameters),
// timestamp and nonce.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace OAuth
{
    public class OAuthBase
    {
        private static readonly Random random = new Random();

        /// <summary>Percent-encoding of RFC 5849 3.6: everything but A-Z a-z 0-9 - . _ ~ as %XX of its UTF-8 bytes.</summary>
        public static string UrlEncode(string value)
        {
            var result = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                var c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                    result.Append(c);
                else
                    result.Append('%').Append(b.ToString("X2"));
            }
            return result.ToString();
        }

        public string GenerateTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }

        public string GenerateNonce()
        {
            lock (random) return random.Next(123400, 9999999).ToString();
        }

        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret, string httpMethod, string timeStamp, string nonce, out string normalizedUrl, out string normalizedRequestParameters)
        {
            var parameters = new List<KeyValuePair<string, string>>();
            var query = HttpUtility.ParseQueryString(url.Query);
            foreach (string key in query.AllKeys.Where(k => k != null && !k.StartsWith("oauth_")))
                foreach (var value in query.GetValues(key)) parameters.Add(new KeyValuePair<string, string>(key, value));
            parameters.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            parameters.Add(new KeyValuePair<string, string>("oauth_nonce", nonce));
            parameters.Add(new KeyValuePair<string, string>("oauth_timestamp", timeStamp));
            parameters.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            parameters.Add(new KeyValuePair<string, string>("oauth_consumer_key", consumerKey));
            if (!string.IsNullOrEmpty(token)) parameters.Add(new KeyValuePair<string, string>("oauth_token", token));

            normalizedUrl = url.Scheme + "://" + url.Host + (url.IsDefaultPort ? "" : ":" + url.Port) + url.AbsolutePath;
            normalizedRequestParameters = string.Join("&", parameters
                .Select(p => new KeyValuePair<string, string>(UrlEncode(p.Key), UrlEncode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            var signatureBase = httpMethod.ToUpperInvariant() + "&" + UrlEncode(normalizedUrl) + "&" + UrlEncode(normalizedRequestParameters);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret))))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
        }
    }
}
