/*
 * Parses a JSON payload of connection settings and SKU/quantity items, builds an XML inventory
 * feed from it, writes the feed to a uniquely named text file under the application's base
 * directory, and submits that file through the Marketplace Web Service client. UpdateQuantity
 * stores the parsed settings in private fields that AmazonQuantityUpdate then reads, so those
 * settings must be set before a submission. Results and errors go to a log file through the shared
 * Logger.
 */
using MarketplaceWebService;
using MarketplaceWebService.Model;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Dalnetia
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("A71AC63A-2299-4177-995C-FE2B6C12406A")]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(IAmazonConnector_Events))]
    public class AmazonConnector : IAmazonConnector
    {
        /// <summary>
        /// Each UpdateQuantity call overwrites these settings, and AmazonQuantityUpdate reads them;
        /// they stay null until UpdateQuantity has run once.
        /// </summary>
        private string _marketplaceID;
        private string _sellerID;
        private string _domain;
        private string _appName;
        private string _version;
        private string _accessKey;
        private string _secretKey;

  

        /// <summary>
        /// One Logger per instance; its log file is set again at the start of each UpdateQuantity
        /// call.
        /// </summary>
        Logger lw = new Logger();
        public bool UpdateQuantity(string sJson)
        {
            lw.SetLogFile("log\\AmazonConnector", true);

            // Parsing happens before the try block, so malformed JSON throws to the caller instead
            // of returning false.
            dynamic AmazonObject = JObject.Parse(sJson);


            _marketplaceID = AmazonObject.MarketplaceID;
            _sellerID = AmazonObject.SellerID;
            _domain = AmazonObject.Domain;
            _appName = AmazonObject.AppName;
            _version = AmazonObject.Version;
            // The JSON keys must match exactly, including the lowercase k in Accesskey and
            // Secretkey.
            _accessKey = AmazonObject.Accesskey;
            _secretKey = AmazonObject.Secretkey;

            try
            {
                Guid uuid = Guid.NewGuid();
                var pathLogfile = AppDomain.CurrentDomain.BaseDirectory + @"\RepricerLogs\Input Files";
                Directory.CreateDirectory(pathLogfile);
                // The GUID gives each call its own file, so repeated updates never overwrite an
                // earlier feed file.
                string path = System.IO.Path.Combine(pathLogfile, "QuantityUpdateAmazonItem_" + uuid.ToString() + ".txt");
                var sbMessageFeed = new StringBuilder();
                sbMessageFeed.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?>	");
                sbMessageFeed.AppendLine();
                sbMessageFeed.Append(@"<AmazonEnvelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:noNamespaceSchemaLocation=""amzn-envelope.xsd"">	");
                sbMessageFeed.AppendLine();
                sbMessageFeed.Append(@"<Header>	");
                sbMessageFeed.AppendLine();
                sbMessageFeed.Append(@"<DocumentVersion>1.01</DocumentVersion>	");                
                sbMessageFeed.AppendLine();
                // The header's merchant identifier is the SellerID, as is the request's Merchant
                // field further down.
                sbMessageFeed.Append(@"<MerchantIdentifier>" + _sellerID + "</MerchantIdentifier>	");
                sbMessageFeed.AppendLine();
                sbMessageFeed.Append(@"</Header>	");
                sbMessageFeed.AppendLine();
                sbMessageFeed.Append(@"<MessageType>Inventory</MessageType>	");
                sbMessageFeed.AppendLine();
                // Message IDs count from 1 in item order; three items get the IDs 1, 2 and 3.
                var MessageID = 1;
                // An empty Items array still produces a complete envelope with a header and no
                // Message elements, and that envelope is submitted.
                foreach (var item in AmazonObject.Items)
                {
                    sbMessageFeed.Append(@"<Message>	");
                    sbMessageFeed.AppendLine();
                    sbMessageFeed.Append(@"<MessageID>" + MessageID.ToString() + @"</MessageID>	");
                    sbMessageFeed.AppendLine();
                    sbMessageFeed.Append(@"<OperationType>Update</OperationType>	");
                    sbMessageFeed.AppendLine();
                    sbMessageFeed.Append(@"<Inventory>	");
                    sbMessageFeed.AppendLine();
                    // SKU and quantity are escaped, so markup characters stay text inside the feed.
                    sbMessageFeed.Append(@"<SKU>" + System.Security.SecurityElement.Escape((string)item.Sku) + @"</SKU>	");
                    sbMessageFeed.AppendLine();
                    // The string cast converts a numeric JSON value such as 5 into "5" before it
                    // is escaped.
                    sbMessageFeed.Append(@"<Quantity>" + System.Security.SecurityElement.Escape((string)item.Quantity) + @"</Quantity>	");
                    sbMessageFeed.AppendLine();
                    sbMessageFeed.Append(@"<SwitchFulfillmentTo>MFN</SwitchFulfillmentTo>	");
                    sbMessageFeed.AppendLine();
                    sbMessageFeed.Append(@"</Inventory>	");
                    sbMessageFeed.AppendLine();
                    sbMessageFeed.Append(@"</Message>	");
                    sbMessageFeed.AppendLine();

                    MessageID += 1;
                }
                sbMessageFeed.Append(@"</AmazonEnvelope>	");
                sbMessageFeed.AppendLine();

                // The file is created once the feed is complete, so a failure while building it
                // leaves no open file behind.
                StreamWriter sourceFile = File.CreateText(path);
                sourceFile.Write(sbMessageFeed.ToString());
                sourceFile.Close();
                // The method's result is the submission result, and reaching the submission means
                // the feed file was written.
                return AmazonQuantityUpdate(path);

            }
            catch (System.Exception e)
            {
                lw.Message("Fehler:" + e.Message);
                return false;
            }
        }

        public bool AmazonQuantityUpdate(String Path)
        {
            SubmitFeedRequest request = new SubmitFeedRequest();

            request.Merchant = _sellerID;
            // The opened file stream becomes the request body, and it stays open until the finally
            // block below closes it.
            request.FeedContent = System.IO.File.Open(Path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // Computing the hash reads through the stream, which is why the position is reset to
            // zero below.
            request.ContentMD5 = MarketplaceWebServiceClient.CalculateContentMD5(request.FeedContent);
            MarketplaceWebServiceConfig config = new MarketplaceWebServiceConfig();
            config.ServiceURL = _domain;
            config.SetUserAgentHeader(
                _appName,
                _version,
                "dBase");

            // Without this rewind the stream would sit at its end, and the submitted body would
            // not match the hashed content.
            request.FeedContent.Position = 0;
            // This feed type tells the service to treat the content as inventory availability
            // data.
            request.FeedType = "_POST_INVENTORY_AVAILABILITY_DATA_";
            MarketplaceWebService.MarketplaceWebService service = new MarketplaceWebService.MarketplaceWebServiceClient(_accessKey, _secretKey, config);
            // Any service failure here propagates to the caller's catch, which logs it and returns
            // false; the feed file is closed either way.
            try
            {
                FeedSubmissionInfo response = service.SubmitFeed(request).SubmitFeedResult.FeedSubmissionInfo;
                lw.Message("Update erfolgreich durchgeführt mit Id: " + response.FeedSubmissionId);
            }
            finally
            {
                request.FeedContent.Close();
            }

            // True is returned only when SubmitFeed returned without throwing, which is the point
            // where the submission ID has been logged.
            return true;
        }
    }
}
