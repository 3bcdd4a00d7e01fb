// Stand-in for eBay's trading API (see EBay.cs): the listing calls.
using System;
using System.Linq;
using System.Xml.Linq;

namespace StandIn
{
    public partial class EBayService
    {
        private XElement ActiveItem(string id)
        {
            var item = Item(id) ?? throw new EBayError("17", "This item cannot be accessed because the listing has been deleted or you are not the seller. Item ID: " + id + ".");
            return item;
        }

        private static string Status(XElement item)
        {
            return (string)item.Element(Ns + "SellingStatus")?.Element(Ns + "ListingStatus");
        }

        /// <summary>Starts a listing: its id, start and end, address, status and seller.</summary>
        private XElement List(XElement item)
        {
            var id = (nextId++).ToString();
            var duration = Value(item, "ListingDuration") ?? "GTC";
            var start = DateTime.Now;
            item.Elements(Ns + "ItemID").Remove();
            item.Elements(Ns + "ListingDetails").Remove();
            item.Elements(Ns + "SellingStatus").Remove();
            item.Elements(Ns + "Seller").Remove();
            item.AddFirst(new XElement(Ns + "ItemID", id));
            item.Add(new XElement(Ns + "ListingDetails", new XElement(Ns + "StartTime", Time(start)),
                    new XElement(Ns + "EndTime", Time(start.AddDays(duration.StartsWith("Days_") ? int.Parse(duration.Substring(5)) : 30))),
                    new XElement(Ns + "ViewItemURL", BaseUrl + "/itm/" + id)),
                new XElement(Ns + "SellingStatus", new XElement(Ns + "ListingStatus", "Active")),
                new XElement(Ns + "Seller", new XElement(Ns + "UserID", (string)Store.Attribute("seller"))));
            if (item.Element(Ns + "QuantityAvailable") == null) item.Add(new XElement(Ns + "QuantityAvailable", Value(item, "Quantity")));
            Store.Element(Ns + "Items").Add(item);
            return item;
        }

        /// <summary>The item as eBay reports it: the time left computed from its end.</summary>
        private static XElement Report(XElement item)
        {
            var copy = new XElement(item);
            var left = (DateTime)item.Element(Ns + "ListingDetails").Element(Ns + "EndTime") - DateTime.Now;
            copy.SetElementValue(Ns + "TimeLeft", Status(item) == "Active" && left > TimeSpan.Zero ? System.Xml.XmlConvert.ToString(new TimeSpan(left.Days, left.Hours, left.Minutes, left.Seconds)) : "PT0S");
            return copy;
        }

        private void Listings(string call, XElement request, XElement response)
        {
            var sent = request.Element(Ns + "Item");
            switch (call)
            {
                case "AddFixedPriceItem":
                    // Only the title and the category are checked before listing, whereas eBay
                    // also rejects an AddFixedPriceItem request that lacks other required fields,
                    // such as the start price.
                    if (string.IsNullOrEmpty(Value(sent, "Title")))
                        throw new EBayError("10019", "A title is required for the listing.");
                    var category = Value(sent.Element(Ns + "PrimaryCategory") ?? new XElement("x"), "CategoryID");
                    if (!Store.Element(Ns + "Categories").Elements().Any(c => Value(c, "CategoryID") == category))
                        throw new EBayError("87", "The category " + category + " is not valid. Please select a valid category.");
                    var added = List(new XElement(sent));
                    response.Add(new XElement(Ns + "ItemID", Value(added, "ItemID")), added.Element(Ns + "ListingDetails").Element(Ns + "StartTime"),
                        added.Element(Ns + "ListingDetails").Element(Ns + "EndTime"));
                    break;
                case "ReviseFixedPriceItem":
                    var item = ActiveItem(Value(sent, "ItemID"));
                    if (Status(item) != "Active")
                        throw new EBayError("291", "You are not allowed to revise ended listings.");
                    foreach (var name in sent.Elements().Where(e => e.Name != Ns + "ItemID").Select(e => e.Name).Distinct().ToList())
                    {
                        item.Elements(name).Remove();
                        item.Add(sent.Elements(name).Select(e => new XElement(e)));
                    }
                    foreach (var field in request.Elements(Ns + "DeletedField")) item.Elements(Ns + field.Value.Replace("Item.", "")).Remove();
                    response.Add(new XElement(Ns + "ItemID", Value(item, "ItemID")));
                    break;
                case "RelistFixedPriceItem":
                    var ended = ActiveItem(Value(sent, "ItemID"));
                    if (Status(ended) == "Active")
                        throw new EBayError("21916272", "The item " + Value(sent, "ItemID") + " is still active and cannot be relisted.");
                    var relisted = List(new XElement(ended));
                    ended.Element(Ns + "ListingDetails").SetElementValue(Ns + "RelistedItemID", Value(relisted, "ItemID"));
                    response.Add(new XElement(Ns + "ItemID", Value(relisted, "ItemID")));
                    break;
                case "EndItem":
                    // The request's EndingReason is never read here, while eBay requires it for
                    // EndItem.
                    var ending = ActiveItem(Value(request, "ItemID"));
                    if (Status(ending) != "Active")
                        throw new EBayError("1047", "The auction has already been closed.");
                    ending.Element(Ns + "SellingStatus").SetElementValue(Ns + "ListingStatus", "Completed");
                    ending.Element(Ns + "ListingDetails").SetElementValue(Ns + "EndTime", Time(DateTime.Now));
                    response.Add(new XElement(Ns + "EndTime", Time(DateTime.Now)));
                    break;
                case "GetItem":
                    response.Add(Report(ActiveItem(Value(request, "ItemID"))));
                    break;
                case "GetMyeBaySelling":
                    var sold = Orders.SelectMany(o => o.Descendants(Ns + "Transaction")).ToList();
                    var soldIds = sold.Select(t => Value(t.Element(Ns + "Item"), "ItemID")).ToList();
                    if (request.Element(Ns + "ActiveList") != null)
                        response.Add(new XElement(Ns + "ActiveList", new XElement(Ns + "ItemArray", Page(request.Element(Ns + "ActiveList"), Items.Where(i => Status(i) == "Active").Select(Report)))));
                    if (request.Element(Ns + "SoldList") != null)
                        response.Add(new XElement(Ns + "SoldList", new XElement(Ns + "OrderTransactionArray", Page(request.Element(Ns + "SoldList"), sold.Select(t => new XElement(Ns + "OrderTransaction", t))))));
                    if (request.Element(Ns + "UnsoldList") != null)
                        response.Add(new XElement(Ns + "UnsoldList", new XElement(Ns + "ItemArray", Page(request.Element(Ns + "UnsoldList"), Items.Where(i => Status(i) != "Active" && !soldIds.Contains(Value(i, "ItemID"))).Select(Report)))));
                    break;
                default:
                    throw new EBayError("2", "Unsupported API call " + call + ".");
            }
        }

        private static System.Collections.Generic.IEnumerable<XElement> Page(XElement list, System.Collections.Generic.IEnumerable<XElement> all)
        {
            var pagination = list.Element(Ns + "Pagination");
            var size = (int?)pagination?.Element(Ns + "EntriesPerPage") ?? 200;
            var page = (int?)pagination?.Element(Ns + "PageNumber") ?? 1;
            return all.Skip((page - 1) * size).Take(size);
        }
    }
}
