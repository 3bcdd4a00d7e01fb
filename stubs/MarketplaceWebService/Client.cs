// Replacement for the Amazon MWS client library (MarketplaceWebService), which no registry serves: only the
// members that Amazon.WebService and Dalnetia.AmazonConnector call. Each call goes over HTTP to config.ServiceURL
// as an MWS query request (the feed content as the body, with its Content-MD5); the XML answer is read into the
// response classes, an error answer becomes a MarketplaceWebServiceException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;
using System.Xml.Serialization;
using MarketplaceWebService.Model;

namespace MarketplaceWebService
{
    public interface MarketplaceWebService
    {
        GetReportCountResponse GetReportCount(GetReportCountRequest request);
        GetReportListResponse GetReportList(GetReportListRequest request);
        RequestReportResponse RequestReport(RequestReportRequest request);
        SubmitFeedResponse SubmitFeed(SubmitFeedRequest request);
    }

    /// <summary>
    /// This stub config holds only the service URL and user agent, unlike the MWS library's config,
    /// which also has settings such as MaxErrorRetry.
    /// </summary>
    public class MarketplaceWebServiceConfig
    {
        public string ServiceURL { get; set; }
        public string UserAgent { get; private set; } = "MarketplaceWebService";

        public void SetUserAgentHeader(string applicationName, string applicationVersion, string programmingLanguage)
        {
            UserAgent = applicationName + "/" + applicationVersion + " (Language=" + programmingLanguage + ")";
        }
    }

    public class MarketplaceWebServiceClient : MarketplaceWebService
    {
        public const string Namespace = "http://mws.amazonaws.com/doc/2009-01-01/";
        private readonly string accessKeyId;
        private readonly MarketplaceWebServiceConfig config;

        /// <summary>
        /// Only the access key is kept: the secret key is ignored and no Signature parameter is
        /// sent, unlike the MWS client library, which signs every request with the secret key.
        /// </summary>
        public MarketplaceWebServiceClient(string awsAccessKeyId, string awsSecretAccessKey, MarketplaceWebServiceConfig config)
        {
            accessKeyId = awsAccessKeyId;
            this.config = config;
        }

        public MarketplaceWebServiceClient(string awsAccessKeyId, string awsSecretAccessKey, string applicationName, string applicationVersion, MarketplaceWebServiceConfig config)
            : this(awsAccessKeyId, awsSecretAccessKey, config)
        {
            config.SetUserAgentHeader(applicationName, applicationVersion, "C#");
        }

        public static string CalculateContentMD5(Stream content)
        {
            using (var md5 = MD5.Create()) return Convert.ToBase64String(md5.ComputeHash(content));
        }

        public GetReportCountResponse GetReportCount(GetReportCountRequest request)
        {
            return Invoke<GetReportCountResponse>("GetReportCount", new Dictionary<string, string> { { "Merchant", request.Merchant } }, null, null);
        }

        public GetReportListResponse GetReportList(GetReportListRequest request)
        {
            return Invoke<GetReportListResponse>("GetReportList", new Dictionary<string, string>
            {
                { "Merchant", request.Merchant },
                { "MaxCount", request.MaxCount?.ToString(CultureInfo.InvariantCulture) },
                { "Acknowledged", request.Acknowledged?.ToString().ToLowerInvariant() },
                { "AvailableFromDate", Iso(request.AvailableFromDate) },
            }, null, null);
        }

        public RequestReportResponse RequestReport(RequestReportRequest request)
        {
            return Invoke<RequestReportResponse>("RequestReport", new Dictionary<string, string>
            {
                { "Merchant", request.Merchant },
                { "ReportType", request.ReportType },
                { "StartDate", Iso(request.StartDate) },
                { "EndDate", Iso(request.EndDate) },
            }, null, null);
        }

