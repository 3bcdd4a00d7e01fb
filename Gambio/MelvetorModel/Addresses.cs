/*
 * Small classes that nest inside Order for addresses, customer status, payment and shipping types,
 * totals, payment timestamps and tracking numbers. None carries a JsonProperty attribute except
 * TotalClass, so Json.NET binds the rest by property name.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class Addresses
    {
        /// <summary>
        /// Each of the three addresses has the same AddrClass shape.
        /// </summary>
        public AddrClass customer { get; set; }
        public AddrClass billing { get; set; }
        public AddrClass delivery { get; set; }
    }

    [ComVisible(false)]
    public class CustomerStatus
    {
        public int id { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        public int Discount { get; set; }
        public bool isGuest { get; set; }
    }

    [ComVisible(false)]
    public class AddrClass
    {
        public string gender { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string company { get; set; }
        public string street { get; set; }
        public string houseNumber { get; set; }
        public string additionalAddressInfo { get; set; }
        public string suburb { get; set; }
        public string postcode { get; set; }
        public string city { get; set; }
        /// <summary>
        /// Country and zone are numeric ids here, not names or codes.
        /// </summary>
        public int countryId { get; set; }
        public int zoneId { get; set; }
        public bool b2bStatus { get; set; }
    }

    [ComVisible(false)]
    public class PayShippClass
    {
        public string title { get; set; }
        public string module { get; set; }
    }

    [ComVisible(false)]
    public class TotalClass
    {
        public int id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// The total is held both as a decimal value and as the text in valueText.
        /// </summary>
        public decimal value { get; set; }
        public string valueText { get; set; }
        /// <summary>
        /// The JSON key "class" is a C# keyword, so it is mapped onto classname.
        /// </summary>
        [JsonProperty("class")]
        public string classname { get; set; }

        public int sortOrder { get; set; }
    }

    /// <summary>
    /// Payment, Details, HubDetails and PayClass only form the path
    /// payment.details.hubdetails.payment.update_time to a single timestamp.
    /// </summary>
    [ComVisible(false)]
    public class Payment
    {
        public Details details { get; set; }

    }

    [ComVisible(false)]
    public class Details
    {
        public HubDetails hubdetails { get; set; }
    }

    [ComVisible(false)]
    public class HubDetails
    {
        public PayClass payment { get; set; }
    }

    [ComVisible(false)]
    public class PayClass
    {
        public DateTime update_time { get; set; }
    }

    /// <summary>
    /// Pairs a tracking code with the numeric id of a parcel service.
    /// </summary>
    [ComVisible(false)]
    public class TrackingNr
    {
        public int id { get; set; }
        public string trackingCode { get; set; }
        public int parcelServiceId { get; set; }
    }

}
