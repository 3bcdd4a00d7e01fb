// Replacement for the eBay .NET trading SDK (eBay.Service.Core.Soap), which no registry serves: the data types,
// collections and enums that the eBay part uses, as XmlSerializer classes in the eBay XML schema's shape
// (namespace urn:ebay:apis:eBLBaseComponents). A value-type member set by the caller is sent (its ...Specified
// flag is set), one never set is left out, as the SDK does.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Service.Core.Soap
{
    /// <summary>
    /// Only two sites exist here, where the SDK's enum has every eBay site; the numbers are what
    /// (int)Site gives, so they are the IDs sent in X-EBAY-API-SITEID and CategorySiteID.
    /// </summary>
    public enum SiteCodeType { US = 0, Germany = 77 }
    /// <summary>
    /// These enums hold only some of the values in eBay's schema, and CustomCode, which eBay's
    /// enums carry, is absent from most; XmlSerializer throws InvalidOperationException when a
    /// reply carries a value with no member here, where the SDK's enums read it.
    /// </summary>
    public enum AckCodeType { Success, Failure, Warning, PartialFailure }
    public enum SeverityCodeType { Error, Warning }
    public enum DetailLevelCodeType { ReturnAll, ItemReturnDescription, ReturnHeaders, ReturnMessages, ReturnSummary }
    public enum OrderStatusCodeType { Active, Inactive, Completed, Cancelled, Shipped, All }
    public enum TradingRoleCodeType { Buyer, Seller }
    public enum CompleteStatusCodeType { Incomplete, Complete, Pending }
    public enum PaymentStatusCodeType { NoPaymentFailure, BuyerECheckBounced, BuyerCreditCardFailed, PaymentInProcess }
    public enum BuyerPaymentMethodCodeType { None, MOCC, AmEx, PaymentSeeDescription, CCAccepted, PersonalCheck, COD, VisaMC, PaisaPayAccepted, Other, PayPal, Discover, CashOnPickup, MoneyXferAccepted, MoneyXferAcceptedInCheckout, OtherOnlinePayments, Escrow, PrePayDelivery, CODPrePayDelivery, PostalTransfer, CustomCode, LoanCheck, CashInPerson, ELV, PaisaPayEscrow, PaisaPayEscrowEMI, IntegratedMerchantCreditCard, Moneybookers, Paymate, ProPay, PayOnPickup, Diners, StandardPayment, DirectDebit, CreditCard }
    /// <summary>Every ISO 3166-1 country code (alpha-2).</summary>
    public enum CountryCodeType
    {
        AD, AE, AF, AG, AI, AL, AM, AO, AQ, AR, AS, AT, AU, AW, AX, AZ, BA, BB, BD, BE, BF, BG, BH, BI, BJ, BL, BM,
        BN, BO, BQ, BR, BS, BT, BV, BW, BY, BZ, CA, CC, CD, CF, CG, CH, CI, CK, CL, CM, CN, CO, CR, CU, CV, CW, CX,
        CY, CZ, DE, DJ, DK, DM, DO, DZ, EC, EE, EG, EH, ER, ES, ET, FI, FJ, FK, FM, FO, FR, GA, GB, GD, GE, GF, GG,
        GH, GI, GL, GM, GN, GP, GQ, GR, GS, GT, GU, GW, GY, HK, HM, HN, HR, HT, HU, ID, IE, IL, IM, IN, IO, IQ, IR,
        IS, IT, JE, JM, JO, JP, KE, KG, KH, KI, KM, KN, KP, KR, KW, KY, KZ, LA, LB, LC, LI, LK, LR, LS, LT, LU, LV,
        LY, MA, MC, MD, ME, MF, MG, MH, MK, ML, MM, MN, MO, MP, MQ, MR, MS, MT, MU, MV, MW, MX, MY, MZ, NA, NC, NE,
        NF, NG, NI, NL, NO, NP, NR, NU, NZ, OM, PA, PE, PF, PG, PH, PK, PL, PM, PN, PR, PS, PT, PW, PY, QA, RE, RO,
        RS, RU, RW, SA, SB, SC, SD, SE, SG, SH, SI, SJ, SK, SL, SM, SN, SO, SR, SS, ST, SV, SX, SY, SZ, TC, TD, TF,
        TG, TH, TJ, TK, TL, TM, TN, TO, TR, TT, TV, TW, TZ, UA, UG, UM, US, UY, UZ, VA, VC, VE, VG, VI, VN, VU, WF,
        WS, YE, YT, ZA, ZM, ZW
    }
    /// <summary>Every ISO 4217 currency code.</summary>
    public enum CurrencyCodeType
    {
        AED, AFN, ALL, AMD, ANG, AOA, ARS, AUD, AWG, AZN, BAM, BBD, BDT, BGN, BHD, BIF, BMD, BND, BOB, BOV, BRL,
        BSD, BTN, BWP, BYN, BZD, CAD, CDF, CHE, CHF, CHW, CLF, CLP, CNY, COP, COU, CRC, CUC, CUP, CVE, CZK, DJF,
        DKK, DOP, DZD, EGP, ERN, ETB, EUR, FJD, FKP, GBP, GEL, GHS, GIP, GMD, GNF, GTQ, GYD, HKD, HNL, HRK, HTG,
        HUF, IDR, ILS, INR, IQD, IRR, ISK, JMD, JOD, JPY, KES, KGS, KHR, KMF, KPW, KRW, KWD, KYD, KZT, LAK, LBP,
        LKR, LRD, LSL, LYD, MAD, MDL, MGA, MKD, MMK, MNT, MOP, MRU, MUR, MVR, MWK, MXN, MXV, MYR, MZN, NAD, NGN,
        NIO, NOK, NPR, NZD, OMR, PAB, PEN, PGK, PHP, PKR, PLN, PYG, QAR, RON, RSD, RUB, RWF, SAR, SBD, SCR, SDG,
        SEK, SGD, SHP, SLE, SLL, SOS, SRD, SSP, STN, SVC, SYP, SZL, THB, TJS, TMT, TND, TOP, TRY, TTD, TWD, TZS,
        UAH, UGX, USD, USN, UYI, UYU, UYW, UZS, VED, VES, VND, VUV, WST, XAF, XAG, XAU, XBA, XBB, XBC, XBD, XCD,
        XDR, XOF, XPD, XPF, XPT, XSU, XTS, XUA, XXX, YER, ZAR, ZMW, ZWL
    }
    public enum CommentTypeCodeType { Positive, Neutral, Negative, Withdrawn, IndependentlyWithdrawn }
    public enum EndReasonCodeType { LostOrBroken, NotAvailable, Incorrect, OtherListingError, CustomCode, SellToHighBidder, Sold }
    public enum MessageTypeCodeType { AskSellerQuestion, ResponseToASQQuestion, ContactEbayMember, All, CustomCode }
    public enum QuestionTypeCodeType { None, General, Shipping, Payment, MultipleItemShipping, CustomizedSubject, CustomCode }
    public enum MessageStatusTypeCodeType { Answered, Unanswered, CustomCode }
    public enum ListingTypeCodeType { Unknown, Chinese, FixedPriceItem, StoresFixedPrice, AdType, LeadGeneration }
    public enum ListingStatusCodeType { Active, Ended, Completed, Custom }
    public enum ShippingTypeCodeType { Flat, Calculated, Freight, Free, NotSpecified }
    public enum PhotoDisplayCodeType { None, SlideShow, SuperSize, PicturePack }
    public enum ShippingPackageCodeType { None, Letter, LargeEnvelope, USPSLargePack, VeryLargePack, ExtraLargePack, PackageThickEnvelope }

    public class StringCollection : List<string>
    {
    }

    public class DetailLevelCodeTypeCollection : List<DetailLevelCodeType> { }
    public class BuyerPaymentMethodCodeTypeCollection : List<BuyerPaymentMethodCodeType> { }
    public class OrderTypeCollection : List<OrderType> { }
    public class TransactionTypeCollection : List<TransactionType> { }
    public class ExternalTransactionTypeCollection : List<ExternalTransactionType> { }
    public class ItemTypeCollection : List<ItemType> { }
    public class OrderTransactionTypeCollection : List<OrderTransactionType> { }
    public class ShippingServiceOptionsTypeCollection : List<ShippingServiceOptionsType> { }
    public class InternationalShippingServiceOptionsTypeCollection : List<InternationalShippingServiceOptionsType> { }
    public class VariationTypeCollection : List<VariationType> { }
    public class PicturesTypeCollection : List<PicturesType> { }
    public class NameValueListTypeCollection : List<NameValueListType> { }
    public class VariationSpecificPictureSetTypeCollection : List<VariationSpecificPictureSetType> { }
    public class CategoryTypeCollection : List<CategoryType> { }
    public class ErrorTypeCollection : List<ErrorType> { }
    public class MemberMessageExchangeTypeCollection : List<MemberMessageExchangeType> { }
    public class ApiAccessRuleTypeCollection : List<ApiAccessRuleType> { }

    public static class Ns
    {
        public const string EBay = "urn:ebay:apis:eBLBaseComponents";
    }

    public class AmountType
    {
        private CurrencyCodeType currency;
        [XmlIgnore] public bool currencyIDSpecified;
        [XmlAttribute] public CurrencyCodeType currencyID { get { return currency; } set { currency = value; currencyIDSpecified = true; } }
        [XmlText] public double Value { get; set; }
    }

    public class PaginationType
    {
        private int entries, page;
        [XmlIgnore] public bool EntriesPerPageSpecified, PageNumberSpecified;
        public int EntriesPerPage { get { return entries; } set { entries = value; EntriesPerPageSpecified = true; } }
        public int PageNumber { get { return page; } set { page = value; PageNumberSpecified = true; } }
    }

    public class ErrorType
    {
        public string ShortMessage { get; set; }
        public string LongMessage { get; set; }
        public string ErrorCode { get; set; }
        public SeverityCodeType SeverityCode { get; set; }
    }

    public class AddressType
    {
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Street { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string CityName { get; set; }
        public string StateOrProvince { get; set; }
        public CountryCodeType Country { get; set; }
        public string CountryName { get; set; }
        public string Phone { get; set; }
        public string PostalCode { get; set; }
    }

    public class UserType
    {
        public string Email { get; set; }
        public string UserID { get; set; }
        public AddressType RegistrationAddress { get; set; }
    }

    public class CheckoutStatusType
    {
        public PaymentStatusCodeType eBayPaymentStatus { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public BuyerPaymentMethodCodeType PaymentMethod { get; set; }
        public CompleteStatusCodeType Status { get; set; }
    }

    public class ExternalTransactionType
    {
        public string ExternalTransactionID { get; set; }
        public DateTime ExternalTransactionTime { get; set; }
        public AmountType PaymentOrRefundAmount { get; set; }
    }

    public class OrderType
    {
        public string OrderID { get; set; }
        public OrderStatusCodeType OrderStatus { get; set; }
        public AmountType AmountPaid { get; set; }
        public AmountType AmountSaved { get; set; }
        public CheckoutStatusType CheckoutStatus { get; set; }
        public ShippingServiceOptionsType ShippingServiceSelected { get; set; }
        public AddressType ShippingAddress { get; set; }
        public AmountType Subtotal { get; set; }
        public AmountType Total { get; set; }
        [XmlElement("ExternalTransaction")] public ExternalTransactionTypeCollection ExternalTransaction { get; set; } = new ExternalTransactionTypeCollection();
        [XmlArrayItem("Transaction")] public TransactionTypeCollection TransactionArray { get; set; } = new TransactionTypeCollection();
        public string BuyerUserID { get; set; }
        public DateTime PaidTime { get; set; }
        public DateTime ShippedTime { get; set; }
        public DateTime CreatedTime { get; set; }
        public string BuyerCheckoutMessage { get; set; }
        public bool IsMultiLegShipping { get; set; }
    }

    public class TransactionType
    {
        public UserType Buyer { get; set; }
        public ItemType Item { get; set; }
        public int QuantityPurchased { get; set; }
        public string TransactionID { get; set; }
        public AmountType TransactionPrice { get; set; }
        public VariationType Variation { get; set; }
        public string OrderLineItemID { get; set; }
    }

    public class OrderTransactionType
    {
        public TransactionType Transaction { get; set; }
    }

    public class ShipmentType
    {
        private DateTime shipped;
        [XmlIgnore] public bool ShippedTimeSpecified;
        public DateTime ShippedTime { get { return shipped; } set { shipped = value; ShippedTimeSpecified = true; } }
        public string ShipmentTrackingNumber { get; set; }
        public string ShippingCarrierUsed { get; set; }
    }

    public class MemberMessageType
    {
        public string SenderID { get; set; }
        public string SenderEmail { get; set; }
        [XmlElement("RecipientID")] public StringCollection RecipientID { get; set; } = new StringCollection();
        public string Subject { get; set; }
        public string Body { get; set; }
        public string MessageID { get; set; }
        public string ParentMessageID { get; set; }
        /// <summary>
        /// MessageType and QuestionType have no ...Specified flag, so a message sent by
        /// AddMemberMessageRTQCall always carries both, as AskSellerQuestion and None when never
        /// set, where the SDK leaves unset ones out.
        /// </summary>
        public MessageTypeCodeType MessageType { get; set; }
        public QuestionTypeCodeType QuestionType { get; set; }
    }

    public class MemberMessageExchangeType
    {
        public ItemType Item { get; set; }
        public MemberMessageType Question { get; set; }
        public MessageStatusTypeCodeType MessageStatus { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    public class CategoryType
    {
        /// <summary>
        /// BestOfferEnabled, CategoryLevel and LeafCategory have no ...Specified flag, so every
        /// CategoryType written, such as an item's PrimaryCategory, sends them as false, 0 and
        /// false when never set, unlike the SDK's class, which leaves unset ones out.
        /// </summary>
        public bool BestOfferEnabled { get; set; }
        public string CategoryID { get; set; }
        public int CategoryLevel { get; set; }
        public string CategoryName { get; set; }
        [XmlElement("CategoryParentID")] public StringCollection CategoryParentID { get; set; } = new StringCollection();
        public bool LeafCategory { get; set; }
    }

    public class ItemListCustomizationType
    {
        /// <summary>
        /// Include and IncludeNotes have no ...Specified flag, so a list sent by
        /// GetMyeBaySellingCall always carries both, false when never set, where the SDK sends only
        /// what was set.
        /// </summary>
        public bool Include { get; set; }
        public bool IncludeNotes { get; set; }
        public PaginationType Pagination { get; set; }
    }

    public class PaginatedItemArrayType
    {
        [XmlArrayItem("Item")] public ItemTypeCollection ItemArray { get; set; }
    }

    public class PaginatedOrderTransactionArrayType
    {
        [XmlArrayItem("OrderTransaction")] public OrderTransactionTypeCollection OrderTransactionArray { get; set; }
    }

    public class ApiAccessRuleType
    {
        public string CallName { get; set; }
        public long DailyHardLimit { get; set; }
        public long DailySoftLimit { get; set; }
        public long DailyUsage { get; set; }
    }

    public class NameValueListType
    {
        public string Name { get; set; }
        [XmlElement("Value")] public StringCollection Value { get; set; } = new StringCollection();
    }

    public class VariationSpecificPictureSetType
    {
        public string VariationSpecificValue { get; set; }
        [XmlElement("PictureURL")] public StringCollection PictureURL { get; set; } = new StringCollection();
    }

    public class PicturesType
    {
        public string VariationSpecificName { get; set; }
        [XmlElement("VariationSpecificPictureSet")] public VariationSpecificPictureSetTypeCollection VariationSpecificPictureSet { get; set; } = new VariationSpecificPictureSetTypeCollection();
    }

    public class VariationProductListingDetailsType
    {
        public string EAN { get; set; }
    }

    public class VariationType
    {
        private int quantity;
        [XmlIgnore] public bool QuantitySpecified;
        public string SKU { get; set; }
        public AmountType StartPrice { get; set; }
        public int Quantity { get { return quantity; } set { quantity = value; QuantitySpecified = true; } }
        /// <summary>
        /// Because this list starts out non-null, it is written as an empty VariationSpecifics
        /// element even when nothing was added; XmlSerializer leaves out only a null array, and the
        /// SDK's collections start out null.
        /// </summary>
        [XmlArrayItem("NameValueList")] public NameValueListTypeCollection VariationSpecifics { get; set; } = new NameValueListTypeCollection();
        public VariationProductListingDetailsType VariationProductListingDetails { get; set; }
    }

    public class VariationsType
    {
        [XmlElement("Variation")] public VariationTypeCollection Variation { get; set; } = new VariationTypeCollection();
        [XmlElement("Pictures")] public PicturesTypeCollection Pictures { get; set; } = new PicturesTypeCollection();
        [XmlArrayItem("NameValueList")] public NameValueListTypeCollection VariationSpecificsSet { get; set; } = new NameValueListTypeCollection();
    }

    public class PictureDetailsType
    {
        private PhotoDisplayCodeType photoDisplay;
        [XmlIgnore] public bool PhotoDisplaySpecified;
        public PhotoDisplayCodeType PhotoDisplay { get { return photoDisplay; } set { photoDisplay = value; PhotoDisplaySpecified = true; } }
        [XmlElement("PictureURL")] public StringCollection PictureURL { get; set; } = new StringCollection();
    }

    public class ShippingServiceOptionsType
    {
        private bool free, expedited;
        private int priority, timeMin, timeMax;
        [XmlIgnore] public bool FreeShippingSpecified, ExpeditedServiceSpecified, ShippingServicePrioritySpecified, ShippingTimeMinSpecified, ShippingTimeMaxSpecified;
        public string ShippingService { get; set; }
        public AmountType ShippingServiceCost { get; set; }
        public AmountType ShippingServiceAdditionalCost { get; set; }
        public int ShippingServicePriority { get { return priority; } set { priority = value; ShippingServicePrioritySpecified = true; } }
        public bool ExpeditedService { get { return expedited; } set { expedited = value; ExpeditedServiceSpecified = true; } }
        public int ShippingTimeMin { get { return timeMin; } set { timeMin = value; ShippingTimeMinSpecified = true; } }
        public int ShippingTimeMax { get { return timeMax; } set { timeMax = value; ShippingTimeMaxSpecified = true; } }
        public bool FreeShipping { get { return free; } set { free = value; FreeShippingSpecified = true; } }
    }

    public class InternationalShippingServiceOptionsType
    {
        private int priority;
        [XmlIgnore] public bool ShippingServicePrioritySpecified;
        public string ShippingService { get; set; }
        public AmountType ShippingServiceCost { get; set; }
        public AmountType ShippingServiceAdditionalCost { get; set; }
        public int ShippingServicePriority { get { return priority; } set { priority = value; ShippingServicePrioritySpecified = true; } }
        [XmlElement("ShipToLocation")] public StringCollection ShipToLocation { get; set; } = new StringCollection();
    }

    public class ShippingDetailsType
    {
        private ShippingTypeCodeType shippingType;
        [XmlIgnore] public bool ShippingTypeSpecified;
        [XmlElement("ShippingServiceOptions")] public ShippingServiceOptionsTypeCollection ShippingServiceOptions { get; set; } = new ShippingServiceOptionsTypeCollection();
        [XmlElement("InternationalShippingServiceOption")] public InternationalShippingServiceOptionsTypeCollection InternationalShippingServiceOption { get; set; } = new InternationalShippingServiceOptionsTypeCollection();
        public ShippingTypeCodeType ShippingType { get { return shippingType; } set { shippingType = value; ShippingTypeSpecified = true; } }
    }

    public class ShipPackageDetailsType
    {
        /// <summary>
        /// With no ...Specified flag, ShippingPackage is written as None when never set, where the
        /// SDK leaves it out.
        /// </summary>
        public ShippingPackageCodeType ShippingPackage { get; set; }
    }

    public class ReturnPolicyType
    {
        public string RefundOption { get; set; }
        public string Refund { get; set; }
        public string ReturnsWithinOption { get; set; }
        public string ReturnsWithin { get; set; }
        public string ReturnsAcceptedOption { get; set; }
        public string ReturnsAccepted { get; set; }
        public string Description { get; set; }
        public string ShippingCostPaidByOption { get; set; }
        public string ShippingCostPaidBy { get; set; }
    }

    public class SellerShippingProfileType
    {
        public long ShippingProfileID { get; set; }
        public string ShippingProfileName { get; set; }
    }

    public class SellerReturnProfileType
    {
        public long ReturnProfileID { get; set; }
        public string ReturnProfileName { get; set; }
    }

    public class SellerPaymentProfileType
    {
        public long PaymentProfileID { get; set; }
        public string PaymentProfileName { get; set; }
    }

    public class SellerProfilesType
    {
        public SellerShippingProfileType SellerShippingProfile { get; set; }
        public SellerReturnProfileType SellerReturnProfile { get; set; }
        public SellerPaymentProfileType SellerPaymentProfile { get; set; }
    }

    public class ProductListingDetailsType
    {
        public string EAN { get; set; }
    }

    public class VATDetailsType
    {
        [XmlIgnore] public bool VATPercentSpecified;
        public float VATPercent { get; set; }
    }

    public class ListingDetailsType
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ViewItemURL { get; set; }
        public string RelistedItemID { get; set; }
    }

    public class SellingStatusType
    {
        public ListingStatusCodeType ListingStatus { get; set; }
    }

    public class ItemType
    {
        private int quantity, quantityAvailable, dispatchTimeMax, conditionID;
        private CountryCodeType country;
        private CurrencyCodeType currency;
        private ListingTypeCodeType listingType;
        [XmlIgnore] public bool QuantitySpecified, QuantityAvailableSpecified, DispatchTimeMaxSpecified, ConditionIDSpecified, CountrySpecified, CurrencySpecified, ListingTypeSpecified;

        public string ApplicationData { get; set; }
        public AmountType BuyItNowPrice { get; set; }
        public CountryCodeType Country { get { return country; } set { country = value; CountrySpecified = true; } }
        public CurrencyCodeType Currency { get { return currency; } set { currency = value; CurrencySpecified = true; } }
        public string Description { get; set; }
        public string ItemID { get; set; }
        public ListingDetailsType ListingDetails { get; set; }
        public string ListingDuration { get; set; }
        public ListingTypeCodeType ListingType { get { return listingType; } set { listingType = value; ListingTypeSpecified = true; } }
        public string Location { get; set; }
        [XmlElement("PaymentMethods")] public BuyerPaymentMethodCodeTypeCollection PaymentMethods { get; set; } = new BuyerPaymentMethodCodeTypeCollection();
        public string PayPalEmailAddress { get; set; }
        public CategoryType PrimaryCategory { get; set; }
        public int Quantity { get { return quantity; } set { quantity = value; QuantitySpecified = true; } }
        public CategoryType SecondaryCategory { get; set; }
        public UserType Seller { get; set; }
        public SellingStatusType SellingStatus { get; set; }
        public ShippingDetailsType ShippingDetails { get; set; }
        [XmlElement("ShipToLocations")] public StringCollection ShipToLocations { get; set; } = new StringCollection();
        public string Site { get; set; }
        public AmountType StartPrice { get; set; }
        public string TimeLeft { get; set; }
        public string Title { get; set; }
        public VATDetailsType VATDetails { get; set; }
        public string SKU { get; set; }
        public string PostalCode { get; set; }
        public PictureDetailsType PictureDetails { get; set; }
        public int DispatchTimeMax { get { return dispatchTimeMax; } set { dispatchTimeMax = value; DispatchTimeMaxSpecified = true; } }
        [XmlArrayItem("LookupAttribute")] public StringCollection LookupAttributeArray { get; set; }
        public ProductListingDetailsType ProductListingDetails { get; set; }
        public ShipPackageDetailsType ShippingPackageDetails { get; set; }
        public string SubTitle { get; set; }
        public string eBayNotes { get; set; }
        public int QuantityAvailable { get { return quantityAvailable; } set { quantityAvailable = value; QuantityAvailableSpecified = true; } }
        [XmlArrayItem("NameValueList")] public NameValueListTypeCollection ItemSpecifics { get; set; }
        public ReturnPolicyType ReturnPolicy { get; set; }
        public VariationsType Variations { get; set; }
        public int ConditionID { get { return conditionID; } set { conditionID = value; ConditionIDSpecified = true; } }
        public string ConditionDescription { get; set; }
        public string ConditionDisplayName { get; set; }
        public SellerProfilesType SellerProfiles { get; set; }
    }

    public class UploadSiteHostedPicturesRequestType
    {
        public string PictureName { get; set; }
    }

    public class SiteHostedPictureDetailsType
    {
        public string PictureName { get; set; }
        public string FullURL { get; set; }
    }

    /// <summary>What every response carries.</summary>
    public abstract class AbstractResponseType
    {
        public DateTime Timestamp { get; set; }
        public AckCodeType Ack { get; set; }
        [XmlElement("Errors")] public ErrorTypeCollection Errors { get; set; } = new ErrorTypeCollection();
    }

    /// <summary>
    /// XmlSerializer skips reply elements that have no member in these classes, so anything eBay
    /// returns beyond the members here never reaches a caller, though the SDK's classes carry it.
    /// </summary>
    public class GeteBayOfficialTimeResponseType : AbstractResponseType { }
    public class GetApiAccessRulesResponseType : AbstractResponseType { [XmlElement("ApiAccessRule")] public ApiAccessRuleTypeCollection ApiAccessRule { get; set; } }
    public class GetSessionIDResponseType : AbstractResponseType { public string SessionID { get; set; } }
    public class FetchTokenResponseType : AbstractResponseType { public string eBayAuthToken { get; set; } }
    /// <summary>
    /// OrderArray starts out empty, so a reply without an OrderArray element gives an empty
    /// collection, not the null the SDK's type would give.
    /// </summary>
    public class GetOrdersResponseType : AbstractResponseType { [XmlArrayItem("Order")] public OrderTypeCollection OrderArray { get; set; } = new OrderTypeCollection(); public bool HasMoreOrders { get; set; } }
    public class AddMemberMessageRTQResponseType : AbstractResponseType { }
    public class CompleteSaleResponseType : AbstractResponseType { }
    public class LeaveFeedbackResponseType : AbstractResponseType { public string FeedbackID { get; set; } }
    public class EndItemResponseType : AbstractResponseType { public DateTime EndTime { get; set; } }
    public class RelistFixedPriceItemResponseType : AbstractResponseType { public string ItemID { get; set; } }
    public class ReviseFixedPriceItemResponseType : AbstractResponseType { public string ItemID { get; set; } }
    public class AddFixedPriceItemResponseType : AbstractResponseType { public string ItemID { get; set; } public DateTime StartTime { get; set; } public DateTime EndTime { get; set; } }
    public class GetMemberMessagesResponseType : AbstractResponseType { [XmlArrayItem("MemberMessageExchange")] public MemberMessageExchangeTypeCollection MemberMessage { get; set; } = new MemberMessageExchangeTypeCollection(); }
    public class GetUserResponseType : AbstractResponseType { public UserType User { get; set; } }
    public class GetMyeBaySellingResponseType : AbstractResponseType { public PaginatedItemArrayType ActiveList { get; set; } public PaginatedOrderTransactionArrayType SoldList { get; set; } public PaginatedItemArrayType UnsoldList { get; set; } }
    public class GetItemResponseType : AbstractResponseType { public ItemType Item { get; set; } }
    public class GetCategoriesResponseType : AbstractResponseType { [XmlArrayItem("Category")] public CategoryTypeCollection CategoryArray { get; set; } = new CategoryTypeCollection(); public double MinimumReservePrice { get; set; } }
    public class UploadSiteHostedPicturesResponseType : AbstractResponseType { public SiteHostedPictureDetailsType SiteHostedPictureDetails { get; set; } }
}
