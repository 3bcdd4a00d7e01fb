/*
 * Wraps a marketplace order REST interface for COM clients: it reads a page of orders, keeps them
 * in memory, and posts order status changes back. GetOrderList must run first; it parses the XML
 * reply into Order and OrderPos objects and stores them in ordList, which OrderValue,
 * OrderPosValue, CountOfOrders and CountOfOrderPos then read by 1-based index and property name.
 * For shipment messages, callers stage line items through SetEntryValue into entryList, which
 * UpdateTrackingNr sends with the tracking number. Every request uses ServerUrl and the
 * ShoeppingToken for Basic authorization, and when LogResponse is set each raw reply is also
 * written to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Xml;
using Shoepping.MelvetorModel;
using RestSharp;


namespace Shoepping
{
    /// <summary>
    /// COM clients see this class only through IWebService, because ClassInterfaceType.None
    /// generates no class interface, and IWebService_Events is registered as its event source. The
    /// fixed Guid is the CLSID that COM registration uses, so changing it breaks existing callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("BE6B8C2A-9BCF-47FA-B2DF-6344893137C6")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IWebService_Events))]
    public class WebService : IWebService
    {

        #region Properties
        /// <summary>
        /// Holds the orders from the latest successful GetOrderList call; it stays null until then,
        /// so the reading methods below throw NullReferenceException if called first.
        /// </summary>
        public List<Order> ordList;
        /// <summary>
        /// Explicit implementation: the interface's Usertemp and the private Usertemp below are
        /// separate properties with separate storage.
        /// </summary>
        string IWebService.Usertemp { get; set; }

        private string Usertemp { get; set; }
        /// <summary>
        /// Sent verbatim after "Basic " in the authorization header, so it must already be the
        /// encoded credential string that HTTP Basic authentication expects.
        /// </summary>
        public string ShoeppingToken { get; set; }

        /// <summary>
        /// Base address without a trailing slash; the methods append "/orders" or "/" plus Command.
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Path segment used only by GetOrderList; the status methods always post to "/orders".
        /// </summary>
        public string Command { get; set; }
        /// <summary>
        /// When true, each method writes the raw response body to a file in a fixed subfolder of
        /// the user's Documents folder before returning; that folder must already exist or
        /// File.WriteAllText throws.
        /// </summary>
        public bool LogResponse {get; set; }

        #endregion

        #region IWebService Members

        /// <summary>
        /// Always returns true and does no setup; the service is usable once ServerUrl and
        /// ShoeppingToken are set.
        /// </summary>
        public bool CreateService()
        {
            return true;
        }

        /// <summary>
        /// Posts an orderShipped message built from orderid, each staged line in entryList and
        /// trackingnr, optionally attaching a PDF invoice. Pass "" for pdffile to send no invoice;
        /// any other value is read from disk, so a missing file throws before any request is made.
        /// Returns the response body as text, whatever the HTTP status.
        /// </summary>
        public string UpdateTrackingNr(string trackingnr, string orderid,string pdffile)
        {
            var l_file = "";
            var l_filename = "";
            if (pdffile!="")
            {
                // The whole file is loaded into memory and Base64-encoded, so the body grows by
                // about a third more than the PDF size, e.g. a 300 KB file adds about 400 KB.
                l_file = Convert.ToBase64String(File.ReadAllBytes(pdffile));
                // The file name with extension, which the server receives as invoiceFilename.
                l_filename = Path.GetFileName(pdffile);
            }
            var client = new RestClient(ServerUrl + "/orders");
            var request = new RestRequest(Method.POST);
            var body = "";
            // The body is assembled by plain concatenation; text values are escaped, so values
            // containing '<' or '&' stay text.
            body = body + "<order xmlns=\"https://portal.shoepping.at/marketplaceportal/resources/merchant/orderStatusInterface.xsd\">";
            body = body + "<orderShipped>";
            body = body + "<orderNumber>" + System.Security.SecurityElement.Escape(orderid) + "</orderNumber>";
            body = body + "<entries>";
            // Entries go out in list order, one entry element per staged Entry; an empty list
            // still sends an empty entries element.
            foreach (var v in entryList)
            {
                body = body + "<entry>";
                body = body + "<sku>" + System.Security.SecurityElement.Escape(v.Sku) + "</sku>";
                body = body + "<quantity>" + v.Quantity + "</quantity>";
                body = body + "<name>" + System.Security.SecurityElement.Escape(v.Name) + "</name>";
                body = body + "<taxClass>" + System.Security.SecurityElement.Escape(v.TaxClass) + "</taxClass>";
                body = body + "<warehouse>" + System.Security.SecurityElement.Escape(v.Warehouse) + "</warehouse>";
                body = body + "</entry>";
            }
            body = body + "</entries>";
            body = body + "<trackingNumber>" + System.Security.SecurityElement.Escape(trackingnr) + "</trackingNumber>";
            if (pdffile!= "")
            {
                // No escaping is needed here: the Base64 alphabet has only letters, digits, '+',
                // '/' and '=', none of which is special in XML.
                body = body + "<invoiceFile>" + l_file + "</invoiceFile>";
                body = body + "<invoiceFilename>" + System.Security.SecurityElement.Escape(l_filename) + "</invoiceFilename>";
            }
            body = body + "</orderShipped>";
            body = body + "</order>";
            // Headers and body format are the same for all three status methods; only the element
            // inside the order element differs.
            request.AddHeader("authorization", "Basic " + ShoeppingToken);
            request.AddHeader("content-type", "text/xml");
            request.AddParameter("text/xml", body, ParameterType.RequestBody);
            // Execute does not throw on HTTP error codes or transport failures; those end up in
            // the response object, and only its Content is passed back.
            IRestResponse response = client.Execute(request);

            // Built on every call but used only when LogResponse is true.
            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "Dalnetia II" + @"\";
            if (LogResponse)
            {
                var filename = "Shoepping_UpdateOrders_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
                // Dots, colons and slashes from culture-specific date formats are replaced so the
                // name is valid on Windows, e.g. "01.02.2024_13:45" becomes "01_02_2024_13_45".
                filename = filename.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".xml";
                // The name has minute resolution, so two replies logged within the same minute
                // overwrite each other.
                File.WriteAllText(path + filename, response.Content);
            }
            return response.Content;
        }

        /// <summary>
        /// Posts an orderConfirmed message for one order number and returns the raw response body;
        /// staged entries are not used.
        /// </summary>
        public string ConfirmOrder(string orderid)
        {
            var client = new RestClient(ServerUrl + "/orders");
            var request = new RestRequest(Method.POST);
            var body = "";
            body = body + "<order xmlns=\"https://portal.shoepping.at/marketplaceportal/resources/merchant/orderStatusInterface.xsd\">";
            body = body + "<orderConfirmed>";
            body = body + "<orderNumber>" + System.Security.SecurityElement.Escape(orderid) + "</orderNumber>";
            body = body + "</orderConfirmed>";
            body = body + "</order>";
            request.AddHeader("authorization", "Basic " + ShoeppingToken);
            request.AddHeader("content-type", "text/xml");
            request.AddParameter("text/xml", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "Dalnetia II" + @"\";
            if (LogResponse)
            {
                var filename = "Shoepping_ConfirmOrders_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
                filename = filename.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".xml";
                File.WriteAllText(path + filename, response.Content);
            }
            return response.Content;
        }

        /// <summary>
        /// Same request shape as ConfirmOrder but sends an orderCommissioningStarted element; the
        /// log file name has its own prefix.
        /// </summary>
        public string CommisioningStarted(string orderid)
        {
            var client = new RestClient(ServerUrl + "/orders");
            var request = new RestRequest(Method.POST);
            var body = "";
            body = body + "<order xmlns=\"https://portal.shoepping.at/marketplaceportal/resources/merchant/orderStatusInterface.xsd\">";
            body = body + "<orderCommissioningStarted>";
            body = body + "<orderNumber>" + System.Security.SecurityElement.Escape(orderid) + "</orderNumber>";
            body = body + "</orderCommissioningStarted>";
            body = body + "</order>";
            request.AddHeader("authorization", "Basic " + ShoeppingToken);
            request.AddHeader("content-type", "text/xml");
            request.AddParameter("text/xml", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "Dalnetia II" + @"\";
            if (LogResponse)
            {
                var filename = "Shoepping_CommisionigStarted_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
                filename = filename.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".xml";
                File.WriteAllText(path + filename, response.Content);
            }
            return response.Content;
        }

        /// <summary>
        /// Fetches one page of orders and replaces ordList with the parsed result, returning "OK"
        /// on success. An unreachable server, a non-XML body, an unexpected structure or an
        /// unparsable value throws instead, and ordList then keeps its previous contents because it
        /// is assigned only at the end.
        /// </summary>
        public string GetOrderList(string start,decimal pageNumber)
        {


            // Both values go into the query string as they are, e.g. start "X" and pageNumber 2
            // give "?from=X&page=2"; pageNumber uses decimal.ToString, so whole numbers come out
            // as plain digits.
            var queryparams = "?from=" + start + "&page=" + pageNumber.ToString();

            var client = new RestClient(ServerUrl + "/" + Command + queryparams);
            var request = new RestRequest(Method.GET);
            request.AddHeader("authorization", "Basic " + ShoeppingToken);
            request.AddHeader("content-type", "application/json");
            request.AddParameter("application/json", "", ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "Dalnetia II" + @"\";
            if (LogResponse)
            {
                var filename = "Shoepping_GetOrders_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
                filename = filename.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".xml";
                File.WriteAllText(path + filename, response.Content);
            }

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response.Content);
            // ChildNodes[1] assumes exactly one node, such as the XML declaration, comes before
            // the root element; the root's first child is taken as the container whose child
            // elements are the orders. A reply without that leading node would shift these
            // indexes.
            var orlist = xmldoc.ChildNodes[1].ChildNodes[0];

            var newList = new List<Order>();
            // Decimals are parsed with en-US rules, so "19.90" reads as 19.90 whatever the
            // machine's culture; the dates below use the current culture instead.
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US");

            // foreach casts each child to XmlElement, here and in the inner loops, so a comment
            // node inside would throw InvalidCastException; insignificant whitespace is dropped by
            // XmlDocument by default.
            foreach (XmlElement item in orlist.ChildNodes)
            {
                var o = new Order();
                foreach (XmlElement fld in item.ChildNodes)
                {
                    string val;
                    // Drops the first four characters of each element name, such as a prefix and
                    // colon, so "abc:code" becomes "code"; other names simply match no case, and
                    // names shorter than four characters throw.
                    var flda = fld.Name.Substring(4);
                    switch (flda)
                    {
                        case "code":
                            o.OrderId = fld.FirstChild.Value;
                            break;
                        case "status":
                            o.Status = fld.FirstChild.Value;
                            break;
                        case "date":
                            val = fld.FirstChild.Value;
                            // Convert.ToDateTime parses with the current culture, unlike the
                            // decimal fields.
                            o.PurchaseDate = Convert.ToDateTime(val);
                            break;
                        case "cancelOrders": break;
                        case "returnOrders": break;
                        case "deliveryAddress":
                            foreach (XmlElement itm in fld)
                            {
                                flda = itm.Name.Substring(4);
                                switch (flda)
                                {
                                    case "firstName":
                                        o.D_FirstName = itm.FirstChild.Value;
                                        break;
                                    case "lastName":
                                        o.D_LastName = itm.FirstChild.Value;
                                        break;
                                    case "streetname":
                                        o.D_Street = itm.FirstChild.Value;
                                        break;
                                    case "streetnumber":
                                        o.D_HouseNumber = itm.FirstChild.Value;
                                        break;
                                    case "town":
                                        o.D_City = itm.FirstChild.Value;
                                        break;
                                    case "postalCode":
                                        o.D_PostCode = itm.FirstChild.Value;
                                        break;
                                    case "doornumber":
                                        o.D_DoorNumber = itm.FirstChild.Value;
                                        break;
                                    case "email":
                                        o.D_Email = itm.FirstChild.Value;
                                        break;
                                    case "additionalInfo":
                                        o.D_AddAddrInfo = itm.FirstChild.Value;
                                        break;
                                    case "gender":
                                        o.D_Gender = itm.FirstChild.Value;
                                        break;
                                    case "deliveryAddressType": break;
                                }
                            }
                            // After the loop, a missing additionalInfo becomes "" and D_State and
                            // D_Company are set to "", so readers of these fields get empty text
                            // rather than null.
                            o.D_AddAddrInfo = o.D_AddAddrInfo ?? "";
                            o.D_State = "";
                            o.D_Company = "";
                            break;
                        case "paymentAddress":
                            foreach (XmlElement itm in fld.ChildNodes)
                            {
                                flda = itm.Name.Substring(4);
                                switch (flda)
                                {
                                    // The payment address fills both the B_ and C_ fields, so each
                                    // pair gets the same value from one element.
                                    case "firstName":
                                        o.B_FirstName = itm.FirstChild.Value;
                                        o.C_FirstName = itm.FirstChild.Value;
                                        break;
                                    case "lastName":
                                        o.B_LastName = itm.FirstChild.Value;
                                        o.C_LastName = itm.FirstChild.Value;
                                        break;
                                    case "streetname":
                                        o.B_Street = itm.FirstChild.Value;
                                        o.C_Street = itm.FirstChild.Value;
                                        break;
                                    case "streetnumber":
                                        o.B_HouseNumber = itm.FirstChild.Value;
                                        o.C_HouseNumber = itm.FirstChild.Value;
                                        break;
                                    case "town":
                                        o.B_City = itm.FirstChild.Value;
                                        o.C_City = itm.FirstChild.Value;
                                        break;
                                    case "postalCode":
                                        o.B_PostCode = itm.FirstChild.Value;
                                        o.C_PostCode = itm.FirstChild.Value;
                                        break;
                                    case "email":
                                        o.B_Email = itm.FirstChild.Value;
                                        o.C_Email = itm.FirstChild.Value;
                                        break;
                                    case "additionalInfo":
                                        o.B_AddAddrInfo = itm.FirstChild.Value;
                                        o.C_AddAddrInfo = itm.FirstChild.Value;
                                        break;
                                    case "gender":
                                        o.B_Gender = itm.FirstChild.Value;
                                        o.C_Gender = itm.FirstChild.Value;
                                        break;
                                    case "deliveryAddressType": break;
                                }
                                // These four are reset to "" on every pass of the loop, so they
                                // end up "" whenever the payment address has at least one child
                                // element.
                                o.C_State = "";
                                o.B_State = "";
                                o.C_Company = "";
                                o.B_Company = "";
                            }
                            break;
                        case "currency":
                            o.Currency = fld.FirstChild.Value;
                            break;
                        case "entries":
                            foreach (XmlElement artikel in fld)
                            {
                                var sp = new OrderPos();
                                // Copies OrderId at this point, so it is filled only when the code
                                // element came before entries in the order's XML.
                                sp.OrderId = o.OrderId;
                                foreach (XmlElement artikelfld in artikel.ChildNodes)
                                {
                                    flda = artikelfld.Name.Substring(4);
                                    switch (flda)
                                    {
                                        case "sku":
                                            sp.SKU = artikelfld.FirstChild.Value;
                                            break;
                                        case "quantity":
                                            // Parsed with the en-US provider, e.g. "2" gives 2 and
                                            // "19.90" gives 19.90.
                                            sp.Quantity = Convert.ToDecimal(artikelfld.FirstChild.Value, provider);
                                            break;
                                        case "basePrice":
                                            sp.ItemPrice = Convert.ToDecimal(artikelfld.FirstChild.Value, provider);
                                            break;
                                        case "totalBasePrice": break;
                                        case "merchantSubTotal": break;
                                        case "totalPrice": break;
                                        case "name":
                                            sp.Title = artikelfld.FirstChild.Value;
                                            break;
                                        case "taxClass":
                                            sp.Tax = artikelfld.FirstChild.Value;
                                            // The tax class text goes into both Tax and TaxClass.
                                            sp.TaxClass = artikelfld.FirstChild.Value;
                                            break;
                                        case "warehouse":
                                            sp.Warehouse = artikelfld.FirstChild.Value;
                                            break;
                                    }
                                }
                                // Positions are added in XML order, which is the order recpos
                                // counts in OrderPosValue.
                                o.ArtikelList.Add(sp);
                            }
                            break;
                        case "totalBasePrice":
                            // SubTotal comes from the order-level totalBasePrice; the same-named
                            // line-level fields inside entries are ignored.
                            o.SubTotal = Convert.ToDecimal(fld.FirstChild.Value, provider);
                            break;
                        case "merchantDiscountTotal": break;
                        case "merchantSubTotal": break;
                        case "marketplaceDiscountTotal": break;
                        case "subtotal": break;
                        case "paymentCost": break;
                        case "deliveryCost":
                            o.ShippingSum = Convert.ToDecimal(fld.FirstChild.Value, provider);
                            break;
                        case "totalPrice":
                            o.TotalSum = Convert.ToDecimal(fld.FirstChild.Value, provider);
                            break;
                        case "paymentMode":
                            o.PaymentType = fld.FirstChild.Value;
                            break;
                        case "deliveryMode":
                            o.ShippingType = fld.FirstChild.Value;
                            break;
                        case "additionalDeliveryOption":
                            // Appends to what deliveryMode set, e.g. "Standard" then "Express"
                            // gives "Standard / Express"; if this element comes first, the result
                            // starts with " / ".
                            o.ShippingType = o.ShippingType + " / " + fld.FirstChild.Value;
                            break;
                        case "deliveryConfiguration": break;
                        case "shipmentDate":
                            o.ShippingDate = Convert.ToDateTime(fld.FirstChild.Value);
                            break;
                        case "estimatedDeliveryDate": break;
                    }
                }
                newList.Add(o);
            }

            // Assigned only after every order has been parsed, so a failure partway through leaves
            // the earlier list in place.
            ordList = newList;
            return "OK";
        }

        /// <summary>
        /// Returns one Order property as text. recno is 1-based and field must be the exact public
        /// property name, otherwise GetProperty returns null and the call throws. Nulls become "",
        /// decimals are formatted in the current culture with commas turned into dots, e.g. 12,5
        /// becomes "12.5", and DateTime values use the current culture's ToString. Any other
        /// property type must be string, since the final cast would otherwise throw.
        /// </summary>
        public string OrderValue(string field, int recno, int recpos = 1)
        {
            Order s = ordList[recno - 1];
            var val = s.GetType().GetProperty(field).GetValue(s) ?? "";
            if (val.GetType().FullName == "System.Decimal")
            {
                return val.ToString().Replace(",",".");
            }
            else if (val.GetType().FullName == "System.DateTime")
            {
                return val.ToString();
            }
            else
            {
                return (string)val;
            }
        }

        /// <summary>
        /// Both recno and recpos are 1-based. As in OrderValue, a null value is returned as "".
        /// </summary>
        public string OrderPosValue(string field, int recno, int recpos = 1)
        {
            // An out-of-range recno or recpos throws ArgumentOutOfRangeException from the list
            // indexers.
            OrderPos s = ordList[recno - 1].ArtikelList[recpos - 1];
            var val = s.GetType().GetProperty(field).GetValue(s) ?? "";
            if (val.GetType().FullName == "System.Decimal")
            {
                return val.ToString().Replace(",", ".");
            }
            else if (val.GetType().FullName == "System.DateTime")
            {
                return val.ToString();
            }
            else
            {
                return (string)val;
            }
        }

        /// <summary>
        /// Gives the upper bound for recno in OrderValue and OrderPosValue; it is 0 when the last
        /// page held no orders.
        /// </summary>
        public int CountOfOrders()
        {
            return ordList.Count;
        }

        /// <summary>
        /// ord is 1-based like recno, and the result is the upper bound for recpos in
        /// OrderPosValue.
        /// </summary>
        public int CountOfOrderPos(int ord)
        {
            return ordList[ord - 1].ArtikelList.Count();
        }


        /// <summary>
        /// Line items for UpdateTrackingNr, filled by SetEntryValue; nothing in this class removes
        /// them, so they stay in the list after being sent.
        /// </summary>
        public List<Entry> entryList = new List<Entry>();

        /// <summary>
        /// Sets one property of the i-th staged entry, with i 1-based. A new Entry is appended only
        /// when the list has fewer than i items, so entries must be started in order: with 0
        /// entries, i = 1 adds one and fills index 0, but i = 3 adds one and then entryList[2]
        /// throws. Repeated calls with the same i set further fields on the same entry.
        /// </summary>
        public void SetEntryValue(string fld, object value, int i)
        {
            if (entryList.Count < i)
            {
                Entry s = new Entry();
                entryList.Add(s);
            }
            Entry l_obj = entryList[i - 1];
            var prop = l_obj.GetType().GetProperty(fld);
            // Values passed as double are turned into decimal before assignment. value must not be
            // null, since GetType is called on it, and fld must name a public property of Entry
            // that accepts the resulting type, or the lookup or SetValue throws.
            if (value.GetType().Name == "Double")
            {
                value = Convert.ToDecimal(value);
            }
            prop.SetValue(l_obj, value);
        }
        #endregion



    }

}
