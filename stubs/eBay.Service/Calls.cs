// Replacement for the eBay .NET trading SDK (eBay.Service.Call): the call classes the eBay part uses, each with
// the request members it sets (see ApiCall in Sdk.cs for how a call is sent and read).
using System;
using System.Xml.Linq;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;
using eBay.Service.EPS;
using eBay.Service.Util;

namespace eBay.Service.Call
{
    public class GeteBayOfficialTimeCall : ApiCall<GeteBayOfficialTimeResponseType>
    {
        public GeteBayOfficialTimeCall(ApiContext context) : base(context) { }
        protected override void WriteRequest(XElement request) { }

        public DateTime GeteBayOfficialTime()
        {
            Execute();
            return ApiResponse.Timestamp;
        }
    }

    /// <summary>
    /// Only Execute is offered here, so the rules are read from ApiResponse.ApiAccessRule, whereas
    /// the SDK's call returns them through its own GetApiAccessRules method.
    /// </summary>
    public class GetApiAccessRulesCall : ApiCall<GetApiAccessRulesResponseType>
    {
        public GetApiAccessRulesCall(ApiContext context) : base(context) { }
        protected override void WriteRequest(XElement request) { }
    }

    public class GetSessionIDCall : ApiCall<GetSessionIDResponseType>
    {
        private string ruName;
        public GetSessionIDCall(ApiContext context) : base(context) { }
        protected override void WriteRequest(XElement request) => request.Add(new XElement(SdkXml.Ns + "RuName", ruName));

        public string GetSessionID(string ruName)
        {
            this.ruName = ruName;
            Execute();
            return ApiResponse.SessionID;
        }
    }

    public class FetchTokenCall : ApiCall<FetchTokenResponseType>
    {
        private string sessionID;
        public FetchTokenCall(ApiContext context) : base(context) { }
        protected override void WriteRequest(XElement request) => request.Add(new XElement(SdkXml.Ns + "SessionID", sessionID));

        public string FetchToken(string sessionID)
        {
            this.sessionID = sessionID;
            Execute();
            return ApiResponse.eBayAuthToken;
        }
    }

    public class GetOrdersCall : ApiCall<GetOrdersResponseType>
    {
        public GetOrdersCall(ApiContext context) : base(context) { }
        public DateTime ModTimeFrom { get; set; }
        public DateTime ModTimeTo { get; set; }
        public OrderStatusCodeType OrderStatus { get; set; }
        public TradingRoleCodeType OrderRole { get; set; }
        public PaginationType Pagination { get; set; }
        public bool HasMoreOrders => ApiResponse.HasMoreOrders;

        /// <summary>
        /// All four elements are always written, even when never set (then as DateTime.MinValue,
        /// Active and Buyer), where the SDK's call sends only what was set; only a null Pagination
        /// is left out.
        /// </summary>
        protected override void WriteRequest(XElement request)
        {
            request.Add(new XElement(SdkXml.Ns + "ModTimeFrom", ModTimeFrom.ToUniversalTime()), new XElement(SdkXml.Ns + "ModTimeTo", ModTimeTo.ToUniversalTime()),
                new XElement(SdkXml.Ns + "OrderRole", OrderRole), new XElement(SdkXml.Ns + "OrderStatus", OrderStatus));
            if (Pagination != null) request.Add(SdkXml.Element("Pagination", Pagination));
        }
    }

    public class AddMemberMessageRTQCall : ApiCall<AddMemberMessageRTQResponseType>
    {
        public AddMemberMessageRTQCall(ApiContext context) : base(context) { }
        public string ItemID { get; set; }
        public MemberMessageType MemberMessage { get; set; }

        protected override void WriteRequest(XElement request)
        {
            if (ItemID != null) request.Add(new XElement(SdkXml.Ns + "ItemID", ItemID));
            request.Add(SdkXml.Element("MemberMessage", MemberMessage));
        }
    }

