// Stand-in for the Shoepping merchant API: order pages as XML, order status posts, Basic auth.
// Data folder: token.txt (the accepted Basic credential) and orders.xml (ns2:order elements under any root).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace StandIn
{
    public class ShoeppingService : Service
    {
        public const int PageSize = 10;
        public static readonly XNamespace Ns2 = "https://portal.shoepping.at/marketplaceportal/resources/merchant/orders.xsd";

        private string token;
        public List<XElement> Orders;
        /// <summary>What was posted for each order number, in order of arrival.</summary>
        public readonly Dictionary<string, List<XElement>> Posted = new Dictionary<string, List<XElement>>();

        private void Load()
        {
            if (Orders != null) return;
            token = File.ReadAllText(Path.Combine(Data, "token.txt")).Trim();
            Orders = XDocument.Load(Path.Combine(Data, "orders.xml")).Root.Elements(Ns2 + "order").ToList();
        }

        public XElement Order(string code)
        {
            Load();
            return Orders.FirstOrDefault(o => (string)o.Element(Ns2 + "code") == code);
        }

        public override void Handle(HttpListenerContext ctx, string path, byte[] body)
        {
            Load();
            if (ctx.Request.Headers["Authorization"] != "Basic " + token)
            {
                Reply(ctx, 401, "text/xml", "<error><message>Unauthorized</message></error>");
                return;
            }
            if (ctx.Request.HttpMethod == "POST" && path == "orders")
            {
                PostStatus(ctx, XDocument.Parse(Encoding.UTF8.GetString(body)).Root);
                return;
            }
            // GET {Command}?from=...&page=...: orders dated from 'from' on, pages of PageSize counted from 0
            var from = ctx.Request.QueryString["from"];
            var page = int.Parse(ctx.Request.QueryString["page"] ?? "0");
            var fromDate = string.IsNullOrEmpty(from) ? DateTime.MinValue : DateTime.Parse(from, System.Globalization.CultureInfo.InvariantCulture);
            var list = Orders.Where(o => (DateTime)o.Element(Ns2 + "date") >= fromDate).ToList();
            var doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement(Ns2 + "orderPage", new XAttribute(XNamespace.Xmlns + "ns2", Ns2.NamespaceName),
                    new XElement(Ns2 + "orders", list.Skip(page * PageSize).Take(PageSize)),
                    new XElement(Ns2 + "page", page),
                    new XElement(Ns2 + "totalCount", list.Count)));
            Reply(ctx, 200, "text/xml", doc.Declaration + doc.ToString(SaveOptions.DisableFormatting));
        }

        private void PostStatus(HttpListenerContext ctx, XElement root)
        {
            var message = root.Elements().First();
            var number = (string)message.Elements().First(e => e.Name.LocalName == "orderNumber");
            var order = Order(number);
            if (order == null)
            {
                Reply(ctx, 404, "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><error><message>Unknown order " + number + "</message></error>");
                return;
            }
            string status;
            switch (message.Name.LocalName)
            {
                case "orderConfirmed": status = "CONFIRMED"; break;
                case "orderCommissioningStarted": status = "COMMISSIONING_STARTED"; break;
                case "orderShipped": status = "SHIPPED"; break;
                default:
                    Reply(ctx, 400, "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><error><message>Unknown status " + message.Name.LocalName + "</message></error>");
                    return;
            }
            order.SetElementValue(Ns2 + "status", status);
            if (!Posted.ContainsKey(number)) Posted[number] = new List<XElement>();
            Posted[number].Add(message);
            Reply(ctx, 200, "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><orderStatusResponse><orderNumber>" + number + "</orderNumber><status>" + status + "</status></orderStatusResponse>");
        }
    }
}