        public SubmitFeedResponse SubmitFeed(SubmitFeedRequest request)
        {
            var parameters = new Dictionary<string, string>
            {
                { "Merchant", request.Merchant },
                { "MWSAuthToken", request.MWSAuthToken },
                { "FeedType", request.FeedType },
                { "FeedOptions", request.FeedOptions },
            };
            var ids = request.MarketplaceIdList?.Id ?? new List<string>();
            for (int i = 0; i < ids.Count; i++) parameters["MarketplaceIdList.Id." + (i + 1)] = ids[i] ?? "";
            var body = new MemoryStream();
            request.FeedContent.CopyTo(body);
            return Invoke<SubmitFeedResponse>("SubmitFeed", parameters, body.ToArray(), request.ContentMD5);
        }

        private static string Iso(DateTime? date)
        {
            return date?.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>Sends one action; with a feed the parameters go into the query string and the feed is the body.</summary>
        private T Invoke<T>(string action, Dictionary<string, string> parameters, byte[] feed, string contentMd5) where T : Response
        {
            parameters["Action"] = action;
            parameters["AWSAccessKeyId"] = accessKeyId;
            parameters["Version"] = "2009-01-01";
            parameters["Timestamp"] = Iso(DateTime.Now);
            var query = string.Join("&", parameters.Where(p => p.Value != null).Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value)));
            var url = config.ServiceURL;
            if (feed != null) url += (url.Contains("?") ? "&" : "?") + query;
            var http = (HttpWebRequest)WebRequest.Create(url);
            http.Method = "POST";
            http.UserAgent = config.UserAgent;
            byte[] body;
            if (feed != null)
            {
                http.ContentType = "application/octet-stream";
                http.Headers["Content-MD5"] = contentMd5;
                body = feed;
            }
            else
            {
                http.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
                body = Encoding.UTF8.GetBytes(query);
            }
            using (var s = http.GetRequestStream()) s.Write(body, 0, body.Length);
            HttpWebResponse answer;
            try
            {
                // A failed call is never retried in this stub, unlike the MWS client library,
                // which retries server errors up to its configured MaxErrorRetry.
                answer = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                answer = (HttpWebResponse)ex.Response;
            }
            string xml;
            using (answer)
            using (var r = new StreamReader(answer.GetResponseStream(), Encoding.UTF8)) xml = r.ReadToEnd();
            var header = new ResponseHeaderMetadata(answer.Headers["x-mws-request-id"], answer.Headers["x-mws-response-context"], answer.Headers["x-mws-timestamp"]);
            if ((int)answer.StatusCode >= 400)
                throw MarketplaceWebServiceException.From(answer.StatusCode, xml, header);
            T response;
            using (var r = new StringReader(xml)) response = (T)new XmlSerializer(typeof(T)).Deserialize(r);
            response.ResponseHeaderMetadata = header;
            return response;
        }
    }

    public class MarketplaceWebServiceException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }
        public string ErrorCode { get; private set; }
        public string ErrorType { get; private set; }
        public string RequestId { get; private set; }
        public string XML { get; private set; }
        public ResponseHeaderMetadata ResponseHeaderMetadata { get; private set; }

        public MarketplaceWebServiceException(string message) : base(message)
        {
        }

        internal static MarketplaceWebServiceException From(HttpStatusCode status, string xml, ResponseHeaderMetadata header)
        {
            XNamespace ns = MarketplaceWebServiceClient.Namespace;
            XElement root = null;
            try { root = XElement.Parse(xml); } catch (System.Xml.XmlException) { }
            var error = root?.Element(ns + "Error");
            return new MarketplaceWebServiceException((string)error?.Element(ns + "Message") ?? status.ToString())
            {
                StatusCode = status,
                ErrorCode = (string)error?.Element(ns + "Code"),
                ErrorType = (string)error?.Element(ns + "Type"),
                RequestId = (string)root?.Element(ns + "RequestId"),
                XML = xml,
                ResponseHeaderMetadata = header,
            };
        }
    }
}