    public class CompleteSaleCall : ApiCall<CompleteSaleResponseType>
    {
        public CompleteSaleCall(ApiContext context) : base(context) { }
        public string OrderID { get; set; }
        public bool Shipped { get; set; }
        public ShipmentType Shipment { get; set; }

        /// <summary>
        /// OrderID and Shipped are always written, Shipped as false when never set, where the SDK
        /// sends only what was set.
        /// </summary>
        protected override void WriteRequest(XElement request)
        {
            request.Add(new XElement(SdkXml.Ns + "OrderID", OrderID), new XElement(SdkXml.Ns + "Shipped", Shipped));
            if (Shipment != null) request.Add(SdkXml.Element("Shipment", Shipment));
        }
    }

    public class LeaveFeedbackCall : ApiCall<LeaveFeedbackResponseType>
    {
        public LeaveFeedbackCall(ApiContext context) : base(context) { }
        public string ItemID { get; set; }
        public string CommentText { get; set; }
        public CommentTypeCodeType CommentType { get; set; }
        public string TransactionID { get; set; }
        public string TargetUser { get; set; }

        /// <summary>
        /// A null item ID, comment, transaction ID or user is still written, as an empty element,
        /// where the SDK leaves null members out.
        /// </summary>
        protected override void WriteRequest(XElement request)
        {
            request.Add(new XElement(SdkXml.Ns + "ItemID", ItemID), new XElement(SdkXml.Ns + "CommentText", CommentText), new XElement(SdkXml.Ns + "CommentType", CommentType),
                new XElement(SdkXml.Ns + "TransactionID", TransactionID), new XElement(SdkXml.Ns + "TargetUser", TargetUser));
        }
    }

    public class EndItemCall : ApiCall<EndItemResponseType>
    {
        private string itemID;
        private EndReasonCodeType reason;
        public EndItemCall(ApiContext context) : base(context) { }
        protected override void WriteRequest(XElement request) => request.Add(new XElement(SdkXml.Ns + "ItemID", itemID), new XElement(SdkXml.Ns + "EndingReason", reason));

        public DateTime EndItem(string itemID, EndReasonCodeType reason)
        {
            this.itemID = itemID;
            this.reason = reason;
            Execute();
            return ApiResponse.EndTime;
        }
    }

    /// <summary>The item calls: the item with its deleted fields; the pictures of PictureFileList are uploaded first and become the item's picture list.</summary>
    public abstract class ItemCall<TResponse> : ApiCall<TResponse> where TResponse : AbstractResponseType
    {
        protected ItemType item;
        protected StringCollection deletedFields;
        protected ItemCall(ApiContext context) : base(context) { }
        public StringCollection PictureFileList { get; set; }

        protected override void WriteRequest(XElement request)
        {
            request.Add(SdkXml.Element("Item", item));
            foreach (var field in deletedFields ?? new StringCollection()) request.Add(new XElement(SdkXml.Ns + "DeletedField", field));
        }

        protected void Send(ItemType item, StringCollection deletedFields)
        {
            this.item = item;
            this.deletedFields = deletedFields;
            if (PictureFileList != null && PictureFileList.Count > 0)
            {
                if (item.PictureDetails == null) item.PictureDetails = new PictureDetailsType();
                item.PictureDetails.PictureURL = new StringCollection();
                var pictures = new eBayPictureService(ApiContext);
                foreach (var file in PictureFileList)
                    item.PictureDetails.PictureURL.Add(pictures.UpLoadSiteHostedPicture(new UploadSiteHostedPicturesRequestType(), file).SiteHostedPictureDetails.FullURL);
            }
            Execute();
        }
    }

    public class AddFixedPriceItemCall : ItemCall<AddFixedPriceItemResponseType>
    {
        public AddFixedPriceItemCall(ApiContext context) : base(context) { }

        public void AddFixedPriceItem(ItemType item)
        {
            Send(item, null);
            item.ItemID = ApiResponse.ItemID;
        }
    }

    public class ReviseFixedPriceItemCall : ItemCall<ReviseFixedPriceItemResponseType>
    {
        public ReviseFixedPriceItemCall(ApiContext context) : base(context) { }

