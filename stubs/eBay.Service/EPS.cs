// Replacement for the eBay .NET trading SDK (eBay.Service.EPS): the picture service. It sends a local picture with
// its UploadSiteHostedPictures request as multipart/form-data to ApiContext.EPSServerUrl and reads the reply.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;
using eBay.Service.Util;

namespace eBay.Service.EPS
{
    public class eBayPictureService
    {
        private readonly ApiContext context;

        public eBayPictureService(ApiContext context)
        {
            this.context = context;
        }

        public UploadSiteHostedPicturesResponseType UpLoadSiteHostedPicture(UploadSiteHostedPicturesRequestType request, string fileName)
        {
            if (request.PictureName == null) request.PictureName = Path.GetFileName(fileName);
            var xml = SdkXml.Element("UploadSiteHostedPicturesRequest", request);
            xml.AddFirst(new XElement(SdkXml.Ns + "RequesterCredentials", new XElement(SdkXml.Ns + "eBayAuthToken", context.ApiCredential.eBayToken)));
            var boundary = "MIME_boundary_" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            var head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"XML Payload\"\r\nContent-Type: text/xml;charset=utf-8\r\n\r\n" + xml
                + "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"dummy\"; filename=\"" + request.PictureName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            var picture = File.ReadAllBytes(fileName);
            var tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(head, 0, head.Length);
            body.Write(picture, 0, picture.Length);
            body.Write(tail, 0, tail.Length);
            var http = (HttpWebRequest)WebRequest.Create(context.EPSServerUrl);
            http.Method = "POST";
            http.ContentType = "multipart/form-data; boundary=" + boundary;
            // Only the call name and site headers go with the upload; the SDK's picture service
            // also sends the compatibility level and the application, developer and certificate
            // names, as ApiCall.Execute does.
            http.Headers["X-EBAY-API-CALL-NAME"] = "UploadSiteHostedPictures";
            http.Headers["X-EBAY-API-SITEID"] = ((int)context.Site).ToString();
            var response = SdkXml.Read<UploadSiteHostedPicturesResponseType>(SdkXml.Send(http, body.ToArray()));
            if (response.Ack == AckCodeType.Failure)
                throw new ApiException(response.Errors.Count > 0 ? response.Errors[0].LongMessage : "UploadSiteHostedPictures failed", response.Errors);
            return response;
        }
    }
}
