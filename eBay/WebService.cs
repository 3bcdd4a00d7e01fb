/*
 * Wraps the eBay Trading API SDK and the eBay REST API as a COM-visible service whose public
 * methods take plain strings or JSON and return XML or JSON text. A caller first fills the
 * credential and URL properties and calls CreateService, which builds the shared ApiContext that
 * every SDK call object here is constructed with. The listing methods share the private item
 * field: CopyJsonToItem fills it from an auction object parsed from JSON, ReviseItem and
 * AddFixedPriceItem send it, and GetAuctionResult reads its ItemID back to build the reply. Order,
 * message and user methods build XML by string concatenation. GetUserProfiles instead obtains an
 * OAuth user token through a Chrome browser session and reads the seller's business policies over
 * REST.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using eBay.Service.Call;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;
using eBay.Service.Util;
using eBay.Service.EPS;
using Microsoft.CSharp.RuntimeBinder;
using System.Reflection;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Dalnetia;
using System.Web;
using RestSharp;
using eBay.ApiClient.Auth.OAuth2;
using eBay.ApiClient.Auth.OAuth2.Model;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using Console = System.Console;
using Method = RestSharp.Method;


namespace eBay
{
    /// <summary>
    /// Diese Klasse dient als Headerklasse für alle eBay Methoden. 
    /// Hier werden alle Daten gespeichert, die auch differenziert übergreifend für andere Methoden gebraucht werden.
    /// Dazu gehören folgende :
    /// APPID - Daten für das Login
    /// CERTID
    /// DEVID
    /// eBAYAuthToken
    /// Datum, Zeitstempel
    /// APIServerUrl
    /// Location
    /// Auch die API wird hier genutzt und Markiert dieses Projekt als insgesamt API klasse, welche für die implementierung zuständig ist.
    /// Die Einzelnen Statements werden aus diesem Script ausgelagert und somit besser lesbar gemacht.
    /// </summary>
    [Guid("D51B5112-7872-4390-8ED1-5CE8B6AACD4D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IWebService_Events))]
    [ComVisible(true)]
    public class WebService:IWebService
    {
        /// <summary>
        /// Logger used by ReviseItem, AddFixedPriceItem, UpdateQuantity and GetCategories. Each of
        /// these opens the log file with SetLogFile at its start and closes it with CloseFile at
        /// its end, so the messages of one call go to the file that call opened.
        /// </summary>
        Logger lw = new Logger();
        /// <summary>
        /// Credential and endpoint inputs. CreateService copies the credentials and server URLs
        /// into apiContext, so a change made after CreateService reaches the SDK calls only once
        /// CreateService runs again. RuName and SessionID are instead read directly by the session
        /// and sign-in methods each time they run.
        /// </summary>
        public string eBayToken { get; set; }
        public string APIServerUrl { get; set; }
        public string EPSServerUrl { get; set; }
        public string SessionID { get; set; }
        public string RuName { get; set; }
        public string AppID { get; set; }
        public string CertID { get; set; }
        public string DEVID { get; set; }
        /// <summary>
        /// Only GetSignInURL reads this flag, to choose between the sandbox and production sign-in
        /// host. CreateService does not look at it, so the API server URLs for sandbox or
        /// production come only from APIServerUrl and EPSServerUrl.
        /// </summary>
        public bool Sandbox { get; set; }
        

        /// <summary>
        /// Stays null until CreateService runs. The call methods pass it to each SDK call object
        /// without checking it, so CreateService has to succeed before any of them is used.
        /// </summary>
        public ApiContext apiContext;
        /// <summary>
        /// Listing being built or read, shared between methods. CopyJsonToItem writes into it.
        /// ReviseItem, RelistItem, UpdateQuantity, AddFixedPriceItem, GetItemDetails and the sold
        /// loop of GetItemList replace it with a new or fetched ItemType. GetAuctionResult reads
        /// its ItemID, so two calls running at once on one instance would overwrite each other's
        /// listing.
        /// </summary>
        private ItemType item;
        /// <summary>
        /// UpdateQuantity passes this collection as the second argument of ReviseFixedPriceItem.
        /// </summary>
        private StringCollection scol;

        /// <summary>
        /// LastError is written only by the constructor and CreateService. SOAPResponse holds the
        /// raw SOAP text of the last GetAPIAccessRules, GetOrders, GetMemberMessage or GetUser call
        /// whose Ack was not Failure; a failed call leaves the previous text in place.
        /// </summary>
        public string LastError { get; set; }
        public string SOAPResponse { get; set; }
        /// <summary>
        /// Milliseconds measured in GetOrders. RequestTimeElapsed covers building the request and
        /// Execute. ParseTimeElapsed covers building the XML afterwards and is set only when the
        /// Ack is not Failure; otherwise it keeps the value of an earlier call.
        /// </summary>
        public long RequestTimeElapsed { get; set; }
        public long ParseTimeElapsed { get; set; }

        /// <summary>
        /// GetUserProfiles puts RestApiUrl in front of each Command and overwrites Command with
        /// each policy path, so afterwards Command holds the last path, the return policy one.
        /// GetItemDetails sets LogResponse to true before it tests it.
        /// </summary>
        public string RestApiUrl { get; set; }
        public string Command { get; set; }
        public bool LogResponse { get; set; }

        private readonly IList<string> scopes = new List<string>
        {
            "https://api.ebay.com/oauth/api_scope/sell.fulfillment",
            "https://api.ebay.com/oauth/api_scope",
            "https://api.ebay.com/oauth/api_scope/sell.account"
        };

        /// <summary>
        /// GetAccessToken passes this list both when it builds the authorization URL and when it
        /// refreshes the token, so the user token is requested with these three scopes.
        /// </summary>
        private readonly IList<string> userScopes = new List<string>
        {
            "https://api.ebay.com/oauth/api_scope/sell.fulfillment",
            "https://api.ebay.com/oauth/api_scope/sell.account",
            "https://api.ebay.com/oauth/api_scope"
        };

        /// <summary>
        /// Shared by GetAccessToken for the authorization URL, the code exchange and the refresh
        /// request. GetUserProfiles loads the credentials with CredentialUtil before it calls
        /// GetAccessToken.
        /// </summary>
        OAuth2Api oAuth2Api = new OAuth2Api();

        /// <summary>
        /// Sets the defaults that later calls read: production mode, empty error and response text,
        /// and zero timings. The credentials stay null, so CreateService returns false until the
        /// caller has set them.
        /// </summary>
        public WebService()
        {
            Sandbox = false;
            LastError = "";
            SOAPResponse = "";
            ParseTimeElapsed = 0;
            RequestTimeElapsed = 0;
        }

        /// <summary>
        /// Has to run before any SDK call method. The server URLs are copied into the new context
        /// before the credential check, so a failed check still replaces apiContext with a context
        /// that has URLs but no credential. Returns false with LastError set when a credential is
        /// missing or when any step throws.
        /// </summary>
        public bool CreateService()
        {
            try
            {                
                apiContext = new ApiContext();
               
                apiContext.SoapApiServerUrl = APIServerUrl;
                apiContext.EPSServerUrl = EPSServerUrl;
                // Only null counts as missing. An empty string passes this check, and the
                // credential is then sent to eBay as it is.
                if ((AppID == null)|| (CertID == null)|| (DEVID == null)|| (eBayToken == null))
                {
                    LastError = "Unvollständige Zugangsdaten";
                    return false;
                }
                ApiCredential apiCredential = new ApiCredential();
                apiCredential.eBayToken = eBayToken;
                apiCredential.ApiAccount.Application = AppID;
                apiCredential.ApiAccount.Certificate = CertID;
                apiCredential.ApiAccount.Developer = DEVID;
                apiContext.ApiCredential = apiCredential;

                // The site is fixed to Germany for every call built from this context, whatever
                // the server URLs are.
                apiContext.Site = SiteCodeType.Germany;


                return true;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                return false;
            }
        }


        #region Allgemein
        /// <summary>
        /// Diese Methode liefert den ebay Zeitstempel zurück
        /// </summary>
        /// <returns></returns>                
        public string GetBayTime()
        {
                        
            // There is no try block, so any SDK exception reaches the caller. The official time is
            // turned into text with ToString, so its format follows the current culture.
            GeteBayOfficialTimeCall api = new GeteBayOfficialTimeCall(apiContext);
            return api.GeteBayOfficialTime().ToString();
        }
        /// <summary>
        /// On success the raw SOAP response is returned unchanged. On a Failure Ack a small XML
        /// document holding only the Ack value is returned instead, so the caller can parse both
        /// cases as XML.
        /// </summary>
        public string GetAPIAccessRules()
        {
            string s = "";
            GetApiAccessRulesCall api = new GetApiAccessRulesCall(apiContext);
            api.Execute();
            if (api.ApiResponse.Ack != AckCodeType.Failure)
            {
                SOAPResponse = api.SoapResponse;
                s = s + api.SoapResponse;
            }
            else
            {
                s = s + "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + System.Environment.NewLine;
                s = s + "<GetApiAccessRules>" + System.Environment.NewLine;
                s = s + "     <error>" + System.Environment.NewLine;
                s = s + "        <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                s = s + "    </error>";
                s = s + "</GetApiAccessRules>" + System.Environment.NewLine;
            }
            return s;
        }
        /// <summary>
        /// Needs RuName. An exception is not passed on to the caller: its message is returned in
        /// place of a session ID, so a caller cannot tell the two apart by type.
        /// </summary>
        public string GetSessionID()
        {
            try
            {
                GetSessionIDCall api = new GetSessionIDCall(apiContext);
                return api.GetSessionID(RuName);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Diese Methode liefert den AuthToken zurück, welcher für das ebay Login benötigt wird.
        /// </summary>
        /// <returns></returns>
        public string getAuthToken()
        {
            // Has to follow GetSignInURL and the user's sign-in in the browser, because it
            // exchanges the SessionID stored by GetSignInURL for the user's token. The returned
            // token is not stored; eBayToken has to be set and CreateService run again before
            // later calls use it.
            FetchTokenCall api = new FetchTokenCall(apiContext);           
            return api.FetchToken(this.SessionID);
        }

        public string GetSignInURL()
        {
            // Stores the new session ID in SessionID, where getAuthToken later reads it. If
            // GetSessionID returned an exception message, that message goes into SessionID and
            // into the URL in the same way. RuName and SessionID are put into the URL without URL
            // encoding.
            SessionID = GetSessionID();
            if (Sandbox)
            {
                return "https://signin.sandbox.ebay.de/ws/eBayISAPI.dll?SignIn&runame=" + RuName + "&SessID=" + SessionID;
            }
            else
            {
                return "https://signin.ebay.de/ws/eBayISAPI.dll?SignIn&runame=" + RuName + "&SessID=" + SessionID;
            }
        }
        /// <summary>
        /// Thin wrapper over HttpUtility.UrlDecode. It lets callers undo the UrlEncode that
        /// GetOrders, GetMemberMessage and GetUser apply to free text, where for example a space
        /// arrives as +.
        /// </summary>
        public string URLDecode(string Url)
        {
            return HttpUtility.UrlDecode(Url);
        }
        /// <summary>
        /// Parses with the current culture and returns the round-trip ISO 8601 form, which includes
        /// the time zone offset. A string that cannot be parsed throws FormatException to the
        /// caller.
        /// </summary>
        public string parseDate(string date)
        {
            return DateTime.Parse(date).ToString("o");
        }
        #endregion


          #region Order
        /// <summary>
        /// Diese Methode holt alle Bestellungen in einem bestimmten Zeitraum. 
        /// Dabei ist zu beachten, dass der Zeitraum min. 1 Minute und max. nicht länger als 30 Tage ist. 
        /// Zudem liefert die GetOrder Methode 100 Datensätze pro Pagination. 
        /// Für die weitere Pagination muss die Pagenummer schrittweise erhöht werden.
        /// Die Daten werden als XML Text zurückgegeben. 
        /// </summary>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <param name="PageNumber"></param>
        /// <returns></returns>
        public string GetOrders(string DateFrom,string DateTo,int PageNumber = 1)
        {
           

            // The result is one XML document built by concatenation: declaration, Orders root,
            // HasMoreOrders, count and timestamp, then one Order element per order. The caller
            // pages by calling again with PageNumber plus one for as long as HasMoreOrders reads
            // True.
            string s = "";                    
           
            // The stopwatch starts before the request is built, so RequestTimeElapsed includes the
            // setup and the network call.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            s = s + "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine;
            s = s + "<Orders>" + System.Environment.NewLine;
            
            GetOrdersCall api = new GetOrdersCall(apiContext);
            api.DetailLevelList = new DetailLevelCodeTypeCollection() { DetailLevelCodeType.ReturnAll };
            api.OrderStatus = OrderStatusCodeType.All;
            api.OrderRole = TradingRoleCodeType.Seller;
            // Both bounds are parsed with the current culture. Orders are selected by modification
            // time, not by creation time, so an older order that changed inside the window is
            // returned again.
            api.ModTimeFrom = DateTime.Parse(DateFrom);
            api.ModTimeTo = DateTime.Parse(DateTo);

            // 100 entries per page, starting at page 1 by default. With 250 orders in the window,
            // three calls return 100, 100 and 50 orders for pages 1, 2 and 3.
            api.Pagination = new PaginationType() { EntriesPerPageSpecified = true, EntriesPerPage = 100, PageNumberSpecified = true, PageNumber = PageNumber };
            api.Execute();
            sw.Stop();
            RequestTimeElapsed = sw.ElapsedMilliseconds;
            // Any Ack other than Failure, Warning included, takes the success path.
            if (api.ApiResponse.Ack != AckCodeType.Failure)
            {
                sw.Restart();
                SOAPResponse = api.SoapResponse;
                s = s + "    <HasMoreOrders>" + api.HasMoreOrders.ToString() + "</HasMoreOrders>" + System.Environment.NewLine;
                s = s + "    <OrderArrayCount>" + api.ApiResponse.OrderArray.Count.ToString() + "</OrderArrayCount>" + System.Environment.NewLine;
                s = s + "    <Timestamp>" + api.ApiResponse.Timestamp.ToString() + "</Timestamp>" + System.Environment.NewLine;
                foreach (OrderType order in api.ApiResponse.OrderArray)
                {
                    TransactionTypeCollection transactions = order.TransactionArray;
                    s = s + "    <Order>" + System.Environment.NewLine;
                    s = s + "        <OrderID>" + order.OrderID + "</OrderID>" + System.Environment.NewLine;
                    s = s + "        <OrderStatus>" + order.OrderStatus.ToString() + "</OrderStatus>" + System.Environment.NewLine;
                    s = s + "        <CreatedTime>" + order.CreatedTime.ToString() + "</CreatedTime>" + System.Environment.NewLine;
                    // These nested properties are read without null checks. Only the email lookup
                    // below is guarded, so an order in which eBay leaves out CheckoutStatus, Total
                    // or a similar part makes the method throw.
                    s = s + "        <LastModifiedTime>" + order.CheckoutStatus.LastModifiedTime.ToString() + "</LastModifiedTime>" + System.Environment.NewLine;
                    s = s + "        <AmountPaid>" + order.AmountPaid.Value.ToString() + "</AmountPaid>" + System.Environment.NewLine;
                    s = s + "        <AmountSaved>" + order.AmountSaved.Value.ToString() + "</AmountSaved>" + System.Environment.NewLine;
                    s = s + "        <CurrencyCode>" + order.Total.currencyID.ToString() + "</CurrencyCode>" + System.Environment.NewLine;
                    s = s + "        <Total>" + order.Total.Value.ToString() + "</Total>" + System.Environment.NewLine;
                    s = s + "        <SubTotal>" + order.Subtotal.Value.ToString() + "</SubTotal>" + System.Environment.NewLine;
                    s = s + "        <CheckoutStatus>" + order.CheckoutStatus.Status.ToString() + "</CheckoutStatus>" + System.Environment.NewLine;
                    s = s + "        <PaymentMethod>" + order.CheckoutStatus.PaymentMethod.ToString() + "</PaymentMethod>" + System.Environment.NewLine;
                    s = s + "        <eBayPaymentStatus>" + order.CheckoutStatus.eBayPaymentStatus.ToString() + "</eBayPaymentStatus>" + System.Environment.NewLine;
                    s = s + "        <PaidTime>" + order.PaidTime.ToString() + "</PaidTime>" + System.Environment.NewLine;
                    s = s + "        <ShippedTime>" + order.ShippedTime.ToString() + "</ShippedTime>" + System.Environment.NewLine;
                    s = s + "        <BuyerUserID>" + order.BuyerUserID.ToString() + "</BuyerUserID>" + System.Environment.NewLine;
                    // Buyer free text is UrlEncoded so that characters such as < and & cannot
                    // break the XML built by hand; readers have to decode it, for example with
                    // URLDecode. A null message gives an empty element.
                    if (order.BuyerCheckoutMessage != null)
                    {
                             s = s + "        <BuyerCheckoutMessage>" + HttpUtility.UrlEncode(order.BuyerCheckoutMessage) + "</BuyerCheckoutMessage>" + System.Environment.NewLine;
                    }
                    else
                    {
                        s = s + "        <BuyerCheckoutMessage></BuyerCheckoutMessage>" + System.Environment.NewLine;
                    }
                    s = s + "        <IsMultilegShipping>" + order.IsMultiLegShipping.ToString() + "</IsMultilegShipping>" + System.Environment.NewLine;
                    s = s + "        <ShippingServiceSelected>" + order.ShippingServiceSelected.ShippingService + "</ShippingServiceSelected>" + System.Environment.NewLine;
                    // The buyer email comes from the first transaction. An order without
                    // transactions or without buyer data gives an empty Email element and does not
                    // fail the whole page.
                    try
                    {
                        UserType Buyer = transactions[0].Buyer;
                        s = s + "        <Email>" + HttpUtility.UrlEncode(Buyer.Email) + "</Email>" + System.Environment.NewLine;
                    }
                    catch (Exception)
                    {
                        s = s + "        <Email></Email>" + System.Environment.NewLine;
                    }

                    // Each external payment adds an ID, time and amount triple as sibling elements
                    // with no wrapper element, so readers have to group them by position.
                    foreach (ExternalTransactionType et in order.ExternalTransaction)
                    {
                        s = s + "        <ExternalTransactionID>" + et.ExternalTransactionID + "</ExternalTransactionID>" + System.Environment.NewLine;
                        s = s + "        <ExternalTransactionTime>" + et.ExternalTransactionTime.ToString() + "</ExternalTransactionTime>" + System.Environment.NewLine;
                        s = s + "        <PaymentAmount>" + et.PaymentOrRefundAmount.Value.ToString() + "</PaymentAmount>" + System.Environment.NewLine;
                    }
                    // Address fields are UrlEncoded like the checkout message. UrlEncode returns
                    // null for null, so a missing field becomes an empty element.
                    s = s + "        <ShippingAddress>" + System.Environment.NewLine;
                    s = s + "            <CompanyName>" + HttpUtility.UrlEncode(order.ShippingAddress.CompanyName) + "</CompanyName>" + System.Environment.NewLine;
                    s = s + "            <Name>" + HttpUtility.UrlEncode(order.ShippingAddress.Name) + "</Name>" + System.Environment.NewLine;
                    s = s + "            <LastName>" + HttpUtility.UrlEncode(order.ShippingAddress.LastName) + "</LastName>" + System.Environment.NewLine;
                    s = s + "            <StateOrProvince>" + HttpUtility.UrlEncode(order.ShippingAddress.StateOrProvince) + "</StateOrProvince>" + System.Environment.NewLine;
                    s = s + "            <Street1>" + HttpUtility.UrlEncode(order.ShippingAddress.Street1) + "</Street1>" + System.Environment.NewLine;
                    s = s + "            <Street2>" + HttpUtility.UrlEncode(order.ShippingAddress.Street2) + "</Street2>" + System.Environment.NewLine;
                    s = s + "            <PostalCode>" + HttpUtility.UrlEncode(order.ShippingAddress.PostalCode) + "</PostalCode>" + System.Environment.NewLine;
                    s = s + "            <CityName>" + HttpUtility.UrlEncode(order.ShippingAddress.CityName) + "</CityName>" + System.Environment.NewLine;
                    s = s + "            <Country>" + HttpUtility.UrlEncode(order.ShippingAddress.Country.ToString()) + "</Country>" + System.Environment.NewLine;
                    s = s + "            <Phone>" + HttpUtility.UrlEncode(order.ShippingAddress.Phone) + "</Phone>" + System.Environment.NewLine;
                    s = s + "        </ShippingAddress>" + System.Environment.NewLine;
                    s = s + "        <Items>" + System.Environment.NewLine;
                    // One Item element per transaction. Item ID, title and SKU go into CDATA
                    // sections rather than being UrlEncoded, so they come back as plain text.
                    foreach (TransactionType transaction in transactions)
                    {
                        s = s + "            <Item>" + System.Environment.NewLine;
                        s = s + "                <ItemID><![CDATA[" + transaction.Item.ItemID + "]]></ItemID>" + System.Environment.NewLine;
                        s = s + "                <Title><![CDATA[" + transaction.Item.Title + "]]></Title>" + System.Environment.NewLine;
                        // For a variation listing the variation's SKU names the variant that was
                        // bought; otherwise the item-level SKU is written.
                        if (transaction.Variation != null)
                        {
                            s = s + "                <SKU><![CDATA[" + transaction.Variation.SKU + "]]></SKU>" + System.Environment.NewLine;
                        }
                        else
                        {
                            s = s + "                <SKU><![CDATA[" + transaction.Item.SKU + "]]></SKU>" + System.Environment.NewLine; ;
                        }
                        s = s + "                <QuantityPurchased>" + transaction.QuantityPurchased + "</QuantityPurchased>" + System.Environment.NewLine;
                        s = s + "                <ItemPrice>" + transaction.TransactionPrice.Value + "</ItemPrice>" + System.Environment.NewLine;
                        s = s + "                <TransactionID>" + transaction.TransactionID + "</TransactionID>" + System.Environment.NewLine;
                        s = s + "                <OrderLineItemID>" + transaction.OrderLineItemID + "</OrderLineItemID>" + System.Environment.NewLine;
                        s = s + "            </Item>" + System.Environment.NewLine;
                    }
                    s = s + "        </Items>" + System.Environment.NewLine;
                    s = s + "    </Order>" + System.Environment.NewLine;
                }
                s = s + "</Orders>" + System.Environment.NewLine;
                sw.Stop();
                ParseTimeElapsed = sw.ElapsedMilliseconds;                
            }
            else
            {
                // On a Failure Ack the whole string, XML declaration and Orders root included, is
                // replaced by a bare error element holding the Ack value.
                s = "<error>" + System.Environment.NewLine;
                s = s + "    <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                s = s + "</error>";
            }                        
            return s;
        }
        /// <summary>
        /// Diese Methode dient dem Versenden von direkten Nachrichten an die Käufer. 
        /// Besondere Beachtung muss den XML tags zukommen. Es dürfen keine eckigen Klammern im Text enthalten sein!
        /// </summary>
        /// <param name="UserID"></param>  
        /// <param name="MessageID"></param>
        /// <param name="Body"></param>
        /// <param name="ItemID"></param>
        /// <param name="SendCopy"></param>
        /// <param name="Public"></param>
        /// <returns></returns>
        public string AddMemberMessageRTQ(string UserID, string MessageID, string Body, string ItemID = "", bool SendCopy = false, bool Public = false)
        {
          
            // Answers a buyer question: MessageID is the question's ID, sent as ParentMessageID,
            // and UserID is the recipient. The result is an XML fragment with Ack and Timestamp on
            // success, or an error element with either the Ack value or the exception's message
            // and source.
            string s = "";
           
            AddMemberMessageRTQCall api = new AddMemberMessageRTQCall(apiContext);
            // An empty ItemID, the default, leaves the call's ItemID unset. A null ItemID throws
            // here, before the try block, so that exception reaches the caller.
            if (ItemID.Length > 0)
            {
                api.ItemID = ItemID;
            }
            // The body is passed on unchanged; the rule against angle brackets in the summary
            // above is not checked here.
            api.MemberMessage = new MemberMessageType() { Body = Body, RecipientID = new StringCollection() { UserID }, ParentMessageID = MessageID };

            try
            {
                api.Execute();
                if (api.ApiResponse.Ack != AckCodeType.Failure)
                {
                    s = s + "<AddMemberMessageRTQ>" + Environment.NewLine;
                    s = s + "    <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                    s = s + "    <Timestamp>" + api.ApiResponse.Timestamp.ToString() + "</Timestamp>" + System.Environment.NewLine;
                    s = s + "</AddMemberMessageRTQ>";
                }
                else
                {
                    s = "<error>" + System.Environment.NewLine;
                    s = s + "    <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                    s = s + "</error>";
                }
            } catch (Exception ex)
            {
                s = "<error>" + System.Environment.NewLine;
                s = s + "    <Message>" + ex.Message + "</Message>" + System.Environment.NewLine;
                s = s + "    <Source>" + ex.Source + "</Source>" + System.Environment.NewLine;
                s = s + "</error>";
            }
            
            return s;
        }
        /// <summary>
        /// Die Methode ConfirmShipping versendet jene Informationen, welche von der Methode GetOrders zur Verfügung gestellt wurden.
        /// Sie dient dem Unterrichten von ebay über die Sendung an den Käufer. Dabei ist besonders die Versandart mit aufzuführen.
        /// </summary>
        /// <param name="OrderID"></param>
        /// <param name="ShippedTime"></param>
        /// <param name="TrackingID"></param>
        /// <param name="CarrierName"></param>
        /// <returns></returns>
        public string ConfirmShipping(string OrderID, string ShippedTime, string TrackingID, string CarrierName)
        {           
            string s = "";
            
            // CompleteSale with Shipped set to true marks the order as shipped on eBay.
            CompleteSaleCall api = new CompleteSaleCall(apiContext);
            api.OrderID = OrderID;
            api.Shipped = true;
            api.Shipment = new ShipmentType();
            // Parsed before the try block, so a ShippedTime that cannot be parsed throws to the
            // caller instead of coming back as an error element.
            api.Shipment.ShippedTime = DateTime.Parse(ShippedTime);
            // Tracking number and carrier are sent only together, and only when a tracking number
            // is given. An empty TrackingID marks the order shipped without tracking and
            // CarrierName is then ignored; a null TrackingID throws here.
            if (TrackingID.Length > 0)
            {
                api.Shipment.ShipmentTrackingNumber = TrackingID;
                api.Shipment.ShippingCarrierUsed = CarrierName;
            }
            try
            {
                api.Execute();
                if (api.ApiResponse.Ack != AckCodeType.Failure)
                {
                    s = s + "<CompleteSale>" + System.Environment.NewLine;
                    s = s + "    <Timestamp>" + api.ApiResponse.Timestamp.ToString() + "</Timestamp>" + System.Environment.NewLine;
                    s = s + "</CompleteSale>";
                }
                else
                {
                    s = "<error>" + System.Environment.NewLine;
                    s = s + "    <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                    s = s + "</error>";
                }
            } catch (Exception ex)
            {
                s = "<error>" + System.Environment.NewLine;
                s = s + "    <Message>" + ex.Message + "</Message>" + System.Environment.NewLine;
                s = s + "    <Source>" + ex.Source + "</Source>" + System.Environment.NewLine;
                s = s + "</error>";
            }            

            return s;
        }
        /// <summary>
        /// Feedback geben wird durch die Methode LeaveFeedback geregelt.
        /// Wichtig ist die Übergabe der Bewertungstypen PostivitiveCodeType bzw NeutralCode oder Negative.
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="ItemID"></param>
        /// <param name="TransactionID"></param>
        /// <param name="FeedBack"></param>
        /// <param name="Comment"></param>
        /// <returns></returns>
        public string LeaveFeedback(string UserID, string ItemID, string TransactionID, string FeedBack,string Comment)
        {
            string s = "";
            LeaveFeedbackCall api = new LeaveFeedbackCall(apiContext);
            // Enum.Parse is case-sensitive and runs outside the try block. FeedBack has to be a
            // CommentTypeCodeType name such as Positive, Neutral or Negative; any other text
            // throws ArgumentException to the caller.
            CommentTypeCodeType ftType = (CommentTypeCodeType)Enum.Parse(typeof(CommentTypeCodeType), FeedBack);
            api.CommentType = ftType;
            api.ItemID = ItemID;
            api.TransactionID = TransactionID;
            api.TargetUser = UserID;
            api.CommentText = Comment;
            
            try
            {
                api.Execute();
                if (api.ApiResponse.Ack != AckCodeType.Failure)
                {
                    s = s + "<LeaveFeedback>" + System.Environment.NewLine;
                    s = s + "    <Timestamp>" + api.ApiResponse.Timestamp.ToString() + "</Timestamp>" + System.Environment.NewLine;
                    // The FeedbackID that eBay assigns is returned so that the caller can refer to
                    // this feedback later.
                    s = s + "    <FeedbackID>" + api.ApiResponse.FeedbackID + "</FeedbackID>" + System.Environment.NewLine;
                    s = s + "</LeaveFeedback>";
                }
                else
                {
                    s = "<error>" + System.Environment.NewLine;
                    s = s + "    <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                    s = s + "</error>";
                }
            }
            catch (Exception ex)
            {
                s = "<error>" + System.Environment.NewLine;
                s = s + "    <Message>" + ex.Message + "</Message>" + System.Environment.NewLine;
                s = s + "    <Source>" + ex.Source + "</Source>" + System.Environment.NewLine;
                s = s + "</error>";
            }
            return s;
        }
        #endregion
        /// <summary>
        /// Diese Methode nimmt die Auctionid aus dem ebay Auktionsliste und versucht eine Auktion zu Beenden.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public string EndItem(string json)
        {
            // Returns an empty string on success and the exception message on failure, so an empty
            // result is the only sign of success.
            string s = string.Empty;
            // Expects JSON with id and endreason. Parsing runs before the try block, so malformed
            // JSON throws to the caller.
            dynamic v = JObject.Parse(json);
            try
            {
                EndItemCall api = new EndItemCall(apiContext);

                // endreason is converted from the JSON value to EndReasonCodeType through the
                // dynamic cast. A missing id makes v.id null, and ToString on it throws inside the
                // try block, so the caller gets that message back.
                api.EndItem(v.id.ToString(), (EndReasonCodeType)v.endreason);
            }
            catch (Exception ex)
            {
                s = ex.Message;
            }
            return s;
        }
        /// <summary>
        /// Mit der Methode RelistItem wird eine Artikel auf dem ebay Marktplatz neu aufgelegt. 
        /// Dabei enspricht es den originalen Artikel. Geänderte Größen oder andere Magnituden können nicht per api geändert werden.
        /// In der Applikation wird ein neuer Artikel angelegt, in dem die Daten dann wieder angepasst werden können.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public string RelistItem(string json)
        {
            dynamic v = JObject.Parse(json);
            string s = string.Empty;
            try
            {
                // Only ItemID is taken from the JSON, so eBay relists the listing as it stands.
                // The new ItemType also replaces the shared item field.
                item = new ItemType();
                item.ItemID = v.id;
                StringCollection del_pictures = new StringCollection();
                RelistFixedPriceItemCall api = new RelistFixedPriceItemCall(apiContext);             
                // The empty collection removes no fields on relist. The response, including the
                // new listing's ID, is not returned: success gives an empty string.
                api.RelistFixedPriceItem(item, del_pictures);

            }
            // As in EndItem, a failure comes back as its message.
            catch (Exception ex)
            {
                s = ex.Message;
            }

            return s;
        }
        /// <summary>
        /// Die Methode ReviseItem aktualisiert einen bestehenden Auktionsartikel. 
        /// Es können jeweils einzelne Attribute aktualisiert werden. Eine Aussortierung findet nicht statt.
        /// Bilder, welche vorher hinzugekommen sind, können nurt gelöscht und erneut auf ebay hochgeladen werden.
        /// Bestehende Bilder bleiben unverändert.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>

        public string ReviseItem(string json)
        {
            // Parsed before the try block and before the log is opened, so malformed JSON throws
            // straight to the caller.
            dynamic v = JObject.Parse(json);
            string s = string.Empty;
            
            // Opens the log that CloseFile at the end of the method closes; the success path and
            // both catch blocks reach that CloseFile.
            lw.SetLogFile("log\\eBayConnector", true);
            lw.Message("Auction aktualisieren wurde gestarted");
            try
            {
                item = new ItemType();
                // The auction object parses the JSON itself. A fresh item is created first because
                // CopyJsonToItem writes into the shared field and does not create it.
                MelvetorEbayAuction auction = new MelvetorEbayAuction(v.ToString());
                CopyJsonToItem(auction);
                                
                
                StringCollection del_pictures = new StringCollection();
                
                string mystr = JsonConvert.SerializeObject(item);
                
                ReviseFixedPriceItemCall api = new ReviseFixedPriceItemCall(apiContext);
                api.PictureFileList = new StringCollection();
                                
                // Entries that do not start with http are local file paths for the SDK to upload.
                // Substring(0, 4) needs every filename to be at least four characters long; a
                // shorter one throws and is reported through the generic catch.
                foreach (Picture p in auction.GALLERYURL)
                {
                    if (p.Filename.Substring(0,4) != "http")
                    {
                        api.PictureFileList.Add(p.Filename);
                    }
                }                
              
                // First revision: sends the mapped item together with the local files to upload.
                api.ReviseFixedPriceItem(item, del_pictures);

                

                // The upload made the local pictures the picture list; the web pictures, which it
                // replaced, are added to them. Without an upload they are still in the list.
                foreach (Picture p in auction.GALLERYURL)
                {
                    if (p.Filename.Substring(0, 4) == "http" && api.PictureFileList.Count > 0)
                    {
                        item.PictureDetails.PictureURL.Add(p.Filename);
                    }
                }
                
                // Clearing the file list makes the second revision send only the item's picture
                // URLs, so the local files are not uploaded a second time.
                api.PictureFileList = null;
                
                
                api.ReviseFixedPriceItem(item, del_pictures);

                // The reply comes from a fresh GetItem on item.ItemID, so it shows what eBay
                // stored after both revisions.
                s = GetAuctionResult(api.ApiResponse.Timestamp.ToString());
                
            }
            catch (ApiException ex)
            {
                // Every error and warning in the exception is logged, but s keeps the JSON of the
                // last one only. With an error followed by a warning the caller sees messagetype
                // warning and the text of that warning.
                string error = "";
                foreach (ErrorType err in ex.Errors)
                {
                    if (err.SeverityCode == SeverityCodeType.Error)
                    {
                        error = error + err.LongMessage;
                        lw.Message("eBay Error: " + err.LongMessage);
                        s = "{\"success\":\"false\",\"messagetype\":\"error\",\"ebaymessage\":\"" + err.LongMessage + "\"}";
                    }
                    else
                    {
                        lw.Message("eBay Warnung: " + err.LongMessage + "\r\n");
                        s = "{\"success\":\"false\",\"messagetype\":\"warning\",\"ebaymessage\":\"" + err.LongMessage + "\"}";
                    }
                }
                lw.Message(ex.Message);
            }
            catch (Exception ex)
            {
                lw.Message(ex.Message);
                s = "{\"success\":\"false\",\"messagetype\":\"error\",\"ebaymessage\":\"" + ex.Message + "\"}";
            }
            lw.CloseFile();

            return s;
        }
        
        #region Message
        public string GetMemberMessage(string DateFrom, string DateTo)
        {
            // s1 collects the Question elements and i counts them. The header with the count is
            // written after the loop because the count is known only then.
            string s = "";
            string s1 = "";
            int i = 0;
            GetMemberMessagesCall api = new GetMemberMessagesCall(apiContext);
            api.StartCreationTime = DateTime.Parse(DateFrom);
            api.EndCreationTime = DateTime.Parse(DateTo);
            api.MailMessageType = MessageTypeCodeType.All;
            api.Pagination = new PaginationType();
            // One request of at most 200 messages. No further pages are requested, and the
            // NumberOfPages element below is the constant 1.
            api.Pagination.EntriesPerPage = 200;
            api.Execute();
            if (api.ApiResponse.Ack != AckCodeType.Failure)
            {
                SOAPResponse = api.SoapResponse;
                foreach (MemberMessageExchangeType mme in api.ApiResponse.MemberMessage)
                {
                    s1 = s1 + "   <Question>" + System.Environment.NewLine;
                    s1 = s1 + "      <MessageID>" + mme.Question.MessageID + "</MessageID>" + System.Environment.NewLine;
                    s1 = s1 + "      <CreationDate>" + mme.CreationDate.ToString() + "</CreationDate>" + System.Environment.NewLine;
                    s1 = s1 + "      <LastModifiedDate>" + mme.LastModifiedDate.ToString() + "</LastModifiedDate>" + System.Environment.NewLine;
                    s1 = s1 + "      <MessageStatus>" + mme.MessageStatus.ToString() + "</MessageStatus>" + System.Environment.NewLine;
                    s1 = s1 + "      <SenderID>" + mme.Question.SenderID + "</SenderID>" + System.Environment.NewLine;
                    s1 = s1 + "      <SenderEmail>" + mme.Question.SenderEmail + "</SenderEmail>" + System.Environment.NewLine;
                    s1 = s1 + "      <MessageType>" + mme.Question.MessageType.ToString() + "</MessageType>" + System.Environment.NewLine;
                    s1 = s1 + "      <QuestionType>" + mme.Question.QuestionType.ToString() + "</QuestionType>" + System.Environment.NewLine;
                    s1 = s1 + "      <Subject>" + HttpUtility.UrlEncode(mme.Question.Subject) + "</Subject>" + System.Environment.NewLine;
                    s1 = s1 + "      <Body>" + HttpUtility.UrlEncode(mme.Question.Body) + "</Body>" + System.Environment.NewLine;
                    // A message that is not tied to a listing has no Item and gives an empty
                    // ItemID element.
                    if (mme.Item != null)
                    {
                        s1 = s1 + "      <ItemID>" + mme.Item.ItemID + "</ItemID>" + System.Environment.NewLine;
                    }
                    else
                    {
                        s1 = s1 + "      <ItemID></ItemID>" + System.Environment.NewLine;
                    }
                    
                    s1 = s1 + "   </Question>" + System.Environment.NewLine;
                    i = i + 1;
                }
            }
            else
            {
                // On failure the error element goes inside MemberMessageExchange, so, unlike in
                // GetOrders, the root, a MessageCount of 0 and the timestamp are still written.
                s1 = s1 + "   <error>" + System.Environment.NewLine;
                s1 = s1 + "      <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                s1 = s1 + "   </error>";
            }
            s = s + "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + System.Environment.NewLine;
            s = s + "<MemberMessageExchange>" + System.Environment.NewLine;
            s = s + "   <NumberOfPages>1</NumberOfPages>" + System.Environment.NewLine;
            s = s + "   <MessageCount>" + i.ToString() + "</MessageCount>" + System.Environment.NewLine;
            // The timestamp is read from the response in both branches, the failed one included.
            s = s + "   <Timestamp>" + api.ApiResponse.Timestamp.ToString() + "</Timestamp>" + System.Environment.NewLine;
            s = s + s1;
            s = s + "</MemberMessageExchange>" + System.Environment.NewLine;
            
            return s;

        }
        #endregion
        #region Users
        public string GetUser(string UserId,string ItemId)
        {
            string s = "";
            string s1 = "";


            // Both UserId and ItemId are sent with the request. The registration address is
            // written only when the response holds it; otherwise the same elements are written
            // empty, so the document always has the same shape.
            GetUserCall api = new GetUserCall(apiContext);
            api.UserID = UserId;
            api.ItemID = ItemId;
            api.DetailLevelList = new DetailLevelCodeTypeCollection() { DetailLevelCodeType.ReturnAll };
            api.Execute();
            if (api.ApiResponse.Ack != AckCodeType.Failure)
            {
                SOAPResponse = api.SoapResponse;
                s1 = s1 + "   <UserID>" + api.User.UserID + "</UserID>" + System.Environment.NewLine;
                if (api.User.RegistrationAddress != null)
                {
                    s1 = s1 + "   <FirstName>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.FirstName) + "</FirstName>" + System.Environment.NewLine;
                    s1 = s1 + "   <LastName>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.LastName) + "</LastName>" + System.Environment.NewLine;
                    s1 = s1 + "   <Name>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.Name) + "</Name>" + System.Environment.NewLine;
                    s1 = s1 + "   <CompanyName>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.CompanyName) + "</CompanyName>" + System.Environment.NewLine;
                    s1 = s1 + "   <Street>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.Street) + "</Street>" + System.Environment.NewLine;
                    s1 = s1 + "   <Street1>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.Street1) + "</Street1>" + System.Environment.NewLine;
                    s1 = s1 + "   <Street2>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.Street2) + "</Street2>" + System.Environment.NewLine;
                    s1 = s1 + "   <PostalCode>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.PostalCode) + "</PostalCode>" + System.Environment.NewLine;
                    s1 = s1 + "   <CityName>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.CityName) + "</CityName>" + System.Environment.NewLine;
                    // Country is an enum and is written by name without URL encoding; the text
                    // fields around it are UrlEncoded.
                    s1 = s1 + "   <Country>" + api.User.RegistrationAddress.Country.ToString() + "</Country>" + System.Environment.NewLine;
                    s1 = s1 + "   <CountryName>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.CountryName) + "</CountryName>" + System.Environment.NewLine;
                    s1 = s1 + "   <StateOrProvince>" + HttpUtility.UrlEncode(api.User.RegistrationAddress.StateOrProvince) + "</StateOrProvince>" + System.Environment.NewLine;
                } 
                else
                {
                    s1 = s1 + "   <FirstName></FirstName>" + System.Environment.NewLine;
                    s1 = s1 + "   <LastName></LastName>" + System.Environment.NewLine;
                    s1 = s1 + "   <Name></Name>" + System.Environment.NewLine;
                    s1 = s1 + "   <CompanyName></CompanyName>" + System.Environment.NewLine;
                    s1 = s1 + "   <Street></Street>" + System.Environment.NewLine;
                    s1 = s1 + "   <Street1></Street1>" + System.Environment.NewLine;
                    s1 = s1 + "   <Street2></Street2>" + System.Environment.NewLine;
                    s1 = s1 + "   <PostalCode></PostalCode>" + System.Environment.NewLine;
                    s1 = s1 + "   <CityName></CityName>" + System.Environment.NewLine;
                    s1 = s1 + "   <Country></Country>" + System.Environment.NewLine;
                    s1 = s1 + "   <CountryName></CountryName>" + System.Environment.NewLine;
                    s1 = s1 + "   <StateOrProvince></StateOrProvince>" + System.Environment.NewLine;
                }
                    
            } else
            {
                // As in GetMemberMessage, the error element is nested inside the root, so the User
                // root and timestamp are written on failure too.
                s1 = s1 + "   <error>" + System.Environment.NewLine;
                s1 = s1 + "      <Ack>" + api.ApiResponse.Ack.ToString() + "</Ack>" + System.Environment.NewLine;
                s1 = s1 + "   </error>";
            }
            s = s + "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + System.Environment.NewLine;
            s = s + "<User>" + System.Environment.NewLine;
            s = s + "   <Timestamp>" + api.ApiResponse.Timestamp.ToString() + "</Timestamp>" + System.Environment.NewLine;
            s = s + s1;
            s = s + "</User>" + System.Environment.NewLine;
            return s;
        }
        #endregion
        #region Articles
      
        public string GetItemList()
        {            
            // Collects active, sold and unsold listings in three paged loops over GetMyeBaySelling
            // and returns them as one JSON array of auction objects. STATUS tells the groups
            // apart: the eBay listing status for active listings, and the words Sold and Unsold
            // for the other two.
            DateTime dt = DateTime.Now;
            GetMyeBaySellingCall api = new GetMyeBaySellingCall(apiContext);
            
            api.ActiveList = new ItemListCustomizationType();
            api.ActiveList.Pagination = new PaginationType();
            // Pages hold 200 entries, and each do-while asks for the next page only while the last
            // page came back full. With 450 active listings the pages return 200, 200 and 50, so
            // three requests are made; with exactly 400, a fourth request returns an empty or
            // missing array and ends the loop.
            api.ActiveList.Pagination.EntriesPerPage = 200;
            api.ActiveList.Include = true;
            api.ActiveList.IncludeNotes = true;
            int pageNumber = 1;

            List<MelvetorEbayAuction> auctionlist = new List<MelvetorEbayAuction>();
            do
            {
                // The post-increment sends the current number and then advances it, so the first
                // request asks for page 1.
                api.ActiveList.Pagination.PageNumber = pageNumber++;
                api.Execute();
                if (api.ApiResponse.Ack != AckCodeType.Failure)
                {
                    // A missing list ends paging at once. With a Failure Ack the body is skipped
                    // and the while condition reads the failed response; a null list gives null,
                    // which is not 200, so the loop ends.
                    if (api.ApiResponse.ActiveList == null || api.ApiResponse.ActiveList.ItemArray == null) break;
                    foreach (ItemType item in api.ApiResponse.ActiveList.ItemArray)
                    {
                        GetItemCall Ecall = new GetItemCall(apiContext);
                        Ecall.IncludeItemSpecifics = true;
                        Ecall.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);
                        
                        MelvetorEbayAuction auction = new MelvetorEbayAuction(null);
                        auction.AUCVARDATA = new List<MelvetorVarData>();
                        auction.VARIATIONS = new List<MelvetorEbayAuctionPos>();
                        // BuyItNowPrice is read without a null check. For active listings both
                        // STARTPRICE and BUYITPRICE are set from it further down, so this group
                        // reports the Buy It Now price as start price.
                        auction.BUYITPRICE = Convert.ToDecimal(item.BuyItNowPrice.Value);
                        auction.CONDDESC = item.ConditionDescription;
                        auction.CONDITIONID = item.ConditionID;
                        auction.COUNTRY = Enum.GetName(typeof(CountryCodeType), item.Country);
                        auction.CURRENCY = Enum.GetName(typeof(CurrencyCodeType), item.Currency);
                        auction.DESCRIPTION = item.Description;
                        // GTC becomes 999 and other durations lose the Days_ prefix, so Days_30
                        // gives 30. CopyJsonToItem turns these values back into the eBay form.
                        auction.DURATION = item.ListingDuration == "GTC" ? 999 : Convert.ToDecimal(item.ListingDuration.Replace("Days_", ""));
                        auction.GALLERYURL = new List<Picture>();
                        if (item.PictureDetails != null)
                        {
                            foreach (string url in item.PictureDetails.PictureURL)
                            {
                                Picture pic = new Picture();
                                pic.Filename = url;
                                auction.GALLERYURL.Add(pic);
                            }
                        }
                        auction.ITEMID = item.ItemID;
                        auction.LOCATION = item.Location;
                        auction.PAYPALEMAIL = item.PayPalEmailAddress;
                        if (item.PrimaryCategory != null)
                        {
                            auction.PRIMCATEGORYID = Convert.ToInt32(item.PrimaryCategory.CategoryID);
                        }
                        auction.QUANTITY = item.Quantity;
                        auction.QUANTITYAVAILABLE = item.QuantityAvailable;
                        // The sold count is derived: Quantity 10 with QuantityAvailable 4 gives 6.
                        // The sold and unsold loops set 0 instead.
                        auction.QUANTITYSOLD = item.Quantity - item.QuantityAvailable;
                        auction.EBAYNOTES = item.eBayNotes;
                        
                        auction.LISTTYPE = item.ListingType.ToString();
                        auction.TIMELEFT = item.TimeLeft;
                        // Start and end are given as dates only, in the short date pattern of the
                        // current culture; GetItemDetails adds the times separately.
                        auction.STARTDATE = item.ListingDetails.StartTime.ToString("d");
                        auction.ENDDATE = item.ListingDetails.EndTime.ToString("d");
                        auction.VIEWITEMURL = item.ListingDetails.ViewItemURL;
                        auction.EAN = item.ProductListingDetails?.EAN;
                        auction.SKU = item.SKU;
                        
                        if (item.VATDetails != null)
                        {
                            auction.VAT = item.VATDetails.VATPercent;
                        }

                        if (item.SecondaryCategory != null)
                        {
                            auction.SECCATEGORYID = Convert.ToInt32(item.SecondaryCategory.CategoryID);
                        }
                        auction.STARTPRICE = Convert.ToDecimal(item.BuyItNowPrice.Value);
                        auction.BUYITPRICE = Convert.ToDecimal(item.BuyItNowPrice.Value);
                        auction.TITLE = item.Title;
                        auction.SUBTITLE = item.SubTitle;
                        
                        auction.STATUS = item.SellingStatus.ListingStatus.ToString();
                        auction.TIMESTAMP = api.ApiResponse.Timestamp.ToString();

                        
                        // Variation positions carry only price, quantity and SKU here; their
                        // attributes are filled only by GetItemDetails.
                        if (item.Variations != null)
                        {
                            foreach (VariationType v in item.Variations.Variation)
                            {
                                MelvetorEbayAuctionPos pos = new MelvetorEbayAuctionPos();
                                pos.ITEMID = item.ItemID;
                                pos.PRICE = Convert.ToDecimal(v.StartPrice.Value);
                                pos.QUANTITY = v.Quantity;
                                pos.SKU = v.SKU;
                                auction.VARIATIONS.Add(pos);
                            }
                        }
                        auctionlist.Add(auction);
                      }
                }
            } while (api.ApiResponse.ActiveList?.ItemArray?.Count == 200);


            // A fresh call object is used so that the active-list settings are not sent again with
            // the sold-list request.
            pageNumber = 1;
            api = new GetMyeBaySellingCall(apiContext);
            api.SoldList = new ItemListCustomizationType();
            api.SoldList.Pagination = new PaginationType();
            api.SoldList.Pagination.EntriesPerPage = 200;
            api.SoldList.Include = true;
            do
            {
                api.SoldList.Pagination.PageNumber = pageNumber++;
                api.Execute();
                if (api.ApiResponse.Ack != AckCodeType.Failure)
                {
                    // The sold list holds order transactions, not items. Each transaction's item
                    // is fetched in full with GetItem, which costs one extra request per sold
                    // entry; entries without a transaction are skipped.
                    if (api.ApiResponse.SoldList == null || api.ApiResponse.SoldList.OrderTransactionArray == null) break;
                    foreach (OrderTransactionType ot in api.ApiResponse.SoldList.OrderTransactionArray)                    
                    {
                        GetItemCall Ecall = new GetItemCall(apiContext);
                        Ecall.IncludeItemSpecifics = true;
                        Ecall.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);
                        
                        if (ot.Transaction != null)
                        {

                            // Writes the fetched item into the shared item field.
                            item = Ecall.GetItem(ot.Transaction.Item.ItemID);
                            
                            MelvetorEbayAuction auction = new MelvetorEbayAuction(null);
                            auction.AUCVARDATA = new List<MelvetorVarData>();
                            auction.BUYITPRICE = Convert.ToDecimal(item.BuyItNowPrice.Value);
                            auction.CONDDESC = item.ConditionDescription;
                            auction.CONDITIONID = item.ConditionID;
                            auction.COUNTRY = Enum.GetName(typeof(CountryCodeType), item.Country);
                            auction.CURRENCY = Enum.GetName(typeof(CurrencyCodeType), item.Currency);
                            // Apostrophes become ´ in two steps: first ' becomes &&&, then &&&
                            // becomes ´. Any &&& already in the description turns into ´ as well,
                            // so a&&&b'c gives a´b´c.
                            auction.DESCRIPTION = item.Description.Replace("'", "&&&").Replace("&&&", "´"); ;
                            auction.DURATION = item.ListingDuration == "GTC" ? 999 : Convert.ToDecimal(item.ListingDuration.Replace("Days_", ""));
                            auction.GALLERYURL = new List<Picture>();
                            if (item.PictureDetails != null)
                            {
                                foreach (string url in item.PictureDetails.PictureURL)
                                {
                                    Picture pic = new Picture();
                                    pic.Filename = url;
                                    auction.GALLERYURL.Add(pic);
                                }
                            }
                            auction.ITEMID = item.ItemID;
                            auction.LOCATION = item.Location;
                            auction.PAYPALEMAIL = item.PayPalEmailAddress;
                            auction.QUANTITY = item.Quantity;
                            auction.QUANTITYAVAILABLE = item.QuantityAvailable;
                            auction.QUANTITYSOLD = 0;
                            auction.EBAYNOTES = item.eBayNotes;
                            
                            auction.LISTTYPE = item.ListingType.ToString();
                            auction.TIMELEFT = item.TimeLeft;
                            auction.STARTDATE = item.ListingDetails.StartTime.ToString("d");
                            auction.ENDDATE = item.ListingDetails.EndTime.ToString("d");
                            auction.VIEWITEMURL = item.ListingDetails.ViewItemURL;
                            auction.STARTPRICE = Convert.ToDecimal(item.StartPrice.Value);
                            auction.BUYITPRICE = Convert.ToDecimal(item.BuyItNowPrice.Value);
                            auction.TITLE = item.Title;
                            auction.SUBTITLE = item.SubTitle;
                            auction.EAN = item.ProductListingDetails?.EAN;
                            auction.SKU = item.SKU;
                            if (item.VATDetails != null)
                            {
                                auction.VAT = item.VATDetails.VATPercent;
                            }
                            auction.STATUS = "Sold";
                            auction.RELISTEDITEMID = item.ListingDetails.RelistedItemID;

                            // This is the timestamp of the list response, not of the GetItem
                            // request made for this entry.
                            auction.TIMESTAMP = api.ApiResponse.Timestamp.ToString();
                            {
                                // Joins ShipToLocations with commas and cuts off the trailing one:
                                // DE and AT give DE,AT, and then DE,AT. The cut needs at least one
                                // location; with none, Substring gets length -1 and throws
                                // ArgumentOutOfRangeException out of the method.
                                string s_ = "";
                                foreach (string sloc in item.ShipToLocations)
                                {
                                    s_ = s_ + sloc + ",";
                                }
                                s_ = s_.Substring(0, s_.Length - 1);
                                auction.SHIPTOLOC = s_;


                                auctionlist.Add(auction);
                            }
                        }
                    }
                }
            } while (api.ApiResponse.SoldList?.OrderTransactionArray?.Count == 200);
            // Unsold listings, again with a fresh call object. The items are taken straight from
            // the list response without a GetItem request, and their description is not copied.
            pageNumber = 1;
            api = new GetMyeBaySellingCall(apiContext);
            api.UnsoldList = new ItemListCustomizationType();
            api.UnsoldList.Pagination = new PaginationType();
            api.UnsoldList.Pagination.EntriesPerPage = 200;
            api.UnsoldList.Include = true;
            do
            {
                api.UnsoldList.Pagination.PageNumber = pageNumber++;
                api.Execute();
                if (api.ApiResponse.Ack != AckCodeType.Failure)
                {
                    if (api.ApiResponse.UnsoldList == null || api.ApiResponse.UnsoldList.ItemArray == null) break;
                    foreach (ItemType _item in api.ApiResponse.UnsoldList.ItemArray)
                    {
                        GetItemCall Ecall = new GetItemCall(apiContext);
                        Ecall.IncludeItemSpecifics = true;
                        Ecall.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);

                            MelvetorEbayAuction auction = new MelvetorEbayAuction(null);
                            auction.AUCVARDATA = new List<MelvetorVarData>();
                            auction.BUYITPRICE = Convert.ToDecimal(_item.BuyItNowPrice.Value);
                            auction.CONDDESC = _item.ConditionDescription;
                            auction.CONDITIONID = _item.ConditionID;
                            auction.COUNTRY = Enum.GetName(typeof(CountryCodeType), _item.Country);
                            auction.CURRENCY = Enum.GetName(typeof(CurrencyCodeType), _item.Currency);
                            auction.DURATION = _item.ListingDuration == "GTC" ? 999 : Convert.ToDecimal(_item.ListingDuration.Replace("Days_", ""));
                            auction.GALLERYURL = new List<Picture>();
                            if (_item.PictureDetails != null)
                            {
                                foreach (string url in _item.PictureDetails.PictureURL)
                                {
                                    Picture pic = new Picture();
                                    pic.Filename = url;
                                    auction.GALLERYURL.Add(pic);
                                }
                            }
                            auction.ITEMID = _item.ItemID;
                            auction.LOCATION = _item.Location;
                            auction.PAYPALEMAIL = _item.PayPalEmailAddress;
                            auction.QUANTITY = _item.Quantity;
                            auction.QUANTITYAVAILABLE = _item.QuantityAvailable;
                            auction.QUANTITYSOLD = 0;
                            auction.EBAYNOTES = _item.eBayNotes;
                            
                            auction.LISTTYPE = _item.ListingType.ToString();
                            auction.TIMELEFT = _item.TimeLeft;
                            auction.STARTDATE = _item.ListingDetails.StartTime.ToString("d");
                            auction.ENDDATE = _item.ListingDetails.EndTime.ToString("d");
                            auction.VIEWITEMURL = _item.ListingDetails.ViewItemURL;
                            auction.STARTPRICE = Convert.ToDecimal(_item.BuyItNowPrice.Value);
                            auction.BUYITPRICE = Convert.ToDecimal(_item.BuyItNowPrice.Value);
                            auction.TITLE = _item.Title;
                            auction.SUBTITLE = _item.SubTitle;
                            auction.STATUS = "Unsold";
                            auction.EAN = _item.ProductListingDetails?.EAN;
                            auction.SKU = _item.SKU;
                            if (_item.VATDetails != null)
                            {
                                auction.VAT = _item.VATDetails.VATPercent;
                            }
                            auction.RELISTEDITEMID = _item.ListingDetails.RelistedItemID;

                            auction.TIMESTAMP = api.ApiResponse.Timestamp.ToString();

                            auctionlist.Add(auction);
                        
                    }
                }
            } while (api.ApiResponse.UnsoldList?.ItemArray?.Count == 200);
            
            // Newtonsoft serializes the collected auction objects in list order: active listings
            // first, then sold, then unsold.
            return JsonConvert.SerializeObject(auctionlist);

        }
        /// <summary>
        /// Diese Methode entspricht der Methode SetSingleItem und erstellt einen neuen Artikel auf dem eBay Marktplatz.
        /// </summary>
        /// <param name="sJson"></param>
        /// <returns></returns>
        public string AddFixedPriceItem(string sJson)
        {
            // Unlike ReviseItem, this method opens the log before the JSON is parsed.
            lw.SetLogFile("log\\eBayConnector", true);
            lw.Message("Auction erstellen wurde gestarted");
            dynamic v = JObject.Parse(sJson);
                string seller = (string)(v.Seller);
            
            
                 
            // The auction object is created outside the try block so that the catch blocks can
            // record the failure on it and store it with SaveToSQL.
            MelvetorEbayAuction auction = new MelvetorEbayAuction(v.ToString());

            item = new ItemType();
            CopyJsonToItem(auction);
                      


            string s = string.Empty;

            
            try
            {
                
                AddFixedPriceItemCall api = new AddFixedPriceItemCall(apiContext);
                
                api.PictureFileList = new StringCollection();
                
                // CopyJsonToItem has put the web pictures into the picture details; they stay.
                item.PictureDetails = item.PictureDetails ?? new PictureDetailsType();
                item.PictureDetails.PhotoDisplay = PhotoDisplayCodeType.None;
                    
                // As in ReviseItem, local paths go into PictureFileList for the SDK to upload with
                // the new listing, while the web URLs already sit in the picture details.
                foreach (Picture p in auction.GALLERYURL)
                {
                    if (p.Filename.Substring(0, 4) != "http")
                    {
                        api.PictureFileList.Add(p.Filename);
                    }
                }
                
                // After this call the code takes item.ItemID as the new listing's ID;
                // GetAuctionResult below fetches the listing by the same field.
                api.AddFixedPriceItem(item);
                auction.ITEMID = item.ItemID;
                // The upload made the local pictures the picture list; the web pictures are added
                // to the new listing afterwards, as in ReviseItem.
                var webPictures = auction.GALLERYURL.Where(p => p.Filename.Substring(0, 4) == "http").ToList();
                // A revision is sent only when there were both local files and web pictures. With
                // two local files and one URL, the listing is created with the two uploads and
                // then revised to add the URL; with web pictures only, they already went out in
                // the first request.
                if (api.PictureFileList.Count > 0 && webPictures.Count > 0)
                {
                    foreach (Picture p in webPictures)
                    {
                        item.PictureDetails.PictureURL.Add(p.Filename);
                    }
                    new ReviseFixedPriceItemCall(apiContext).ReviseFixedPriceItem(item, new StringCollection());
                }

                lw.Message("Auction " + auction.ITEMID + " wurde generiert");
                
                // Here the call's response time is passed as the timestamp, where ReviseItem
                // passes the response's Timestamp.
                s = GetAuctionResult(api.ResponseTime.ToString());
            }
            catch (ApiException ex)
            {
                // As in ReviseItem, s keeps the JSON of the last error or warning. error
                // concatenates only the messages of severity Error, without a separator, and
                // becomes the auction's STATUS before SaveToSQL stores it.
                string error = "";
                foreach (ErrorType err in ex.Errors)
                {
                    if (err.SeverityCode == SeverityCodeType.Error)
                    {
                        error = error + err.LongMessage;
                        lw.Message("eBay Error: " + err.LongMessage);
                        s = "{\"success\":\"false\",\"messagetype\":\"error\",\"ebaymessage\":\"" + err.LongMessage + "\"}";
                    }
                    else
                    {
                        lw.Message("eBay Warnung: " + err.LongMessage + "\r\n");
                        s = "{\"success\":\"false\",\"messagetype\":\"warning\",\"ebaymessage\":\"" + err.LongMessage + "\"}";
                    }
                }
                auction.STATUS = error;
                auction.SaveToSQL();
                lw.Message(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is recorded in the same way, with its message as STATUS.
                string error = ex.Message;
                lw.Message("eBay Error: " + error);
                s = "{\"success\":\"false\",\"messagetype\":\"error\",\"ebaymessage\":\"" + ex.Message + "\"}";
                auction.STATUS = error;
                auction.SaveToSQL();
                lw.Message(ex.Message);
            }
            
            lw.CloseFile();
            return s;
        }
        /// <summary>
        /// Die Methode UpdateQuantity dient der Aktualisierung des Lagerbestandes.
        /// Es wird jener Artikel, wie in ebay vorhanden gesucht und der Lagerbestand angepasst.
        /// Dabei ist zu beachten, dass es sich hier um einen ATTRBUITE handelt - war in der alten Version nicht der Fall.
        /// Somit kommt es häufiger dazu, dass ein Lagerbestand nicht aktualisiert wird. Daher ist ein große Fehlerzahl
        /// im Log zu erkennen.
        /// </summary>
        /// <param name="sJson"></param>
        /// <returns>JSOn Answer</returns>

        public string UpdateQuantity(string sJson)
        {
            string s = string.Empty;

            
            lw.SetLogFile("log\\ebayConnector", true);
            // Expects JSON with ItemID, Quantity and QuantityAvailable. The numbers are converted
            // from their text form before the try block, so a missing or non-numeric field throws
            // to the caller.
            dynamic v = JObject.Parse(sJson);
            lw.Message("Lagerbestand Update wurde für Auctionid :" + v.ItemID + " gestarted");
            ReviseFixedPriceItemCall api = new ReviseFixedPriceItemCall(apiContext);
            // The item sent holds only these few fields, so the revision changes the stock and
            // leaves the other listing data as it is on eBay.
            item = new ItemType();

            item.ItemID = (string)(v.ItemID);
            item.Quantity = Convert.ToInt32(v.Quantity.ToString());
            item.QuantityAvailable = Convert.ToInt32(v.QuantityAvailable.ToString());
            item.LookupAttributeArray = null;

            // A package type is sent with every stock update.
            item.ShippingPackageDetails = new ShipPackageDetailsType();
            item.ShippingPackageDetails.ShippingPackage = ShippingPackageCodeType.PackageThickEnvelope;
            
            try
            {
                api.ReviseFixedPriceItem(item, scol);
            }
            catch
            {
                // The log is closed before the failure goes on to the caller.
                lw.CloseFile();
                throw;
            }
                        
            // Success is assumed and then replaced by the JSON of the last error or warning in the
            // response, so a single warning already makes the reply report success false with
            // messagetype warning.
            s = "{\"success\":\"true\"}";            
            if (api.ApiResponse != null)
            {                
                foreach (ErrorType errorInfo in api.ApiResponse.Errors)
                {
                    if (errorInfo.SeverityCode == SeverityCodeType.Error)
                    {
                        lw.Message("eBay Error: " + errorInfo.LongMessage);
                        s = "{\"success\":\"false\",\"messagetype\":\"error\",\"ebaymessage\":\"" + errorInfo.LongMessage + "\"}";
                    }
                    else
                    {
                        lw.Message("eBay Warnung: " + errorInfo.LongMessage + Environment.NewLine);
                        s = "{\"success\":\"false\",\"messagetype\":\"warning\",\"ebaymessage\":\"" + errorInfo.LongMessage + "\"}";
                    }

                    
                }
            }


            lw.CloseFile();

            return s;
        }
        /// <summary>
        /// Die Methode GetCategories läd den Kategorienbaum herunter, auf welchem sich die ebay Produkte befinden. 
        /// Sinnvoll ist die Abspeicherung jener Datei im eBayConnector Ordner, da diese such dübermittelt wird. 
        /// Eine ungepackte Datei beträgt etwa 27 MB Größe. 
        /// Sehr häufig gerät diese Methotde in ein Timeout. Es hat sich gezeigt, dass dann der eigene Rechner die Fehlerquelle ist.
        /// In diesem Fall hilft der ausführen der Methode mit Administratorrechten.
        /// </summary>
        /// <returns></returns>

        public string GetCategories()
        {
            string s = string.Empty;

           
            lw.SetLogFile("log\\ebayConnector", true);
            lw.Message("GetCategories wurde gestarted");
            GetCategoriesCall api = new GetCategoriesCall(apiContext);
            // Compression and ViewAllNodes ask for the whole category tree in one response. The
            // tree is then held in memory and serialized in one go.
            api.EnableCompression = true;
            api.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);
            api.ViewAllNodes = true;

            CategoryTypeCollection items = api.GetCategories();
            List<Category> cats = new List<Category>();
            foreach (CategoryType cc in items)
            {
                Category cat = new Category();
                cat.CategoryID = cc.CategoryID;
                cat.CategoryLevel = cc.CategoryLevel;
                cat.CategoryName = cc.CategoryName;
                // Only the first parent ID of each category is kept.
                cat.CategoryParentID = cc.CategoryParentID[0];
                cat.LeafCategory = cc.LeafCategory;
                cat.BestOfferEnabled = cc.BestOfferEnabled;
                // MinimumReservePrice is one value of the whole response and is copied into every
                // category.
                cat.MinimumReservePrice = api.ApiResponse.MinimumReservePrice;
                cats.Add(cat);
            }
            s = JsonConvert.SerializeObject(cats);
            lw.CloseFile();
            return s;

        }

        /// <summary>
        /// Die Methode nimmt ein vordefiniertes Tag Design entgegen (HTML) und ersetzt einzelne auktionsbezogene Bereiche durch
        /// Platzhalter mit den passenden Auktionsdaten aus der Tabelle MART08.
        /// </summary>
        /// <param name="templ"></param>
        /// <param name="sJson"></param>
        /// <returns>gepragter Tag + Datensätze</returns>
        /// 

        public string ParseTemplate(string templ, string sJson)
        {
           // Replaces each <EBAY_...> tag in an HTML template with a field of the auction object
           // parsed from sJson; the text around the tags is copied unchanged, line by line. Fields
           // are looked up by name through reflection, so a tag has to match a public field name
           // exactly, case included.
           dynamic v = JObject.Parse(sJson);
           MelvetorEbayAuction auction = new MelvetorEbayAuction(v.ToString());
           string pagetext = "";

           StringReader lineOut = new StringReader(templ);

           while (true)
           {
               string line = lineOut.ReadLine();

               if (line == null) break;

               // x is the position of the next tag in what is left of the line. A line can hold
               // several tags, and each is handled by one pass of the inner loop.
               int x = line.IndexOf("<EBAY");
               while (x >= 0)
               {
                   int y = 0;


                   // The text before the tag is copied, and line then starts at <EBAY.
                   pagetext = pagetext + line.Substring(0, x);
                   line = line.Substring(x);

                   // y is the first > after the tag's start. A tag has to close on its own line,
                   // because without a > y is -1 and the Substring below throws.
                   y = line.IndexOf(">", 0);

                   // Takes the text between < and > and drops everything up to the first
                   // underscore, so <EBAY_TITLE> gives TITLE. Without an underscore, IndexOf gives
                   // -1, plus one makes 0, and the whole text EBAYTITLE is kept.
                   string tag = line.Substring(1, y - 1);

                   line = line.Substring(y + 1);

                   tag = tag.Substring((tag.IndexOf('_') + 1));
                   // A semicolon adds a selector: <EBAY_LIST;Color> gives the field name LIST and
                   // the selector Color.
                   string[] tok = tag.Split(';');
                   if (tok.Length > 1)
                   {
                       tag = tok[0];
                   }
                   // Unknown fields and null values leave value empty, so the tag disappears from
                   // the output.
                   string value = "";


                   if ((auction.GetType().GetField(tag) != null) && (auction.GetType().GetField(tag).GetValue(auction) != null))
                   {
                       if (tok.Length > 1)
                       {
                           // With a selector the field has to be a List<Param>. The first entry
                           // whose SellFormTitle contains the selector is used: its ParamText, or
                           // its ParamValue when ParamText is empty. With no match the tag gives
                           // an empty string.
                           Param p = ((List<Param>)auction.GetType().GetField(tag).GetValue(auction)).Find(par => par.SellFormTitle.Contains(tok[1]));
                           if (p != null)
                           {
                               if (p.ParamText != "")
                                   value = p.ParamText;
                               else
                                   value = p.ParamValue;
                           }
                       }
                       else
                       {
                           // Int32 fields are printed with ToString. Other fields whose names do
                           // not start with Foto are cast to string, so a field of any other type
                           // makes the cast throw.
                           if (auction.GetType().GetField(tag).FieldType.ToString() == "System.Int32")
                           {
                               value = auction.GetType().GetField(tag).GetValue(auction).ToString();
                           }
                           else
                           if (!tag.StartsWith("Foto"))
                           {
                               value = (string)auction.GetType().GetField(tag).GetValue(auction);

                           }
                           else if (((string)auction.GetType().GetField(tag).GetValue(auction)).Length > 4)
                           {
                               // Foto fields are written only when they hold a text longer than
                               // four characters that starts with http and does not contain
                               // transparent; local paths and such placeholders give an empty
                               // value.
                               if (((string)auction.GetType().GetField(tag).GetValue(auction)).Substring(0, 4) == "http")
                               {
                                   if (!((string)auction.GetType().GetField(tag).GetValue(auction)).Contains("transparent"))
                                       value = (string)auction.GetType().GetField(tag).GetValue(auction);
                               }

                           }
                       }
                   }

                   pagetext = pagetext + value;

                   // The search goes on in the rest of the line after the tag just handled.
                   x = line.IndexOf("<EBAY");
               }
               // The line breaks of the template are kept, but for the last line.
               if (x == -1) pagetext = pagetext + line + (lineOut.Peek() >= 0 ? Environment.NewLine : "");

           }
           lineOut.Close();
            
            
            return pagetext;
        }

        /// <summary>
        /// Uploads a local file through the EPS picture service of the given context and returns
        /// the hosted full-size URL. Any failure returns an empty string, which its caller in
        /// CopyJsonToItem checks for.
        /// </summary>
        private String uploadPicture(String file, ApiContext Context)
        {
            try
            {

                eBayPictureService ep = new eBayPictureService(Context);
                UploadSiteHostedPicturesRequestType uploadSiteHostedPicturesRequestType = new UploadSiteHostedPicturesRequestType();
                return ep.UpLoadSiteHostedPicture(uploadSiteHostedPicturesRequestType, file).SiteHostedPictureDetails.FullURL;



            }
            catch (Exception)
            {
                return "";
            }
        }
        #region Articles
        /// <summary>
        /// Diese Methode dient dem Aufruf einer API Methode GetItem. Der Aufruf zeigt dann alle Attribute in Strukturform
        /// zurück. Es erfolgt eine Umwandlung in Formate, welche von der Applikation verwaltet werden können.
        /// </summary>
        /// <param name="sJson"></param>
        /// <returns></returns>

        public string GetItemDetails(string sJson)
        {
            string s = string.Empty;

            // Expects JSON with itemid. The full listing, item specifics included, is fetched and
            // mapped into an auction object, the reverse of CopyJsonToItem, and returned as JSON.
            dynamic itm = JObject.Parse(sJson);
            string artikel = (string)(itm.itemid);
            
            
            GetItemCall Ecall = new GetItemCall(apiContext);
            Ecall.IncludeItemSpecifics = true;
            Ecall.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);     
            // Overwrites the shared item field with the fetched listing.
            item = Ecall.GetItem(artikel);


            MelvetorEbayAuction auction = new MelvetorEbayAuction(null);
            auction.AUCVARDATA = new List<MelvetorVarData>();
            auction.VARIATIONS = new List<MelvetorEbayAuctionPos>();
            auction.BUYITPRICE = Convert.ToDecimal(item.BuyItNowPrice.Value);
            auction.STARTPRICE = Convert.ToDecimal(item.StartPrice.Value);
            // CONDDESC gets the condition's display name here, while GetItemList fills it with
            // ConditionDescription.
            auction.CONDDESC = item.ConditionDisplayName;
            auction.CONDITIONID = item.ConditionID;
            auction.COUNTRY = Enum.GetName(typeof(CountryCodeType), item.Country);
            auction.CURRENCY = Enum.GetName(typeof(CurrencyCodeType), item.Currency);
            auction.DESCRIPTION = item.Description;
            if (item.VATDetails != null)
            {
                auction.VAT = item.VATDetails.VATPercent;
            }
            auction.DURATION = item.ListingDuration == "GTC" ? 999 : Convert.ToDecimal(item.ListingDuration.Replace("Days_", ""));
            auction.GALLERYURL = new List<Picture>();
            if (item.PictureDetails != null)
            {
                foreach (string url in item.PictureDetails.PictureURL)
                {
                    Picture pic = new Picture();
                    pic.Filename = url;
                    auction.GALLERYURL.Add(pic);
                }
            }
            auction.ITEMID = item.ItemID;


            // Each name/value list becomes one ItemSpecifics entry whose values are joined with ;,
            // which CopyJsonToItem splits again: values A and B give A;B, and a single value A
            // gives A. The list is created on first use, so an item without specifics leaves
            // ITEMSPECIFICS null.
            foreach (NameValueListType nvl in item.ItemSpecifics)
            {
                if (auction.ITEMSPECIFICS == null)
                {
                    auction.ITEMSPECIFICS = new List<ItemSpecifics>();
                }
                ItemSpecifics its = new ItemSpecifics();

                its.Name = item.ItemSpecifics[item.ItemSpecifics.IndexOf(nvl)].Name;
                its.Value = "";
                int i = 0;
                foreach (string nvl_v in item.ItemSpecifics[item.ItemSpecifics.IndexOf(nvl)].Value)
                {
                    its.Value = its.Value + ((item.ItemSpecifics[item.ItemSpecifics.IndexOf(nvl)].Value.Count > 1) && ((i) > 0) ? ";" : "") + nvl_v;
                    i++;
                }
                auction.ITEMSPECIFICS.Add(its);
            }
            auction.LOCATION = item.Location;
            
            auction.PAYPALEMAIL = item.PayPalEmailAddress;
            auction.PLZ = item.PostalCode;
            auction.PRIMCATEGORYID = Convert.ToInt32(item.PrimaryCategory.CategoryID);
            
            if (item.SecondaryCategory != null)
            {
                auction.SECCATEGORYID = Convert.ToInt32(item.SecondaryCategory.CategoryID);
            }
            auction.QUANTITY = item.Quantity;
            auction.QUANTITYAVAILABLE = item.QuantityAvailable;
            auction.QUANTITYSOLD = item.Quantity - item.QuantityAvailable;
            auction.EBAYNOTES = item.eBayNotes ?? "";
            
            auction.LISTTYPE = item.ListingType.ToString();
            auction.TIMELEFT = item.TimeLeft;
            auction.STARTDATE = item.ListingDetails.StartTime.ToString("d");
            // Date and time are stored as separate strings in the short patterns of the current
            // culture.
            auction.STARTTIME = item.ListingDetails.StartTime.ToString("t");
            auction.ENDDATE = item.ListingDetails.EndTime.ToString("d");
            auction.ENDTIME = item.ListingDetails.EndTime.ToString("t");
            auction.VIEWITEMURL = item.ListingDetails.ViewItemURL;
            
            auction.SKU = item.SKU;
            // The return policy fields map one to one onto the fields that CopyJsonToItem sends
            // back.
            auction.RETACCOPT = item.ReturnPolicy.ReturnsAcceptedOption;
            auction.RETWITOPT = item.ReturnPolicy.ReturnsWithinOption;
            auction.RETACC = item.ReturnPolicy.ReturnsAccepted;
            auction.RETWIT = item.ReturnPolicy.ReturnsWithin;
            auction.SELLERID = item.Seller.UserID;
            auction.SHCOST = item.ReturnPolicy.ShippingCostPaidBy;
            auction.SHCOSTOPT = item.ReturnPolicy.ShippingCostPaidByOption;
            auction.TITLE = item.Title;
            auction.SUBTITLE = item.SubTitle ?? "";

            auction.STATUS = item.SellingStatus.ListingStatus.ToString();
            auction.RELISTEDITEMID = item.ListingDetails.RelistedItemID;

            // TIMESTAMP is the time of the GetItem response.
            auction.TIMESTAMP = Ecall.ApiResponse.Timestamp.ToString();

            auction.EAN = item.ProductListingDetails?.EAN;
            auction.SKU = item.SKU;
            
            if (item.VATDetails != null)
            {
                auction.VAT = item.VATDetails.VATPercent;
            }

            {
                // Joins the ship-to locations as in GetItemList; CopyJsonToItem splits this text
                // on commas again.
                string s_ = "";
                foreach (string sloc in item.ShipToLocations)
                {
                    s_ = s_ + sloc + ",";
                }
                s_ = s_.Substring(0, s_.Length - 1);
                auction.SHIPTOLOC = s_;
                if (item.Variations != null)
                {
                    
                    // Each variation becomes a position with one attribute per variation specific,
                    // each taking only the first value. opt ends as the last specific's option and
                    // picks the picture: with Size M and Color Red, opt is Red, and the picture
                    // set whose value is Red supplies PICTURE.
                    foreach (VariationType v in item.Variations.Variation)
                    {
                        string opt = "";

                        MelvetorEbayAuctionPos pos = new MelvetorEbayAuctionPos();
                        pos.ATTRIBUTES = new List<VarAttribute>();
                        pos.ITEMID = item.ItemID;
                        foreach (NameValueListType nvlt in v.VariationSpecifics)
                        {
                            VarAttribute VarAttr = new VarAttribute();
                            VarAttr.Attribute = nvlt.Name;
                            VarAttr.Option = nvlt.Value[0];
                            opt = VarAttr.Option;
                            pos.ATTRIBUTES.Add(VarAttr);
                        }
                        pos.PRICE = Convert.ToDecimal(v.StartPrice.Value);
                        pos.QUANTITY = v.Quantity;
                        pos.SKU = v.SKU;
                        pos.ADDITEMUUID = "";
                        if (item.Variations.Pictures.Count > 0)
                        {
                            VariationSpecificPictureSetType vsp = item.Variations.Pictures[0].VariationSpecificPictureSet.ToArray().Where(p => p.VariationSpecificValue == opt).FirstOrDefault();
                            if (vsp != null)
                                pos.PICTURE = vsp.PictureURL[0];

                        }
                        // PICTURE, STATUS and EAN are set to empty strings so the JSON holds empty
                        // text there rather than null; EAN is empty whatever eBay holds for the
                        // variation.
                        if (pos.PICTURE == null) pos.PICTURE = "";
                        pos.STATUS = "";
                        pos.EAN = "";
                        
                        
                        auction.VARIATIONS.Add(pos);
                    }




                }
                // PAYSERV and SHIPSERV are added to without being created here, so they come from
                // the auction object as constructed.
                foreach (BuyerPaymentMethodCodeType Method in item.PaymentMethods)
                {
                    PayingService pay = new PayingService();
                    pay.PaymentMethod = Method.ToString();
                    auction.PAYSERV.Add(pay);

                }
                // Domestic options are marked INTERNATIONAL false and the international ones below
                // true; CopyJsonToItem splits SHIPSERV by this flag again. A missing additional
                // cost becomes 0.
                foreach (ShippingServiceOptionsType ssot in item.ShippingDetails.ShippingServiceOptions)
                {
                    ShippingService ifp = new ShippingService();
                    ifp.EBAYDESC = ssot.ShippingService;
                    ifp.INTERNATIONAL = false;
                    ifp.SHIPCOST = Convert.ToDecimal(ssot.ShippingServiceCost.Value);
                    if (ssot.ShippingServiceAdditionalCost != null)
                    {
                        ifp.SHIPADDCOST = Convert.ToDecimal(ssot.ShippingServiceAdditionalCost.Value);
                    } else
                    {
                        ifp.SHIPADDCOST = 0m;
                    }
                    ifp.PRIORITY = ssot.ShippingServicePriority;
                    ifp.DESCRIPTION = "";
                    ifp.SHRANGE = "";
                    auction.SHIPSERV.Add(ifp);
                }
                foreach (InternationalShippingServiceOptionsType isso in item.ShippingDetails.InternationalShippingServiceOption)
                {
                    ShippingService ifp = new ShippingService();
                    ifp.EBAYDESC = isso.ShippingService;
                    ifp.INTERNATIONAL = true;
                    ifp.SHIPCOST = Convert.ToDecimal(isso.ShippingServiceCost.Value);
                    // As for the domestic options, a missing additional cost is 0.
                    ifp.SHIPADDCOST = isso.ShippingServiceAdditionalCost != null ? Convert.ToDecimal(isso.ShippingServiceAdditionalCost.Value) : 0m;
                    ifp.PRIORITY = isso.ShippingServicePriority;
                    ifp.DESCRIPTION = "";
                    ifp.SHRANGE = "";
                    auction.SHIPSERV.Add(ifp);
                }
                // PICTATTRIBUTE names the variation specific whose values carry pictures, for
                // example Color; CopyJsonToItem uses it to rebuild the picture sets.
                if (item.Variations != null && item.Variations.Pictures.Count > 0)
                {
                    auction.PICTATTRIBUTE = item.Variations.Pictures[0].VariationSpecificName;
                }
                else
                    auction.PICTATTRIBUTE = "";
                

                // The business policy profiles are copied only when the listing has seller
                // profiles.
                if (item.SellerProfiles != null)
                {
                    auction.SHIPPPROFILEID = item.SellerProfiles.SellerShippingProfile.ShippingProfileID;
                    auction.SHIPPPROFILENAME = item.SellerProfiles.SellerShippingProfile.ShippingProfileName;
                    auction.RETPROFILEID = item.SellerProfiles.SellerReturnProfile.ReturnProfileID;
                    auction.RETPROFILENAME = item.SellerProfiles.SellerReturnProfile.ReturnProfileName;
                    auction.PAYPROFILEID = item.SellerProfiles.SellerPaymentProfile.PaymentProfileID;
                    auction.PAYPROFILENAME = item.SellerProfiles.SellerPaymentProfile.PaymentProfileName;
                }



                s = JsonConvert.SerializeObject(auction);

                // LogResponse is set to true just before it is tested, so every call that gets
                // this far writes the JSON to a file in a subfolder of the user's Personal folder.
                LogResponse = true;
                string sLogResponse = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Dalnetia II\\";
                if (this.LogResponse)
                {
                    // The file name holds the current short date and time with dots, colons and
                    // slashes replaced by _. Two calls in the same minute get the same name, and
                    // WriteAllText lets the later file replace the earlier one.
                    string s_filename = "GetItemDetails_" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString() + "" + "";
                    s_filename = s_filename.Replace('.', '_').Replace(':', '_').Replace('/', '_') + ".json";

                    System.IO.File.WriteAllText(sLogResponse + s_filename, s);
                }
                return s;

            }
        }

        /// <summary>
        /// Maps the auction object onto the shared item field, which the caller has to replace with
        /// a new ItemType first. It also changes the auction itself: AUCVARDATA gains the option
        /// sets found in the positions, and each variation position is reset.
        /// </summary>
        private void CopyJsonToItem(MelvetorEbayAuction auction)
        {
            // The Variations containers exist only when the auction has positions; the variation
            // loop below adds to them and runs only when there are positions.
            if (auction.VARIATIONS.Count > 0)
            {
                item.Variations = new VariationsType();
                item.Variations.Variation = new VariationTypeCollection();
                item.Variations.Pictures = new PicturesTypeCollection();
                item.Variations.VariationSpecificsSet = new NameValueListTypeCollection();
            }
            item.PictureDetails = new PictureDetailsType();
            item.PictureDetails.PhotoDisplay = PhotoDisplayCodeType.None;
            item.PictureDetails.PictureURL = new StringCollection();
           
            // Only web URLs go into PictureURL here; local paths are left for the caller to put
            // into PictureFileList.
            foreach (Picture p in auction.GALLERYURL)
            {
                if (p.Filename.Substring(0, 4) == "http")
                {
                    item.PictureDetails.PictureURL.Add(p.Filename);
                }
            }
            // This listing type is replaced further down by the one parsed from LISTTYPE.
            item.ListingType = ListingTypeCodeType.FixedPriceItem;
            
            
            
            item.ItemID = auction.ITEMID;
            item.Title = auction.TITLE;
            item.SubTitle = auction.SUBTITLE;
            item.SKU = auction.SKU;
            item.Description = auction.DESCRIPTION;

            item.StartPrice = new AmountType();
            // CURRENCY has to be an exact CurrencyCodeType name such as EUR; otherwise Enum.Parse
            // throws, and the exception reaches the catch of the calling method.
            item.StartPrice.currencyID = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);
            // A start price of 0 falls back to the Buy It Now price, so STARTPRICE 0 and
            // BUYITPRICE 19.99 send 19.99 as StartPrice. Prices are converted from decimal to
            // double for the SDK.
            if (auction.STARTPRICE == 0.0m)
            {
                item.StartPrice.Value = Convert.ToDouble(auction.BUYITPRICE);
            }
            else
                item.StartPrice.Value = Convert.ToDouble(auction.STARTPRICE);
            item.BuyItNowPrice = new AmountType();
            item.BuyItNowPrice.currencyID = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);
            
            item.BuyItNowPrice.Value = Convert.ToDouble(auction.BUYITPRICE);
            item.Quantity = auction.QUANTITY;
            item.ApplicationData = "Dalnetia Warenwirtschaft";
            if (auction.DURATION == 999) // 999 steht für GTC weil die API nur 10,20,30 Tage anbietet
            {
                item.ListingDuration = "GTC";
            }
            else
            {
                // Any other value is appended to Days_ as the decimal prints: 7 gives Days_7,
                // while 7.0 would give Days_7.0.
                item.ListingDuration = "Days_" + auction.DURATION.ToString();
            }
            item.Location = auction.LOCATION;
            //Postleitzahl
            item.PostalCode = auction.PLZ;
            item.PrimaryCategory = new CategoryType();
            item.PrimaryCategory.CategoryID = auction.PRIMCATEGORYID.ToString();
            item.SecondaryCategory = new CategoryType();


            // When CheckSecCateg does not accept the secondary category, its ID is sent as 0.
            if (auction.CheckSecCateg())
            {
                item.SecondaryCategory.CategoryID = auction.SECCATEGORYID.ToString();
            }
            else
            {
                item.SecondaryCategory.CategoryID = "0";
            }
                
            item.Country = (CountryCodeType)Enum.Parse(typeof(CountryCodeType), auction.COUNTRY);
           
            item.Currency = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);
           
            // A payment profile ID above 0 switches the listing to business policies. This block
            // has to come before the shipping profile block below: it creates a new
            // SellerProfilesType, which in the reverse order would drop the shipping profile.
            if (auction.PAYPROFILEID > 0)
            {
                item.SellerProfiles = new SellerProfilesType
                {
                    SellerPaymentProfile = new SellerPaymentProfileType()
                    {
                        PaymentProfileID = auction.PAYPROFILEID
                    },
                    // The return profile goes with the payment profile.
                    SellerReturnProfile = new SellerReturnProfileType()
                    {
                        ReturnProfileID = auction.RETPROFILEID
                    }
                };
            }
            item.PaymentMethods = new BuyerPaymentMethodCodeTypeCollection();
            foreach(PayingService ps in auction.PAYSERV)
            {
                // A name not covered by the switch keeps the enum's zero value, which is still
                // added, so the list gets one entry per PAYSERV entry.
                BuyerPaymentMethodCodeType bpmct = 0;
                switch (ps.PaymentMethod)
                {
                    case "PayPal":
                        bpmct = BuyerPaymentMethodCodeType.PayPal;
                        break;
                    case "COD":
                        bpmct = BuyerPaymentMethodCodeType.COD;
                        break;
                    case "MoneyXferAcceptedInCheckout":
                        bpmct = BuyerPaymentMethodCodeType.MoneyXferAcceptedInCheckout;
                        break;
                    case "CreditCard":
                        bpmct = BuyerPaymentMethodCodeType.CreditCard;
                        break;
                    case "CashOnPickup":
                            bpmct = BuyerPaymentMethodCodeType.CashOnPickup;
                        break;
                }
                item.PaymentMethods.Add(bpmct);
            }
            //Nicht benötigt und auch nicht mehr ersetzbar vom Server
            item.PayPalEmailAddress = auction.PAYPALEMAIL;
            // The refund fields are constant; the accept, within and shipping-cost fields come
            // from the auction, as GetItemDetails reads them back.
            item.ReturnPolicy = new ReturnPolicyType();
            item.ReturnPolicy.Description = "ReturnPolicy";
            item.ReturnPolicy.Refund = "MoneyBack";
            item.ReturnPolicy.RefundOption = "Geld Rückgabe";

            //Achtung ReturnsAccepted odet Ebay bzw. SOap Ebay tags stimmen nicht ueberein.
            item.ReturnPolicy.ReturnsAcceptedOption = auction.RETACCOPT;
            item.ReturnPolicy.ReturnsAccepted = auction.RETACC;
            item.ReturnPolicy.ReturnsWithin = auction.RETWIT;
            item.ReturnPolicy.ReturnsWithinOption = auction.RETWITOPT;
            item.ReturnPolicy.ShippingCostPaidByOption = auction.SHCOSTOPT;
            item.ReturnPolicy.ShippingCostPaidBy = auction.SHCOST;
            item.ShippingDetails = new ShippingDetailsType();
            item.ShippingDetails.ShippingServiceOptions = new ShippingServiceOptionsTypeCollection();
            item.ShippingDetails.InternationalShippingServiceOption = new InternationalShippingServiceOptionsTypeCollection();
            if (auction.SHIPPPROFILEID > 0)
            {
                // The payment and return profiles set above stay.
                item.SellerProfiles = item.SellerProfiles ?? new SellerProfilesType();
                item.SellerProfiles.SellerShippingProfile = new SellerShippingProfileType
                {
                    ShippingProfileID = auction.SHIPPPROFILEID,
                };
            }
            // Domestic services: the additional cost is always sent, 0 included, and every service
            // gets ShippingTimeMin 1 and ShippingTimeMax 2.
            foreach (ShippingService ss in auction.SHIPSERV.Where(s => s.INTERNATIONAL == false))
            {
                ShippingServiceOptionsType ssot = new ShippingServiceOptionsType();
                ssot.ShippingService = ss.EBAYDESC;
                ssot.FreeShipping = ss.FREE;
                ssot.ShippingServiceCost = new AmountType();
                ssot.ShippingServiceCost.currencyID = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);
                ssot.ShippingServiceCost.Value = Convert.ToDouble(ss.SHIPCOST);
                ssot.ShippingServiceAdditionalCost = new AmountType();
                ssot.ShippingServiceAdditionalCost.currencyID = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);

                ssot.ShippingServiceAdditionalCost.Value = Convert.ToDouble(ss.SHIPADDCOST);
                ssot.ShippingServicePriority = ss.PRIORITY;
                ssot.ExpeditedService = ss.EXPEDITED;
                ssot.ShippingTimeMin = 1;
                ssot.ShippingTimeMax = 2;
                item.ShippingDetails.ShippingServiceOptions.Add(ssot);
            }
          
            item.ShipToLocations = new StringCollection();


            // Splits the comma list built by GetItemList or GetItemDetails: DE,AT gives DE and AT.
            // An empty SHIPTOLOC gives one empty entry, and a null one throws.
            foreach (string s in auction.SHIPTOLOC.Split(','))
            {
                item.ShipToLocations.Add(s);
            }
            // Each international service ships to the one region given in its SHRANGE.
            foreach (ShippingService isso in auction.SHIPSERV.Where(s => s.INTERNATIONAL == true))
            {
                InternationalShippingServiceOptionsType issot = new InternationalShippingServiceOptionsType();
                issot.ShippingService = isso.EBAYDESC;
                issot.ShippingServiceCost = new AmountType();
                issot.ShippingServiceCost.currencyID = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);
                issot.ShippingServiceCost.Value = Convert.ToDouble(isso.SHIPCOST);
                issot.ShippingServiceAdditionalCost = new AmountType();
                issot.ShippingServiceAdditionalCost.currencyID = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);
                issot.ShippingServiceAdditionalCost.Value = Convert.ToDouble(isso.SHIPADDCOST);
                issot.ShippingServicePriority = isso.PRIORITY;
                issot.ShipToLocation = new StringCollection();
                issot.ShipToLocation.Add( isso.SHRANGE);
                item.ShippingDetails.InternationalShippingServiceOption.Add(issot);
            }
            item.ShippingDetails.ShippingType = ShippingTypeCodeType.Flat;
            item.DispatchTimeMax = 1;
            // condition neu
            item.ConditionID = (int)auction.CONDITIONID;
            item.ConditionDisplayName = auction.CONDDESC;

            // LISTTYPE has to be an exact ListingTypeCodeType name, or Enum.Parse throws.
            item.ListingType = (ListingTypeCodeType)Enum.Parse(typeof(ListingTypeCodeType), auction.LISTTYPE);
            
            item.ProductListingDetails = new ProductListingDetailsType();
            item.ProductListingDetails.EAN = auction.EAN;

            // VAT is always sent and flagged as specified, so a VAT of 0 goes out as 0 instead of
            // being left out.
            item.VATDetails = new VATDetailsType();
            item.VATDetails.VATPercent = auction.VAT;
            item.VATDetails.VATPercentSpecified = true;

            
             // initialize attribute
            PicturesType picture = new PicturesType();
            // A single PicturesType collects the picture sets of all positions and is attached to
            // item.Variations after the loop.
            picture.VariationSpecificName = auction.PICTATTRIBUTE;
            picture.VariationSpecificPictureSet = new VariationSpecificPictureSetTypeCollection();



            // Each position becomes one variation with its specifics, price, quantity, SKU and
            // EAN. The SKU is read through ToString, so a null SKU throws.
            foreach (MelvetorEbayAuctionPos pos in auction.VARIATIONS)
            {
                VariationType variation = new VariationType();
                

                NameValueListTypeCollection Specifics = new NameValueListTypeCollection();
                foreach (VarAttribute att in pos.ATTRIBUTES)
                {
                    NameValueListType Specific = new NameValueListType();
                    Specific.Name = att.Attribute;
                    StringCollection SpecVal = new StringCollection();
                    string[] SpecVals = { att.Option };
                    SpecVal.AddRange(SpecVals);
                    Specific.Value = SpecVal;
                    Specifics.Add(Specific);


                }
                variation.VariationSpecifics = Specifics;
                //Preisüberschrift für Variationen in ebay - hier kann der Basispreis überschrieben werden.
                AmountType StartPrice = new AmountType();
                StartPrice.Value = (double)pos.PRICE;
                StartPrice.currencyID = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), auction.CURRENCY);
                variation.StartPrice = StartPrice;
                variation.Quantity = (int)pos.QUANTITY;
                variation.SKU = pos.SKU.ToString();
                variation.VariationProductListingDetails = new VariationProductListingDetailsType();
                variation.VariationProductListingDetails.EAN = pos.EAN;
                item.Variations.Variation.Add(variation);
                
                foreach (VarAttribute att in pos.ATTRIBUTES)
                {
                    // Only the attribute named by PICTATTRIBUTE carries pictures, and a PICTURE of
                    // fewer than four characters is skipped. Local paths are uploaded here one by
                    // one, while the listing request is still being built.
                    if (att.Attribute == auction.PICTATTRIBUTE)
                    {
                        VariationSpecificPictureSetType pictures = new VariationSpecificPictureSetType();
                        pictures.VariationSpecificValue = att.Option;
                        StringCollection pics = new StringCollection();
                        
                        if (pos.PICTURE.Length > 3)
                        {
                            if (pos.PICTURE.Substring(0, 4) != "http")
                            {
                                // A picture that could not be uploaded is left out.
                                string url = uploadPicture(pos.PICTURE, apiContext);
                                if (url != "") pics.Add(url);
                            }
                            else
                            {
                                pics.Add(pos.PICTURE);
                            }
                            pictures.PictureURL = pics;
                            if (pics.Count > 0) picture.VariationSpecificPictureSet.Add(pictures);
                        }


                        
                    }
                    MelvetorVarData varsection;

                    // AUCVARDATA gathers the distinct options per attribute across all positions:
                    // positions Red/M and Blue/M give Color with Red and Blue, and Size with M.
                    // New options are appended, so options already in the auction's AUCVARDATA are
                    // kept.
                    varsection = auction.AUCVARDATA.Find(x => x.ATTRIBUTE == att.Attribute);
                    if (varsection == null)
                    {
                        varsection = new MelvetorVarData();
                        varsection.ATTRIBUTE = att.Attribute;
                        varsection.OPTIONSET = new List<string> { att.Option };
                        auction.AUCVARDATA.Add(varsection);

                    }
                    else
                    {
                        if (varsection.OPTIONSET.Find(x => x == att.Option) == null)
                            varsection.OPTIONSET.Add(att.Option);
                    }
                    

                }
                // Each position on the auction object is updated after mapping: AUCTIONSTATE is
                // set, and ADDITEMUUID and STATUS are cleared.
                pos.AUCTIONSTATE = 5;
                pos.ADDITEMUUID = null;
                pos.STATUS = "";

            }
            // Pictures exists only when Variations was created, so without positions the picture
            // set is not attached.
            if (item.Variations != null)
                if (item.Variations.Pictures != null)
                    item.Variations.Pictures.Add(picture);
            
            //AUCVARDATA loop Attributes
            foreach (MelvetorVarData vardat in auction.AUCVARDATA)
            {                
                // Each attribute becomes one VariationSpecificsSet entry that lists all its
                // options. item.Variations is used here without a check, so AUCVARDATA has to be
                // empty for an auction without positions.
                NameValueListType nvt = new NameValueListType();
                nvt.Name = vardat.ATTRIBUTE;
                StringCollection sc = new StringCollection();
                foreach (string opt in vardat.OPTIONSET)
                {
                    sc.Add(opt);
                }                
                nvt.Value = sc;
                item.Variations.VariationSpecificsSet.Add(nvt);
            }

            // ItemSpecifics is always replaced. Values are split on ; to reverse the join in
            // GetItemDetails, so Cotton;Polyester gives two values.
            item.ItemSpecifics = new NameValueListTypeCollection();
            if (auction.ITEMSPECIFICS != null)
            {
                foreach (ItemSpecifics its in auction.ITEMSPECIFICS)
                {
                    NameValueListType nvt = new NameValueListType();
                    nvt.Name = its.Name;
                    nvt.Value = new StringCollection();
                    foreach(string values in its.Value.Split(';'))
                    {
                        nvt.Value.Add(values);
                    }
                    item.ItemSpecifics.Add(nvt);
                }
            }

        }

        /// <summary>
        /// Builds the JSON reply of ReviseItem and AddFixedPriceItem by fetching the listing again
        /// for the ItemID in the shared item field; the local variable item hides that field, so
        /// this.item is needed to reach it. The reply holds success, itemid, pictures, variants,
        /// varpictures, quantity, dates and times, itemurl, timestamp, timeleft, the profiles when
        /// present, and paypalemail.
        /// </summary>
        private string GetAuctionResult(string timestamp)
        {
            string sresult = string.Empty;

            GetItemCall Ecall = new GetItemCall(apiContext);
            Ecall.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);
            ItemType item = Ecall.GetItem(this.item.ItemID);

            sresult = "{\"success\":\"true\",\"itemid\":\"" + item.ItemID + "\",\"pictures\":[";

            int i = 0;
            if ((item.PictureDetails != null) && (item.PictureDetails.PictureURL != null))
            {
                for (i = 0; i < item.PictureDetails.PictureURL.Count; i++)
                {
                    string s = item.PictureDetails.PictureURL[i];
                    lw.Message("BildUrl:" + s);
                    // Commas are placed by index: with three URLs the first two get a comma after
                    // them and the last none.
                    sresult = sresult + "{\"filename\":\"" + s + "\"}" + (i < item.PictureDetails.PictureURL.Count - 1 ? "," : "");
                }
                
            }
            sresult = sresult + "],";
            sresult = sresult + "\"variants\":[";
            if (item.Variations != null)
            { 
                foreach (VariationType var in item.Variations.Variation)
                {
                    sresult = sresult + "{\"quantity\":\"" + var.Quantity.ToString() + "\",";
                    sresult = sresult + "\"sku\":\"" + var.SKU + "\",";
                    // The price is printed in the current culture and its comma replaced by a dot,
                    // so 12,5 becomes 12.5 and reads the same in any culture.
                    sresult = sresult + "\"price\":\"" + Convert.ToString(var.StartPrice.Value).Replace(',', '.') + "\",";
                    sresult = sresult + "\"ean\":\"" + var.VariationProductListingDetails?.EAN.Trim() + "\",";
                    sresult = sresult + "\"attributes\":[";
                    foreach (NameValueListType nvt in var.VariationSpecifics)
                    {
                        sresult = sresult + "{\"attribute\":\"" + nvt.Name + "\",";
                        sresult = sresult + "\"option\":\"" + nvt.Value[0] + "\"}" + ((var.VariationSpecifics.IndexOf(nvt) == var.VariationSpecifics.Count - 1) ? "" : ",");
                    }
                    sresult = sresult + "]}" + ((item.Variations.Variation.IndexOf(var) == item.Variations.Variation.Count - 1) ? "" : ",");


                }
            }
            sresult = sresult + "],";

            sresult = sresult + "\"varpictures\":[";
            if (item.Variations != null)
            {
                foreach (PicturesType var in item.Variations.Pictures)
                {
                    foreach (VariationSpecificPictureSetType vs in var.VariationSpecificPictureSet)
                    {
                        // Only the first URL of each picture set is reported.
                        sresult = sresult + "{\"value\":\"" + vs.VariationSpecificValue + "\",\"filename\":\"" + vs.PictureURL[0] + "\"}" + ((var.VariationSpecificPictureSet.IndexOf(vs) == var.VariationSpecificPictureSet.Count - 1) ? "" : ",");
                    }
                }
            }
            sresult = sresult + "],";
            // Dates use the short date pattern, and times the hh:mm:ss form of TimeOfDay.
            sresult = sresult + "\"quantity\":\"" + item.Quantity.ToString() + "\",\"startdate\":\"" + item.ListingDetails.StartTime.Date.ToShortDateString() +
                "\",\"starttime\":\"" + item.ListingDetails.StartTime.TimeOfDay.ToString() +
                "\",\"enddate\":\"" + item.ListingDetails.EndTime.Date.ToShortDateString() + "\",\"endtime\":\"" + item.ListingDetails.EndTime.TimeOfDay.ToString() + "\",\"itemurl\":\"" +
                item.ListingDetails.ViewItemURL + "\",\"timestamp\":\"" + timestamp + "\",\"timeleft\":\"" + item.TimeLeft + "\",";
            // The profile keys are written only for listings with seller profiles; all three
            // profiles are then read.
            if (item.SellerProfiles != null)
            {
                sresult = sresult + "\"shippprofileid\":\"" + item.SellerProfiles.SellerShippingProfile.ShippingProfileID.ToString() + "\",";
                sresult = sresult + "\"shippprofilename\":\"" + item.SellerProfiles.SellerShippingProfile.ShippingProfileName + "\",";
                sresult = sresult + "\"retprofileid\":\"" + item.SellerProfiles.SellerReturnProfile.ReturnProfileID.ToString() + "\",";
                sresult = sresult + "\"retprofilename\":\"" + item.SellerProfiles.SellerReturnProfile.ReturnProfileName + "\",";
                sresult = sresult + "\"payprofileid\":\"" + item.SellerProfiles.SellerPaymentProfile.PaymentProfileID.ToString() + "\",";
                sresult = sresult + "\"payprofilename\":\"" + item.SellerProfiles.SellerPaymentProfile.PaymentProfileName + "\",";
            }
            sresult = sresult + "\"paypalemail\":\"" + item.PayPalEmailAddress + "\"}";
            
            return sresult;
        }
        #endregion
        public string GetUserProfiles()
        {
            // Loads the developer credentials, with RuName as redirect URI, into the OAuth client
            // for production; Sandbox is not consulted here.
            CredentialUtil.Load(new List<CredPairs>() 
            {
                {new CredPairs{ key=Constants.DEV_ID, value = DEVID } },
                {new CredPairs{ key=Constants.APP_ID, value = AppID } },                
                {new CredPairs{ key=Constants.CERT_ID, value = CertID } },
                {new CredPairs{ key=Constants.REDIRECT_URI, value = RuName } }
            }, OAuthEnvironment.PRODUCTION);

            // Get access token using user refresh token
            string userAccessToken = GetAccessToken(OAuthEnvironment.PRODUCTION);
            // The three policy responses are concatenated into one JSON array of the form
            // profiles: fulfillment, payment, return. Each body is inserted as received, so an
            // error body lands in the array in the same way.
            string json = "{\"profiles\":[";
            Command = "fulfillment_policy?marketplace_id=EBAY_DE";
            // RestApiUrl has to end where the policy path begins, because Command is appended to
            // it directly.
            RestClient client = new RestClient(RestApiUrl+Command);
            RestRequest request = new RestRequest(Method.GET);
            request.AddHeader("authorization", "Bearer "+userAccessToken);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("content-type", "application/json");
            // An empty JSON body parameter is attached to each of these GET requests.
            request.AddParameter("application/json", "", ParameterType.RequestBody);

            // The status code is not checked; the content is used whatever the HTTP result.
            IRestResponse response = client.Execute(request);

            json = json + response.Content + ",";

            Command = "payment_policy?marketplace_id=EBAY_DE";
            client = new RestClient(RestApiUrl + Command);
            request = new RestRequest(Method.GET);
            request.AddHeader("authorization", "Bearer " + userAccessToken);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("content-type", "application/json");
            request.AddParameter("application/json", "", ParameterType.RequestBody);

            response = client.Execute(request);

            json = json + response.Content + ",";

            Command = "return_policy?marketplace_id=EBAY_DE";
            client = new RestClient(RestApiUrl + Command);
            request = new RestRequest(Method.GET);
            request.AddHeader("authorization", "Bearer " + userAccessToken);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("content-type", "application/json");
            request.AddParameter("application/json", "", ParameterType.RequestBody);

            response = client.Execute(request);

            json = json + response.Content + "]}";


            return json;
        }

        /// <summary>
        /// Runs the whole interactive authorization-code flow on every call: browser sign-in, code
        /// exchange, then a refresh request with userScopes. The access token from that last step
        /// is returned, and nothing is cached between calls.
        /// </summary>
        private string GetAccessToken(OAuthEnvironment environment)
        {
            // Generate authorization URL with desired scopes
            string authorizationUrl = oAuth2Api.GenerateUserAuthorizationUrl(environment, userScopes, null);
            // Go to authorization URL and authenticate with your credentials to get the authorization code
            string authorizationCode = GetAuthorizationCode(authorizationUrl);
            // Exchange authorization code for user access token and refresh token
            OAuthResponse oAuthResponse = oAuth2Api.ExchangeCodeForAccessToken(environment, authorizationCode);
            // The access token from the code exchange is not used; a new one is requested with the
            // refresh token.
            string userRefreshToken = oAuthResponse.RefreshToken.Token;
            
            // Get user access token using user refresh token
            oAuthResponse = oAuth2Api.GetAccessToken(environment, userRefreshToken, userScopes);
            return oAuthResponse.AccessToken.Token;
        }

        private string GetAuthorizationCode(string authorizationUrl)
        {
            // Opens a Chrome window in which a person has to sign in; the method blocks until that
            // has happened.
            IWebDriver driver = new ChromeDriver();
            // The browser is quit also when the sign-in or consent page is not as expected.
            try
            {
                driver.Navigate().GoToUrl(authorizationUrl);
                // Wait until page is loaded
                driver.FindElement(By.Id("userid"));
                // The FindElement before this pause makes the method fail if the sign-in form
                // never appears; the pause gives the page time to settle.
                Thread.Sleep(2000);
                // Wait until the user has signed in

                try
                {
                     // Polls every two seconds. The loop ends only when FindElement throws because
                     // the userid field is gone, which is taken to mean that the user has signed
                     // in; since the catch is empty, any other exception ends it in the same way.
                     while (true)
                {
                    driver.FindElement(By.Id("userid"));
                    Thread.Sleep(2000);
                }
               
                }
                catch
                {

                }

                string url = driver.Url;

                // Optional: If the consent had not been given before hand you will need to use this button to grant before the url with the included code will appear
                if (url.Contains("/consents"))
                {
                    driver.FindElement(By.Id("submit")).Click();

                    // Wait until page is loaded
                    Thread.Sleep(2000);
                    url = driver.Url;
                }

                // Takes the code query parameter: a URL ending in ?code=abc&expires_in=299 gives
                // abc. Without a question mark, IndexOf gives -1 and Substring(0) passes the whole
                // URL on, and a missing code parameter makes the method return null.
                int codestart = url.IndexOf('?');
                string queryString = codestart < url.Length - 1 ? url.Substring(codestart + 1) : string.Empty;
                string authCode = HttpUtility.ParseQueryString(queryString).Get("code");
                return authCode;
            }
            finally
            {
                driver.Quit();
            }
        }
        /// <summary>
        /// Sends the text through code page 850: the UTF-8 bytes are converted to 850 and decoded
        /// again, so characters that 850 lacks come back as replacement characters, while umlauts
        /// such as ä are kept.
        /// </summary>
        public string to850(string inString)
        {
            System.Text.Encoding dst = System.Text.Encoding.GetEncoding(850);
            System.Text.Encoding src = System.Text.Encoding.UTF8;
            byte[] srcBytes = src.GetBytes(inString);
            byte[] dstBytes = System.Text.Encoding.Convert(src, dst, srcBytes);
            return dst.GetString(dstBytes);
        }

        /// <summary>
        /// Deletes any existing file at filePath first, so a failed download leaves no old copy
        /// behind. The result text of DownloadFile is returned unchanged.
        /// </summary>
        public string GetWebFile(string url, string filePath)
        {
            //Datei loeschen
            if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);

                        
            Dalnetia.HttpClient httpClient = new Dalnetia.HttpClient();
            string success = httpClient.DownloadFile(url, filePath);
            
            return success;
        }
    }
}
#endregion