        public void ReviseFixedPriceItem(ItemType item, StringCollection deletedFields)
        {
            Send(item, deletedFields);
        }
    }

    public class RelistFixedPriceItemCall : ItemCall<RelistFixedPriceItemResponseType>
    {
        public RelistFixedPriceItemCall(ApiContext context) : base(context) { }

        public string RelistFixedPriceItem(ItemType item, StringCollection deletedFields)
        {
            Send(item, deletedFields);
            return ApiResponse.ItemID;
        }
    }

    public class GetMemberMessagesCall : ApiCall<GetMemberMessagesResponseType>
    {
        public GetMemberMessagesCall(ApiContext context) : base(context) { }
        public DateTime StartCreationTime { get; set; }
        public DateTime EndCreationTime { get; set; }
        public MessageTypeCodeType MailMessageType { get; set; }
        public PaginationType Pagination { get; set; }

        /// <summary>
        /// As in GetOrdersCall, the message type and both times are always sent, as
        /// AskSellerQuestion and DateTime.MinValue when never set.
        /// </summary>
        protected override void WriteRequest(XElement request)
        {
            request.Add(new XElement(SdkXml.Ns + "MailMessageType", MailMessageType), new XElement(SdkXml.Ns + "StartCreationTime", StartCreationTime.ToUniversalTime()),
                new XElement(SdkXml.Ns + "EndCreationTime", EndCreationTime.ToUniversalTime()));
            if (Pagination != null) request.Add(SdkXml.Element("Pagination", Pagination));
        }
    }

    public class GetUserCall : ApiCall<GetUserResponseType>
    {
        public GetUserCall(ApiContext context) : base(context) { }
        public string UserID { get; set; }
        public string ItemID { get; set; }
        public UserType User => ApiResponse.User;

        /// <summary>
        /// A null UserID goes out as an empty UserID element, where the SDK leaves it out.
        /// </summary>
        protected override void WriteRequest(XElement request)
        {
            if (!string.IsNullOrEmpty(ItemID)) request.Add(new XElement(SdkXml.Ns + "ItemID", ItemID));
            request.Add(new XElement(SdkXml.Ns + "UserID", UserID));
        }
    }

    public class GetMyeBaySellingCall : ApiCall<GetMyeBaySellingResponseType>
    {
        public GetMyeBaySellingCall(ApiContext context) : base(context) { }
        public ItemListCustomizationType ActiveList { get; set; }
        public ItemListCustomizationType SoldList { get; set; }
        public ItemListCustomizationType UnsoldList { get; set; }

        protected override void WriteRequest(XElement request)
        {
            if (ActiveList != null) request.Add(SdkXml.Element("ActiveList", ActiveList));
            if (SoldList != null) request.Add(SdkXml.Element("SoldList", SoldList));
            if (UnsoldList != null) request.Add(SdkXml.Element("UnsoldList", UnsoldList));
        }
    }

    public class GetItemCall : ApiCall<GetItemResponseType>
    {
        private string itemID;
        public GetItemCall(ApiContext context) : base(context) { }
        public bool IncludeItemSpecifics { get; set; }
        protected override void WriteRequest(XElement request) => request.Add(new XElement(SdkXml.Ns + "ItemID", itemID), new XElement(SdkXml.Ns + "IncludeItemSpecifics", IncludeItemSpecifics));

        public ItemType GetItem(string itemID)
        {
            this.itemID = itemID;
            Execute();
            return ApiResponse.Item;
        }
    }

    public class GetCategoriesCall : ApiCall<GetCategoriesResponseType>
    {
        public GetCategoriesCall(ApiContext context) : base(context) { }
        public bool ViewAllNodes { get; set; }
        protected override void WriteRequest(XElement request) => request.Add(new XElement(SdkXml.Ns + "CategorySiteID", (int)ApiContext.Site), new XElement(SdkXml.Ns + "ViewAllNodes", ViewAllNodes));

        public CategoryTypeCollection GetCategories()
        {
            Execute();
            return ApiResponse.CategoryArray;
        }
    }
}
