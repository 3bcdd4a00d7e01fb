using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Dalnetia
{
    /// <summary>
    /// COM entry point. ClassInterfaceType.None means COM callers see only the members of
    /// IOAuthClient, and events are raised through IOAuthClient_Events.
    /// </summary>
    [Guid("B81B008E-E3F7-4FE4-A6D5-62E7FD277ADE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IOAuthClient_Events))]
    [ComVisible(true)]
    public class OAuthClient : IOAuthClient
    {
        /// <summary>
        /// URL/URI oder gesamt URL+Paramter
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// normalizedURL, normalizedParameters and Signature hold the results of the most recent
        /// call to OAuthSignature, OAuthRequestURI or OAuthRequestHeader, and are overwritten by
        /// each one.
        /// </summary>
        public string normalizedURL { get; set; }
        public string normalizedParameters { get; set; }
        public string Signature { get; set; }
        public string Response { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string Token { get; set; }
        public string Timestamp { get; set; }
        public string Nonce { get; set; }
        public string TokenSecret { get; set; }
        public string Method { get; set; }
        public string Protocol { get; set; }
        public string LastError { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// AddParameter keeps this list sorted by Name, and Prepare appends the parameters to URL
        /// in that order.
        /// </summary>
        public List<Parameter> Params = new List<Parameter>();
        /// <summary>
        /// URL before and after the last Prepare, so that a second Prepare adds the parameters once.
        /// </summary>
        private string baseURL, preparedURL;
        
        /// <summary>
        /// Class constructor
        /// </summary>
        public OAuthClient()
        {
            // GET is the default. Method is passed into the signature, so it must match the
            // request actually sent.
            this.Method = "GET";
        }

        /// <summary>
        /// Prepare URL and parameter
        /// </summary>
        public void Prepare()
        {
            try
            {
                // A URL that the last Prepare made goes back to the URL its parameters were added to.
                if (this.URL == preparedURL)
                    this.URL = baseURL;
                baseURL = this.URL;
                // With no parameters, URL is left unchanged.
                if (Params.Count >= 1)
                {
                    if (this.URL.Contains("?"))
                    {
                        foreach (Parameter s in Params)
                        { 
                            this.URL = this.URL + "&" + s.ToString();
                        }
                    }
                    else
                    {
                        string separator = "";
                        this.URL = this.URL + "?";
                        foreach (Parameter s in Params)
                        {
                            this.URL = this.URL + separator + s.ToString();
                            separator = "&";
                        }
                    }

                }
                preparedURL = this.URL;
            }
            catch (Exception e)
            {
                // Failures are shown to the user and left in LastError; Prepare returns normally.
                MessageBox.Show("Die Anfrage konnte nicht erstellt werden:" + Environment.NewLine + e.Message, "Anfrage-Fehler");
                LastError = e.Message;
            }
        }

        /// <summary>
        /// Sends http request
        /// </summary>
        /// <returns></returns>
        public bool Send()
        {
            WebClient webClient = new WebClient();
            try
            {
                // Prepare must run before the header is built so that the signed URL includes the
                // parameters.
                Prepare();

                // A null proxy sends the request directly and bypasses any system proxy.
                webClient.Proxy = null;
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                webClient.Headers.Add("User-Agent", "Dalnetia Warenwirtschaft (Language=dBase10)");
                webClient.Headers.Add("accept", "application/xml");
                // Building the header also sets normalizedURL and normalizedParameters, from which
                // the download below builds its address. Timestamp and Nonce are used as they are
                // set on the object; OAuthTimestamp and OAuthNonce can supply values.
                webClient.Headers.Add("Authorization", OAuthRequestHeader(
                        this.URL,
                        ConsumerKey,
                        ConsumerSecret,
                        Token,
                        TokenSecret,
                        Method,
                        Timestamp,
                        Nonce));
            }
            catch (Exception e)
            {
                // Setup failures, such as a URL that Uri cannot parse, return false before any
                // request is made and leave the message in LastError.
                MessageBox.Show(e.Message + Environment.NewLine + e.Source, "Fehler");
                LastError = e.Message;
                return false;
            }
            try
            {
                this.Response = webClient.DownloadString(this.normalizedURL + "?" + this.normalizedParameters);
                // DownloadString returns only on a success response, so 200 is recorded.
                this.Status = 200;
                this.LastError = "";
                return true;
            }
            catch (System.Net.WebException e)
            {
                // Status receives the numeric WebExceptionStatus value, not an HTTP status code.
                // Exceptions other than WebException are not caught here.
                this.Status = (int)e.Status;
                this.LastError = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Adds parameter
        /// </summary>
        /// <param name="Name"> Naming of the parameter </param>
        /// <param name="Value"> Value of the parameter</param>
        public void AddParameter(string Name, string Value)
        {
            Params.Add(new Parameter() { Name = Name, Value = Value });
            // Sorting after every add keeps Params ordered by Name using culture-sensitive
            // CompareTo. List.Sort is not stable, so duplicate names have no fixed order, and a
            // null Name throws during the comparison.
            Params.Sort(delegate (Parameter p1, Parameter p2)
            {
                return p1.Name.CompareTo(p2.Name);
            });
        }
        /// <summary>
        /// Creates signatures for connections with APIs demanding OAuth.
        /// </summary>
        /// <param name="url">      Url to connect to      </param>
        /// <param name="consumerKey">  Key to be used     </param>
        /// <param name="consumerSecret"> Secret for key to be used </param>
        /// <param name="token"> Token to be used for the connection </param>
        /// <param name="tokenSecret"> Secret for the token of the connection</param>
        /// <param name="httpMethod"> HTTP method to be used (GET,POST) </param>
        /// <param name="timeStamp"> Current Timestamp</param>
        /// <param name="nonce"> Nonce used for the request</param>
        /// <param name="URLEncode">  Boolean wether String should be URLEncoded or not</param>
        /// <returns>  </returns>
        public string OAuthSignature(string url, string consumerKey, string consumerSecret, string token, string tokenSecret, string httpMethod, string timeStamp, string nonce, bool URLEncode)
        {
            OAuth.OAuthBase oauth = new OAuth.OAuthBase();
            Uri uri = new Uri(url);
            string normalizedUrl, normalizedRequestParameters;
            string sig = oauth.GenerateSignature(uri, consumerKey, consumerSecret, token, tokenSecret, httpMethod, timeStamp, nonce, out normalizedUrl, out normalizedRequestParameters);
            this.normalizedURL = normalizedUrl;
            this.normalizedParameters = normalizedRequestParameters;
            this.Signature = sig;


            // Percent-encoding turns "+" into "%2B", "/" into "%2F" and "=" into "%3D".
            if (URLEncode == true)
            { return Uri.EscapeDataString(sig); }
            else { return sig; }
        }

        public string OAuthRequestURI(string url, string consumerKey, string consumerSecret, string token, string tokenSecret, string httpMethod, string timeStamp, string nonce)
        {
            OAuth.OAuthBase oauth = new OAuth.OAuthBase();
            Uri uri = new Uri(url);
            string normalizedUrl, normalizedRequestParameters;
            string sig = oauth.GenerateSignature(uri, consumerKey, consumerSecret, token, tokenSecret, httpMethod, timeStamp, nonce, out normalizedUrl, out normalizedRequestParameters);
            this.normalizedURL = normalizedUrl;
            this.normalizedParameters = normalizedRequestParameters;
            this.Signature = sig;

            // The parameters are joined as normalized (percent-encoded), and the signature is
            // percent-encoded too.
            return normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + Uri.EscapeDataString(sig);
        }
        /// <summary>
        /// This method generates a timestamp needed for sending HTTP Requests
        /// </summary>
        /// <returns>  </returns>
        public string OAuthTimestamp()
        {
            OAuth.OAuthBase oauth = new OAuth.OAuthBase();
            return oauth.GenerateTimeStamp();
        }

        /// <summary>
        /// This method generates a nonce, needed for sending HTTP Requests
        /// </summary>
        /// <returns> Returns generaten nonce </returns>
        public string OAuthNonce()
        {
            OAuth.OAuthBase oauth = new OAuth.OAuthBase();
            return oauth.GenerateNonce();
        }

        public string OAuthRequestHeader(string url, string consumerKey, string consumerSecret, string token, string tokenSecret, string httpMethod, string timeStamp, string nonce)
        {
            OAuth.OAuthBase oauth = new OAuth.OAuthBase();
            Uri uri = new Uri(url);
            string normalizedUrl, normalizedRequestParameters;
            string sig = oauth.GenerateSignature(uri, consumerKey, consumerSecret, token, tokenSecret, httpMethod, timeStamp, nonce, out normalizedUrl, out normalizedRequestParameters);
            this.normalizedURL = normalizedUrl;
            this.normalizedParameters = normalizedRequestParameters;
            this.Signature = sig;
            // HMAC-SHA1 and version 1.0 are fixed text. Key, token, timestamp and nonce are
            // inserted as given; only the signature is percent-encoded.
            return "OAuth oauth_consumer_key=\"" + consumerKey + "\",oauth_token=\"" + token + "\",oauth_signature_method=\"HMAC-SHA1\",oauth_timestamp=\"" + timeStamp + "\",oauth_nonce=\"" + nonce + "\",oauth_version=\"1.0\",oauth_signature=\"" + Uri.EscapeDataString(sig) + "\"";
        }
    }
}
