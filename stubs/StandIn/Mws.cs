// Stand-in for Amazon MWS (Feeds and Reports): SubmitFeed keeps each feed, RequestReport records a request
// and makes its report, GetReportList and GetReportCount answer from the reports held. Errors come as MWS
// error XML with a 4xx status. Data folder: reports.xml (ReportInfo elements) with the reports there already.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace StandIn
{
    public class MwsService : Service
    {
        public static readonly XNamespace Ns = "http://mws.amazonaws.com/doc/2009-01-01/";

        public class Feed
        {
            public string Id, Merchant, Type, Options;
            public List<string> Marketplaces;
            public byte[] Content;
        }

        public readonly List<Feed> Feeds = new List<Feed>();
        private List<XElement> reports;
        private int next = 50001;

        public List<XElement> Reports
        {
            get
            {
                if (reports == null)
                {
                    var file = Path.Combine(Data, "reports.xml");
                    reports = File.Exists(file) ? XElement.Load(file).Elements().Select(e => Qualify(e)).ToList() : new List<XElement>();
                }
                return reports;
            }
        }

        private static XElement Qualify(XElement e)
        {
            return new XElement(Ns + e.Name.LocalName, e.HasElements ? (object)e.Elements().Select(Qualify) : e.Value);
        }

        public override void Handle(HttpListenerContext ctx, string path, byte[] body)
        {
            var p = new NameValueCollection(ctx.Request.QueryString);
            if (ctx.Request.ContentType != null && ctx.Request.ContentType.StartsWith("application/x-www-form-urlencoded"))
                p.Add(HttpUtility.ParseQueryString(System.Text.Encoding.UTF8.GetString(body)));
            var requestId = Guid.NewGuid().ToString();
            ctx.Response.Headers["x-mws-request-id"] = requestId;
            ctx.Response.Headers["x-mws-timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
            ctx.Response.Headers["x-mws-response-context"] = "standin/" + p["Action"];
            // Only the Merchant parameter is checked here; no access key, timestamp or Signature
            // is verified, whereas MWS rejects a request whose signature does not match.
            if (string.IsNullOrEmpty(p["Merchant"]))
            {
                Error(ctx, 400, "MissingParameter", "The request must contain the parameter Merchant.", requestId);
                return;
            }
            XElement result;
            switch (p["Action"])
            {
                case "SubmitFeed":
                    using (var md5 = MD5.Create())
                        if (ctx.Request.Headers["Content-MD5"] != Convert.ToBase64String(md5.ComputeHash(body)))
                        {
                            Error(ctx, 400, "ContentMD5DoesNotMatch", "the Content-MD5 HTTP header you passed for your feed did not match the Content-MD5 we calculated for your feed", requestId);
                            return;
                        }
                    if (!Regex.IsMatch(p["FeedType"] ?? "", "^_(POST|UPLOAD)_[A-Z0-9_]+_$"))
                    {
                        Error(ctx, 400, "InvalidParameterValue", "Invalid FeedType: " + p["FeedType"], requestId);
                        return;
                    }
                    var feed = new Feed
                    {
                        Id = (next++).ToString(),
                        Merchant = p["Merchant"],
                        Type = p["FeedType"],
                        Options = p["FeedOptions"],
                        Marketplaces = p.AllKeys.Where(k => k.StartsWith("MarketplaceIdList.Id.")).Select(k => p[k]).ToList(),
                        Content = body,
                    };
                    Feeds.Add(feed);
                    result = new XElement(Ns + "SubmitFeedResult", new XElement(Ns + "FeedSubmissionInfo",
                        new XElement(Ns + "FeedSubmissionId", feed.Id),
                        new XElement(Ns + "FeedType", feed.Type),
                        new XElement(Ns + "SubmittedDate", XmlDate(DateTime.UtcNow)),
                        new XElement(Ns + "FeedProcessingStatus", "_SUBMITTED_")));
                    break;
                case "RequestReport":
                    var requestNo = (next++).ToString();
                    // The request is answered as _DONE_ and its report is added at once, whereas
                    // MWS first answers _SUBMITTED_ and makes the report later.
                    var info = new XElement(Ns + "ReportRequestInfo",
                        new XElement(Ns + "ReportRequestId", requestNo),
                        new XElement(Ns + "ReportType", p["ReportType"]),
                        new XElement(Ns + "StartDate", p["StartDate"]),
                        new XElement(Ns + "EndDate", p["EndDate"]),
                        new XElement(Ns + "SubmittedDate", XmlDate(DateTime.UtcNow)),
                        new XElement(Ns + "ReportProcessingStatus", "_DONE_"));
                    Reports.Add(new XElement(Ns + "ReportInfo",
                        new XElement(Ns + "ReportId", (next++).ToString()),
                        new XElement(Ns + "ReportType", p["ReportType"]),
                        new XElement(Ns + "ReportRequestId", requestNo),
                        new XElement(Ns + "AvailableDate", XmlDate(DateTime.UtcNow)),
                        new XElement(Ns + "Acknowledged", "false")));
                    result = new XElement(Ns + "RequestReportResult", info);
                    break;
                case "GetReportList":
                    var list = Reports.AsEnumerable();
                    if (p["Acknowledged"] != null) list = list.Where(r => (string)r.Element(Ns + "Acknowledged") == p["Acknowledged"]);
                    if (p["AvailableFromDate"] != null) list = list.Where(r => (DateTime)r.Element(Ns + "AvailableDate") >= DateTime.Parse(p["AvailableFromDate"], CultureInfo.InvariantCulture));
                    // MaxCount has no upper limit here and HasNext comes without a NextToken,
                    // whereas MWS caps MaxCount at 100 and returns a NextToken when more reports
                    // remain.
                    var max = int.Parse(p["MaxCount"] ?? "10");
                    result = new XElement(Ns + "GetReportListResult",
                        new XElement(Ns + "HasNext", list.Count() > max ? "true" : "false"),
                        list.Take(max));
                    break;
                case "GetReportCount":
                    // The count ignores every filter parameter, whereas MWS GetReportCount takes
                    // report type, acknowledged and date filters.
                    result = new XElement(Ns + "GetReportCountResult", new XElement(Ns + "Count", Reports.Count));
                    break;
                default:
                    Error(ctx, 400, "InvalidAction", "Unknown action " + p["Action"], requestId);
                    return;
            }
            var answer = new XElement(Ns + p["Action"] + "Response", result,
                new XElement(Ns + "ResponseMetadata", new XElement(Ns + "RequestId", requestId)));
            Reply(ctx, 200, "text/xml", answer.ToString());
        }

        private static string XmlDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        private static void Error(HttpListenerContext ctx, int status, string code, string message, string requestId)
        {
            Reply(ctx, status, "text/xml", new XElement(Ns + "ErrorResponse",
                new XElement(Ns + "Error", new XElement(Ns + "Type", "Sender"), new XElement(Ns + "Code", code), new XElement(Ns + "Message", message)),
                new XElement(Ns + "RequestId", requestId)).ToString());
        }
    }
}
