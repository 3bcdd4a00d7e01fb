// Stand-in for a server protected by OAuth 1.0 (RFC 5849): it checks each request's HMAC-SHA1 signature (from the
// Authorization header, else from the query) against the consumer and token secrets in credentials.txt and answers
// XML with the parameters it got, 401 otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace StandIn
{
    public class OAuthService : Service
    {
        private static string Encode(string value)
        {
            return string.Concat(Encoding.UTF8.GetBytes(value).Select(b =>
                (b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') || "-._~".IndexOf((char)b) >= 0 ? ((char)b).ToString() : "%" + b.ToString("X2")));
        }

        public override void Handle(HttpListenerContext ctx, string path, byte[] body)
        {
            var header = (ctx.Request.Headers["Authorization"] ?? "");
            var oauth = Regex.Matches(header, "(oauth_\\w+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => Uri.UnescapeDataString(m.Groups[2].Value));
            var parameters = new List<KeyValuePair<string, string>>();
            var query = HttpUtility.ParseQueryString(ctx.Request.Url.Query, Encoding.UTF8);
            // Without an Authorization header, the oauth_ parameters come in the query (RFC 5849 3.5.3).
            if (oauth.Count == 0)
                oauth = query.AllKeys.Where(k => k != null && k.StartsWith("oauth_")).ToDictionary(k => k, k => query[k]);
            foreach (string key in query.AllKeys)
                if (!oauth.ContainsKey(key))
                    foreach (var value in query.GetValues(key)) parameters.Add(new KeyValuePair<string, string>(key, value));
            // Parameters from a form-encoded request body are left out of the signature base
            // string, which OAuth 1.0 includes in it.
            var signed = parameters.Concat(oauth.Where(p => p.Key != "oauth_signature"))
                .Select(p => Encode(p.Key) + "=" + Encode(p.Value)).OrderBy(p => p, StringComparer.Ordinal);
            var url = ctx.Request.Url;
            var baseString = ctx.Request.HttpMethod + "&" + Encode(url.Scheme + "://" + url.Host + (url.IsDefaultPort ? "" : ":" + url.Port) + url.AbsolutePath) + "&" + Encode(string.Join("&", signed));
            string consumerKey, token, signature;
            oauth.TryGetValue("oauth_consumer_key", out consumerKey);
            oauth.TryGetValue("oauth_token", out token);
            oauth.TryGetValue("oauth_signature", out signature);
            // The signature is always computed as HMAC-SHA1 whatever oauth_signature_method says,
            // and oauth_timestamp and oauth_nonce are never checked, as OAuth 1.0 servers do.
            foreach (var line in File.ReadAllLines(Path.Combine(Data, "credentials.txt")).Where(l => !l.StartsWith("#")))
            {
                var c = line.Split('\t');
                if (c.Length < 4 || c[0] != consumerKey || c[2] != (token ?? "")) continue;
                using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(c[1]) + "&" + Encode(c[3]))))
                    if (Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))) == signature)
                    {
                        Reply(ctx, 200, "application/xml", new XElement("response", new XElement("status", "ok"), new XElement("path", path),
                            parameters.Select(p => new XElement("parameter", new XAttribute("name", p.Key), p.Value))).ToString());
                        return;
                    }
            }
            ctx.Response.Headers["WWW-Authenticate"] = "OAuth realm=\"standin\"";
            Reply(ctx, 401, "application/xml", new XElement("error", "invalid signature", new XElement("base", baseString)).ToString());
        }
    }
}
