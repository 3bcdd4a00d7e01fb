/*
 * A COM-visible wrapper around the Marketplace Web Service client lets a COM caller set
 * credentials and an endpoint as properties and build the client once. The caller can then count
 * and list reports, request an orders report, and submit feed files, including PDF invoices with
 * metadata. CreateService must run after the keys, ServiceURL and application name and version are
 * set, and before any other call, because every request goes through the shared service field.
 * Report counts come back as text gathered in ServerResponse. The other calls return response XML,
 * which also stays in the XML property, and feed submissions set StatusCode as well.
 */
using System;
using System.Collections.Generic;
using MarketplaceWebService;
using System.IO;
using System.Runtime.InteropServices;
using MarketplaceWebService.Model;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Windows;

namespace Amazon
{
    /// <summary>
    /// Contract exposed to COM callers. Because the class below uses ClassInterfaceType.None, COM
    /// clients reach the object only through interfaces such as this one.
    /// </summary>
    [ComVisible(true)]
    [Guid("F484759E-1FFB-4ECC-A936-89E540C46CD5")]
    public interface IAmazon
    {
        string accessKeyId { get; set; }
        string secretAccessKey { get; set; }
        string MWSAuthToken { get; set; }
        string merchantId { get; set; }
        string marketplaceId { get; set; }
        string applicationName { get; set; }
        string applicationVersion { get; set; }
        string ServiceURL { get; set; }
        string ServerResponse { get; set; }
        string XML { get; set; }
        string StatusCode { get; set; }
        string Request { get; set; }
        void CreateService();
        string GetReportCount();
        string GetReportList();
        string RequestReport();
        string SubmitFeed(string FeedType, string FilePath);
        string UploadPDFInvoice(string pdfPath, string orderId, string invoiceNumber, double totalAmount, double totalVATAmount, string feedType);

    }
    /// <summary>
    /// Property values persist on the instance between calls, so one object carries the
    /// credentials, the client and the result of the last call.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9E95FAB6-0215-4588-B260-A8897835653F")]
    [ComSourceInterfaces(typeof(IAmazon_Events))]
    public class WebService : IAmazon
    {
        public string accessKeyId { get; set; }
        public string secretAccessKey { get; set; }
        public string MWSAuthToken { get; set; }
        public string merchantId { get; set; }
        public string marketplaceId { get; set; }
        public string applicationName { get; set; }
        public string applicationVersion { get; set; }
        public string ServiceURL { get; set; }

        public string ServerResponse { get; set; }
        public string XML { get; set; }

        public string StatusCode { get; set; }
        public string Request { get; set; }

        /// <summary>
        /// Stays null until CreateService runs, so calling a request method first throws a
        /// NullReferenceException, which none of the catch blocks handle.
        /// </summary>
        public MarketplaceWebServiceClient service;
        public MarketplaceWebServiceConfig config;

       
        /// <summary>
        /// Builds a flat text by appending labels and values with no separators or line breaks. If
        /// the service throws, the exception details are appended after whatever text was already
        /// built, so the result may hold both partial success output and error text.
        /// </summary>
        public string GetReportCount()
        {
            // Cleared first because every later step appends with +=, and text from an earlier
            // call would otherwise remain at the front.
            ServerResponse = "";
            GetReportCountRequest request = new GetReportCountRequest();
            request.Merchant = merchantId;
            try
            {
                GetReportCountResponse response = service.GetReportCount(request);

                if (response.IsSetGetReportCountResult())
                {
                    ServerResponse += "GetReportCountResult";
                    GetReportCountResult  getReportCountResult = response.GetReportCountResult;
                    if (getReportCountResult.IsSetCount())
                    {
                        ServerResponse += "                Count";
                        ServerResponse += "" + getReportCountResult.Count;
                    }
                }
                if (response.IsSetResponseMetadata()) 
                { 
                    ServerResponse += "            ResponseMetadata";
                    ResponseMetadata  responseMetadata = response.ResponseMetadata;
                    if (responseMetadata.IsSetRequestId()) 
                    { 
                        ServerResponse += "                RequestId";
                        ServerResponse += responseMetadata.RequestId;
                    }
                } 
                ServerResponse += "            ResponseHeaderMetadata";
                ServerResponse += "                RequestId";
                ServerResponse += "                    " + response.ResponseHeaderMetadata.RequestId;
                ServerResponse += "                ResponseContext";
                ServerResponse += "                    " + response.ResponseHeaderMetadata.ResponseContext;
                ServerResponse += "                Timestamp";
                ServerResponse += "                    " + response.ResponseHeaderMetadata.Timestamp;
            }
            catch (MarketplaceWebServiceException ex)
            {
                ServerResponse += "Caught Exception: " + ex.Message;
                ServerResponse += "Response Status Code: " + ex.StatusCode;
                ServerResponse += "Error Code: " + ex.ErrorCode;
                ServerResponse += "Error Type: " + ex.ErrorType;
                ServerResponse += "Request ID: " + ex.RequestId;
                ServerResponse += "XML: " + ex.XML;
                ServerResponse += "ResponseHeaderMetadata: " + ex.ResponseHeaderMetadata;
            }
            
            
            return ServerResponse;
        }

