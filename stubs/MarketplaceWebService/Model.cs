// Replacement for the Amazon MWS client library (see Client.cs): requests and responses of the four calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MarketplaceWebService.Model
{
    public class GetReportCountRequest
    {
        public string Merchant { get; set; }
    }

    public class GetReportListRequest
    {
        public string Merchant { get; set; }
        public decimal? MaxCount { get; set; }
        public bool? Acknowledged { get; set; }
        public DateTime? AvailableFromDate { get; set; }
    }

    public class RequestReportRequest
    {
        public string Merchant { get; set; }
        public string ReportType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class SubmitFeedRequest
    {
        public string Merchant { get; set; }
        public string MWSAuthToken { get; set; }
        public string FeedType { get; set; }
        public string FeedOptions { get; set; }
        public IdList MarketplaceIdList { get; set; }
        public Stream FeedContent { get; set; }
        public string ContentMD5 { get; set; }
    }

    public class IdList
    {
        public List<string> Id { get; set; } = new List<string>();
    }

    public class ResponseHeaderMetadata
    {
        public ResponseHeaderMetadata(string requestId, string responseContext, string timestamp)
        {
            RequestId = requestId;
            ResponseContext = responseContext;
            Timestamp = timestamp;
        }

        public string RequestId { get; }
        public string ResponseContext { get; }
        public string Timestamp { get; }

        public override string ToString()
        {
            return "RequestId: " + RequestId + ", ResponseContext: " + ResponseContext + ", Timestamp: " + Timestamp;
        }
    }

    public class ResponseMetadata
    {
        public string RequestId { get; set; }

        public bool IsSetRequestId()
        {
            return RequestId != null;
        }
    }

    /// <summary>What every response has: the metadata in the body and in the headers, and its XML.</summary>
    public abstract class Response
    {
        public ResponseMetadata ResponseMetadata { get; set; }

        [XmlIgnore]
        public ResponseHeaderMetadata ResponseHeaderMetadata { get; set; }

        public bool IsSetResponseMetadata()
        {
            return ResponseMetadata != null;
        }

        public string ToXML()
        {
            var xml = new StringWriter();
            var ns = new XmlSerializerNamespaces();
            ns.Add("", MarketplaceWebServiceClient.Namespace);
            new XmlSerializer(GetType()).Serialize(xml, this, ns);
            return xml.ToString();
        }
    }

    [XmlRoot(Namespace = MarketplaceWebServiceClient.Namespace)]
    public class GetReportCountResponse : Response
    {
        public GetReportCountResult GetReportCountResult { get; set; }

        public bool IsSetGetReportCountResult()
        {
            return GetReportCountResult != null;
        }
    }

    public class GetReportCountResult
    {
        public decimal Count { get; set; }

        [XmlIgnore]
        public bool CountSpecified { get; set; }

        public bool IsSetCount()
        {
            return CountSpecified;
        }
    }

    [XmlRoot(Namespace = MarketplaceWebServiceClient.Namespace)]
    public class GetReportListResponse : Response
    {
        public GetReportListResult GetReportListResult { get; set; }
    }

    public class GetReportListResult
    {
        public string NextToken { get; set; }
        public bool HasNext { get; set; }
        [XmlElement("ReportInfo")]
        public List<ReportInfo> ReportInfo { get; set; } = new List<ReportInfo>();
    }

    public class ReportInfo
    {
        public string ReportId { get; set; }
        public string ReportType { get; set; }
        public string ReportRequestId { get; set; }
        public DateTime AvailableDate { get; set; }
        public bool Acknowledged { get; set; }
    }

    [XmlRoot(Namespace = MarketplaceWebServiceClient.Namespace)]
    public class RequestReportResponse : Response
    {
        public RequestReportResult RequestReportResult { get; set; }
    }

    public class RequestReportResult
    {
        public ReportRequestInfo ReportRequestInfo { get; set; }
    }

    public class ReportRequestInfo
    {
        public string ReportRequestId { get; set; }
        public string ReportType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime SubmittedDate { get; set; }
        public string ReportProcessingStatus { get; set; }
    }

    [XmlRoot(Namespace = MarketplaceWebServiceClient.Namespace)]
    public class SubmitFeedResponse : Response
    {
        public SubmitFeedResult SubmitFeedResult { get; set; }
    }

    public class SubmitFeedResult
    {
        public FeedSubmissionInfo FeedSubmissionInfo { get; set; }
    }

    public class FeedSubmissionInfo
    {
        public string FeedSubmissionId { get; set; }
        public string FeedType { get; set; }
        public DateTime SubmittedDate { get; set; }
        public string FeedProcessingStatus { get; set; }
    }
}
