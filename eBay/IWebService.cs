/*
 * Declares the COM contract of WebService. Credentials, server URLs and the sandbox choice are set
 * as properties; the request methods take plain strings and return strings. LastError,
 * SOAPResponse and the two elapsed-time counters are properties that callers read, and also set,
 * beside those calls.
 */
using System.Runtime.InteropServices;

namespace eBay
{
    /// <summary>
    /// COM interface of WebService; keep this GUID fixed and the member order as it is.
    /// </summary>
    [Guid("8C3D6E2F-1A4B-4E59-9D70-B2C5F8A13E64")]
    [ComVisible(true)]
    public interface IWebService
    {
        string eBayToken { get; set; }
        string APIServerUrl { get; set; }
        string EPSServerUrl { get; set; }
        string SessionID { get; set; }
        string RuName { get; set; }
        string AppID { get; set; }
        string CertID { get; set; }
        string DEVID { get; set; }
        bool Sandbox { get; set; }
        /// <summary>
        /// LastError, SOAPResponse and the elapsed times are writable through the interface as
        /// well, so a COM caller can clear them between calls.
        /// </summary>
        string LastError { get; set; }
        string SOAPResponse { get; set; }
        long RequestTimeElapsed { get; set; }
        long ParseTimeElapsed { get; set; }
        string RestApiUrl { get; set; }
        string Command { get; set; }
        bool LogResponse { get; set; }
        /// <summary>
        /// CreateService is the only method that returns bool; every other method returns a string.
        /// </summary>
        bool CreateService();
        string GetBayTime();
        string GetAPIAccessRules();
        string GetSessionID();
        string getAuthToken();
        string GetSignInURL();
        string URLDecode(string Url);
        string parseDate(string date);
        /// <summary>
        /// PageNumber defaults to 1, so a COM caller that leaves it out asks for the first page.
        /// </summary>
        string GetOrders(string DateFrom, string DateTo, int PageNumber = 1);
        /// <summary>
        /// ItemID, SendCopy and Public are optional, defaulting to an empty string and false.
        /// </summary>
        string AddMemberMessageRTQ(string UserID, string MessageID, string Body, string ItemID = "", bool SendCopy = false, bool Public = false);
        string ConfirmShipping(string OrderID, string ShippedTime, string TrackingID, string CarrierName);
        string LeaveFeedback(string UserID, string ItemID, string TransactionID, string FeedBack, string Comment);
        string EndItem(string json);
        string RelistItem(string json);
        string ReviseItem(string json);
        string GetMemberMessage(string DateFrom, string DateTo);
        string GetUser(string UserId, string ItemId);
        string GetItemList();
        string AddFixedPriceItem(string sJson);
        string UpdateQuantity(string sJson);
        string GetCategories();
        string ParseTemplate(string templ, string sJson);
        string GetItemDetails(string sJson);
        string GetUserProfiles();
        string to850(string inString);
        string GetWebFile(string url, string filePath);
    }

    /// <summary>
    /// COM event interface of WebService; the class raises no events.
    /// </summary>
    [Guid("4F7A9B1C-2D3E-4A5B-8C6D-E7F801A2B3C4")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebService_Events
    {
    }
}
