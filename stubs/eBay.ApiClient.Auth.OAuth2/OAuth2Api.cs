// Replacement for eBay's OAuth client library (eBay.ApiClient.Auth.OAuth2), which no registry serves: the members
// GetUserProfiles uses. The sign-in page and the token endpoint come from the settings eBayOAuthWebEndpoint and
// eBayOAuthApiEndpoint (appSettings), which default to eBay's production hosts.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using eBay.ApiClient.Auth.OAuth2.Model;
using Newtonsoft.Json.Linq;

namespace eBay.ApiClient.Auth.OAuth2
{
    public static class CredentialUtil
    {
        internal static readonly Dictionary<OAuthEnvironment, Dictionary<string, string>> Credentials = new Dictionary<OAuthEnvironment, Dictionary<string, string>>();

        public static void Load(List<CredPairs> credentials, OAuthEnvironment environment)
        {
            Credentials[environment] = credentials.ToDictionary(c => c.key, c => c.value);
        }
    }

    public class OAuth2Api
    {
        // Read once, with the class: on Mono, System.Web (HttpUtility) may take the settings of a domain over.
        private static readonly string WebEndpoint = Setting("eBayOAuthWebEndpoint", "https://auth.ebay.com");
        private static readonly string ApiEndpoint = Setting("eBayOAuthApiEndpoint", "https://api.ebay.com");

        private static string Setting(string key, string production)
        {
            return (ConfigurationManager.AppSettings[key] ?? production).TrimEnd('/');
        }

        private static string Credential(OAuthEnvironment environment, string key)
        {
            return CredentialUtil.Credentials[environment][key];
        }

        /// <summary>
        /// The environment only chooses which loaded credential set is used: both environments go
        /// to the eBayOAuthWebEndpoint and eBayOAuthApiEndpoint hosts, unlike the eBay library,
        /// which sends SANDBOX to eBay's sandbox hosts.
        /// </summary>
        public string GenerateUserAuthorizationUrl(OAuthEnvironment environment, IList<string> scopes, string state)
        {
            return WebEndpoint + "/oauth2/authorize?client_id=" + HttpUtility.UrlEncode(Credential(environment, Constants.APP_ID))
                + "&response_type=code&redirect_uri=" + HttpUtility.UrlEncode(Credential(environment, Constants.REDIRECT_URI))
                + "&scope=" + HttpUtility.UrlEncode(string.Join(" ", scopes)) + (state == null ? "" : "&state=" + HttpUtility.UrlEncode(state));
        }

        public OAuthResponse ExchangeCodeForAccessToken(OAuthEnvironment environment, string code)
        {
            return Token(environment, "grant_type=authorization_code&code=" + HttpUtility.UrlEncode(code) + "&redirect_uri=" + HttpUtility.UrlEncode(Credential(environment, Constants.REDIRECT_URI)));
        }

        public OAuthResponse GetAccessToken(OAuthEnvironment environment, string refreshToken, IList<string> scopes)
        {
            return Token(environment, "grant_type=refresh_token&refresh_token=" + HttpUtility.UrlEncode(refreshToken) + "&scope=" + HttpUtility.UrlEncode(string.Join(" ", scopes)));
        }

        /// <summary>Posts the grant to the token endpoint with the app's Basic credentials and reads the tokens.</summary>
        private OAuthResponse Token(OAuthEnvironment environment, string form)
        {
            var http = (HttpWebRequest)WebRequest.Create(ApiEndpoint + "/identity/v1/oauth2/token");
            http.Method = "POST";
            http.ContentType = "application/x-www-form-urlencoded";
            http.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Credential(environment, Constants.APP_ID) + ":" + Credential(environment, Constants.CERT_ID)));
            var body = Encoding.UTF8.GetBytes(form);
            using (var s = http.GetRequestStream()) s.Write(body, 0, body.Length);
            HttpWebResponse answer;
            try
            {
                answer = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                answer = (HttpWebResponse)ex.Response;
            }
            JObject json;
            using (answer)
            using (var r = new StreamReader(answer.GetResponseStream())) json = JObject.Parse(r.ReadToEnd());
            var response = new OAuthResponse { ErrorMessage = (string)json["error_description"] ?? (string)json["error"] };
            if (json["access_token"] != null)
                response.AccessToken = new OAuthToken { Token = (string)json["access_token"], ExpiresOn = DateTime.Now.AddSeconds((int)json["expires_in"]) };
            if (json["refresh_token"] != null)
                response.RefreshToken = new OAuthToken { Token = (string)json["refresh_token"], ExpiresOn = DateTime.Now.AddSeconds((int)json["refresh_token_expires_in"]) };
            return response;
        }
    }
}

namespace eBay.ApiClient.Auth.OAuth2.Model
{
    public enum OAuthEnvironment
    {
        PRODUCTION,
        SANDBOX,
    }

    public static class Constants
    {
        public const string APP_ID = "appid";
        public const string CERT_ID = "certid";
        public const string DEV_ID = "devid";
        public const string REDIRECT_URI = "redirecturi";
    }

    public class CredPairs
    {
        public string key { get; set; }
        public string value { get; set; }
    }

    public class OAuthToken
    {
        public string Token { get; set; }
        public DateTime ExpiresOn { get; set; }
    }

    public class OAuthResponse
    {
        public OAuthToken AccessToken { get; set; }
        public OAuthToken RefreshToken { get; set; }
        public string ErrorMessage { get; set; }
    }
}