        /// <summary>
        /// Asks for at most 10 unacknowledged reports that became available since local midnight 30
        /// days ago. No exception is caught here, so service errors reach the caller, and XML is
        /// left unchanged on failure.
        /// </summary>
        public string GetReportList()
        {
            ServerResponse = "";
            GetReportListRequest request = new GetReportListRequest();
            request.Merchant = merchantId;
            request.MaxCount = 10;
            request.Acknowledged = false;
            request.AvailableFromDate = DateTime.Today.AddDays(-30);
            GetReportListResponse response = service.GetReportList(request);
            XML = response.ToXML();

            return XML;
        }
        /// <summary>
        /// Requests the flat-file orders report for a window from local midnight yesterday until
        /// now. Called at 15:00, for example, the window spans 39 hours. As in GetReportList,
        /// errors propagate and only the response XML is returned.
        /// </summary>
        public string RequestReport()
        {
            ServerResponse = "";       
            RequestReportRequest request = new RequestReportRequest();
            request.Merchant = merchantId;
            request.StartDate = DateTime.Today.AddDays(-1);
            request.EndDate = DateTime.Now;
            request.ReportType = "_GET_FLAT_FILE_ORDERS_DATA_";
            RequestReportResponse response = service.RequestReport(request);
            XML = response.ToXML();
            return XML;
        }

        /// <summary>
        /// On success StatusCode is set to "200" without reading it from the response; on a service
        /// error it holds the error's HTTP status and XML holds the error body. Either way the
        /// method returns XML. The file is closed afterwards, so the same file can be sent again.
        /// </summary>
        public string SubmitFeed(string FeedType,string FilePath)
        {
            ServerResponse = "";
            SubmitFeedRequest request = new SubmitFeedRequest();
            request.MWSAuthToken = MWSAuthToken;
            request.Merchant = merchantId;
            request.FeedType = FeedType;
            // Computing the MD5 reads the stream to its end, so the Position reset below is
            // needed. Without it, the client would send the body from the end and upload nothing.
            request.FeedContent = System.IO.File.Open(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);          
            request.ContentMD5 = MarketplaceWebServiceClient.CalculateContentMD5(request.FeedContent);
            request.FeedContent.Position = 0;
            try
            {
                SubmitFeedResponse response = service.SubmitFeed(request);
                XML = response.ToXML();
                StatusCode = "200";
                

            }
            catch (MarketplaceWebServiceException ex)
            {
                StatusCode = ex.StatusCode.ToString();
                XML = ex.XML;
            }
            finally
            {
                request.FeedContent.Close();
            }
            return XML;
        }
        
                 /// <summary>
                 /// Sends a PDF as a feed, passing order and invoice data in FeedOptions, and
                 /// reports the result in XML and StatusCode the same way SubmitFeed does.
                 /// ServerResponse is not touched here, so it keeps whatever an earlier call left
                 /// in it.
                 /// </summary>
                 public string UploadPDFInvoice(string pdfPath, string orderId, string invoiceNumber, double totalAmount, double totalVATAmount, string feedType)
        {
                SubmitFeedRequest request = new SubmitFeedRequest();
                
                request.MWSAuthToken = MWSAuthToken;
                request.Merchant = merchantId;

                
                request.FeedContent = System.IO.File.OpenRead(pdfPath);
                 // An exact zero total leaves out both amount fields, even if a VAT amount was
                 // passed.
                 if (totalAmount == 0)
                {
                    request.FeedOptions =
                        "metadata:OrderId=" + orderId +
                        ";metadata:InvoiceNumber=" + invoiceNumber;


                }
                 else
                {
                    // Doubles are turned into text with the current culture. Order "A1", invoice
                    // "7", total 12.5 and VAT 2.5 give
                    // "metadata:OrderId=A1;metadata:TotalAmount=12.5;metadata:TotalVATAmount=2.5;metadata:InvoiceNumber=7",
                    // and a culture that uses a decimal comma writes "12,5" instead.
                    request.FeedOptions =
                        "metadata:OrderId=" + orderId +
                        ";metadata:TotalAmount=" + totalAmount +
                        ";metadata:TotalVATAmount=" + totalVATAmount +
                        ";metadata:InvoiceNumber=" + invoiceNumber;


                }
                request.FeedType = feedType;
                // The upload targets only the single marketplace set in marketplaceId.
                request.MarketplaceIdList = new IdList();
                request.MarketplaceIdList.Id = new List<string> { marketplaceId };
                // Uses this class's own MD5 helper rather than the client's, and hashing moves the
                // stream to its end, so the rewind on the next line must stay after it.
                request.ContentMD5 = CalculateContentMD5(request.FeedContent);
                request.FeedContent.Position = 0;
                try
                {
                    SubmitFeedResponse response = service.SubmitFeed(request);
                    XML = response.ToXML();
                    StatusCode = "200";
                    
                }
                catch (MarketplaceWebServiceException ex)
                {

                    XML = ex.XML;
                    StatusCode = ex.StatusCode.ToString();
                    
                }
                finally
                {
                    request.FeedContent.Close();
                }

                return XML;
        }


        /// <summary>
        /// Reads the current property values and replaces any earlier client and config. Changing
        /// keys or ServiceURL later has no effect until this method is called again.
        /// </summary>
        public void CreateService()
        {
            config = new MarketplaceWebServiceConfig();
            config.ServiceURL = ServiceURL;
            service = new MarketplaceWebServiceClient(accessKeyId, secretAccessKey, applicationName, applicationVersion, config);
        }

        /// <summary>
        /// Hashes the stream from its current position to the end and returns the 16-byte digest in
        /// Base64, a 24-character string. The caller has to rewind the stream afterwards.
        /// </summary>
        private static string CalculateContentMD5(Stream content)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(content);
            string contentMd5 = Convert.ToBase64String(hash);
            return contentMd5;
        }


    }


}
