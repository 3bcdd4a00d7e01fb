// Replacement for the eBay .NET trading SDK (eBay.Service.Core.Sdk and eBay.Service.Util): the context, the
// credentials, ApiException and the call base. Each call posts its request as eBay XML to
// ApiContext.SoapApiServerUrl (call name, site and credentials in the X-EBAY-API headers), keeps the raw reply in
// SoapResponse, reads it into ApiResponse and raises ApiException with the errors when the reply says Failure.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using eBay.Service.Core.Soap;
using eBay.Service.Util;

namespace eBay.Service.Core.Sdk
{
    public class ApiAccount
    {
        public string Application { get; set; }
        public string Certificate { get; set; }
        public string Developer { get; set; }
    }

    public class ApiCredential
    {
        public ApiAccount ApiAccount { get; set; } = new ApiAccount();
        public string eBayToken { get; set; }
    }

    public class ApiContext
    {
        public string SoapApiServerUrl { get; set; }
        public string EPSServerUrl { get; set; }
        public ApiCredential ApiCredential { get; set; } = new ApiCredential();
        public SiteCodeType Site { get; set; }
    }

    public class ApiException : Exception
    {
        public ApiException(string message, ErrorTypeCollection errors) : base(message)
        {
            Errors = errors;
        }

        public ErrorTypeCollection Errors { get; }
    }

    /// <summary>One trading call: its request is built by the call class, its reply read into TResponse.</summary>
    public abstract class ApiCall<TResponse> where TResponse : AbstractResponseType
    {
        protected ApiCall(ApiContext context)
        {
            ApiContext = context;
        }

        public ApiContext ApiContext { get; }
        public DetailLevelCodeTypeCollection DetailLevelList { get; set; } = new DetailLevelCodeTypeCollection();
        public bool EnableCompression { get; set; }
        public string SoapResponse { get; private set; }
        public TResponse ApiResponse { get; private set; }
        public DateTime ResponseTime { get; private set; }

        protected string CallName => GetType().Name.Substring(0, GetType().Name.Length - "Call".Length);

        /// <summary>The call's own request elements, after RequesterCredentials and DetailLevel.</summary>
        protected abstract void WriteRequest(XElement request);

        public void Execute()
        {
            // The request goes out as a plain XML API body with X-EBAY-API headers rather than the
            // SOAP envelope the SDK posts, so SoapApiServerUrl has to name an endpoint that takes
            // XML API calls.
            var request = new XElement(SdkXml.Ns + CallName + "Request",
                new XElement(SdkXml.Ns + "RequesterCredentials", new XElement(SdkXml.Ns + "eBayAuthToken", ApiContext.ApiCredential.eBayToken)));
            foreach (var level in DetailLevelList) request.Add(new XElement(SdkXml.Ns + "DetailLevel", level));
            WriteRequest(request);
            var http = (HttpWebRequest)WebRequest.Create(ApiContext.SoapApiServerUrl);
            http.Method = "POST";
            http.ContentType = "text/xml; charset=utf-8";
            http.Headers["X-EBAY-API-CALL-NAME"] = CallName;
            http.Headers["X-EBAY-API-SITEID"] = ((int)ApiContext.Site).ToString();
            http.Headers["X-EBAY-API-COMPATIBILITY-LEVEL"] = "1155";
            http.Headers["X-EBAY-API-APP-NAME"] = ApiContext.ApiCredential.ApiAccount.Application;
            http.Headers["X-EBAY-API-DEV-NAME"] = ApiContext.ApiCredential.ApiAccount.Developer;
            http.Headers["X-EBAY-API-CERT-NAME"] = ApiContext.ApiCredential.ApiAccount.Certificate;
            if (EnableCompression) http.AutomaticDecompression = DecompressionMethods.GZip;
            SoapResponse = SdkXml.Send(http, Encoding.UTF8.GetBytes(request.ToString(SaveOptions.DisableFormatting)));
            ApiResponse = SdkXml.Read<TResponse>(SoapResponse);
            ResponseTime = ApiResponse.Timestamp;
            if (ApiResponse.Ack == AckCodeType.Failure)
                throw new ApiException(ApiResponse.Errors.Count > 0 ? ApiResponse.Errors[0].LongMessage : CallName + " failed", ApiResponse.Errors);
        }
    }
}

namespace eBay.Service.Util
{
    /// <summary>eBay XML in and out of the SDK's types.</summary>
    public static class SdkXml
    {
        public static readonly XNamespace Ns = Core.Soap.Ns.EBay;

        public static XElement Element(string name, object value)
        {
            var doc = new XDocument();
            using (var writer = doc.CreateWriter())
                new XmlSerializer(value.GetType(), new XmlRootAttribute(name) { Namespace = Core.Soap.Ns.EBay }).Serialize(writer, value);
            doc.Root.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            return doc.Root;
        }

        public static T Read<T>(string xml)
        {
            var root = new XmlRootAttribute(typeof(T).Name.Substring(0, typeof(T).Name.Length - "Type".Length)) { Namespace = Core.Soap.Ns.EBay };
            using (var reader = new StringReader(xml)) return (T)new XmlSerializer(typeof(T), null, new Type[0], root, Core.Soap.Ns.EBay).Deserialize(reader);
        }

        public static string Send(HttpWebRequest http, byte[] body)
        {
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
            using (answer)
            using (var r = new StreamReader(answer.GetResponseStream(), Encoding.UTF8)) return r.ReadToEnd();
        }
    }
}
