/*
 * Three plain data classes hold order data, and none of them has any logic. Order holds one
 * order's header: totals, dates, status, payment and shipping details, and three address groups
 * (C_, D_ and B_) that repeat the same fields. Its ArtikelList holds the order's positions as
 * OrderPos items. Entry is a smaller item record with no link to an order.
 */
using System;

namespace Shoepping.MelvetorModel
{
    /// <summary>
    /// Marked invisible to COM, so COM clients cannot reach Order directly and get its data only
    /// through the string and number members of IWebService.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Order
    {
        public string OrderId { get; set; }

        public string Status { get; set; }

        public decimal TotalSum { get; set; }

        public decimal SubTotal { get; set; }

        public decimal Tax { get; set; }

        public DateTime PurchaseDate { get; set; }

        public string Comment { get; set; }

        public decimal MailStatus { get; set; }

        public int CustomerId { get; set; }

        public string CustomerStatus { get; set; }

        public string C_Email { get; set; }

        public string C_FirstName { get; set; }

        public string C_LastName { get; set; }

        public string C_Company { get; set; }

        public string C_Street { get; set; }

        public string C_HouseNumber { get; set; }

        public string C_AddAddrInfo { get; set; }

        public string C_Gender { get; set; }

        public string C_PostCode { get; set; }

        public string C_DoorNumber { get; set; }

        public string C_City { get; set; }

        public string C_State { get; set; }

        public string C_CountryId { get; set; }

        public string C_CountryIsoCode { get; set; }

        public string PaymentType { get; set; }

        public string ShippingType { get; set; }

        public string DeliveryAddress { get; set; }

        public string BilingAddress { get; set; }

        public DateTime ModDate { get; set; }

        /// <summary>
        /// The time is a separate string rather than part of ModDate, so callers must combine the
        /// two themselves.
        /// </summary>
        public string ModTime { get; set; }

        public string SellerId { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// DateTime is a value type, so a PayDate or ShippingDate that is never assigned holds
        /// DateTime.MinValue rather than null. Check for that value before treating the date as
        /// real.
        /// </summary>
        public DateTime PayDate { get; set; }

        public bool Shipped { get; set; }

        public DateTime ShippingDate { get; set; }

        /// <summary>
        /// The D_ fields mirror the C_ fields one for one, and the B_ block does the same. Adding
        /// an address field means adding it to all three groups.
        /// </summary>
        public string D_Email { get; set; }

        public string D_FirstName { get; set; }

        public string D_LastName { get; set; }

        public string D_Company { get; set; }

        public string D_Street { get; set; }

        public string D_HouseNumber { get; set; }

        public string D_AddAddrInfo { get; set; }

        public string D_Gender { get; set; }

        public string D_PostCode { get; set; }

        public string D_DoorNumber { get; set; }

        public string D_City { get; set; }

        public string D_State { get; set; }

        public string D_CountryId { get; set; }

        public string D_CountryIsoCode { get; set; }

        public string B_Email { get; set; }

        public string B_FirstName { get; set; }

        public string B_LastName { get; set; }

        public string B_Company { get; set; }

        public string B_Street { get; set; }

        public string B_HouseNumber { get; set; }

        public string B_AddAddrInfo { get; set; }

        public string B_Gender { get; set; }

        public string B_PostCode { get; set; }

        public string B_DoorNumber { get; set; }

        public string B_City { get; set; }

        public string B_State { get; set; }

        public string B_CountryId { get; set; }

        public string B_CountryIsoCode { get; set; }

        public DateTime T_Update { get; set; }

        public DateTime O_Date { get; set; }

        public bool Sync { get; set; }

        public bool Import { get; set; }

        public string O_Status { get; set; }

        public decimal ShippingSum { get; set; }

        public string S_Service { get; set; }

        public DateTime P_Date { get; set; }

        public string P_Method { get; set; }

        public string Currency { get; set; }

        public string O_Time { get; set; }

        public string CurrencyCode { get; set; }

        public string AuftragNr { get; set; }

        /// <summary>
        /// KundenNr is a public field, not a property like its neighbours, so code that reflects
        /// only over properties will skip it. It defaults to 0 when unset.
        /// </summary>
        public int KundenNr;

        /// <summary>
        /// The list is created with the object, so a new Order never has a null ArtikelList. The
        /// number of positions is its Count, which starts at 0.
        /// </summary>
        public System.Collections.Generic.List<OrderPos> ArtikelList = new System.Collections.Generic.List<OrderPos>();
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class OrderPos
    {
        public string OrderId { get; set; }

        public string TransId { get; set; }

        public string ItemId { get; set; }

        public string SKU { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Decimal allows fractional quantities, such as 2.5.
        /// </summary>
        public decimal Quantity { get; set; }

        public decimal ItemPrice { get; set; }

        public decimal Kurs { get; set; }

        public bool FromStock { get; set; }

        /// <summary>
        /// Tax is a string here, while Order.Tax is a decimal, so it must be parsed before any
        /// arithmetic.
        /// </summary>
        public string Tax { get; set; }

        public string TaxClass { get; set; }

        public string Warehouse { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class Entry
    {
        public string Sku { get; set; }

        public decimal Quantity { get; set; }

        public string Name { get; set; }

        public string TaxClass { get; set; }
        public string Warehouse { get; set; }
    }
}
