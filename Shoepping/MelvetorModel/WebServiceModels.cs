/*
 * Plain data holders for customer records, their discount groups and delivery addresses, with no
 * logic beyond auto-properties. Each class is marked ComVisible(false), so these types stay
 * .NET-only even though the assembly exposes other types to COM, and COM callers cannot create or
 * receive them directly. A LieferAdresse refers to its Customer through CustomerId, and a Customer
 * carries its DiscountGroup entries in a list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Shoepping.MelvetorModel
{
    [ComVisible(false)]
    public class Customer
    {
        public int CustomerID { get; set; }
        public string Titel { get; set; }
        public string Company { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Country { get; set; }
        public string Postal { get; set; }
        public string City { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string VATNo { get; set; }
        /// <summary>
        /// Amounts and yes/no settings such as Outstanding, Sales, DunningLevel or NoShipping are
        /// held as strings, so parsing them is up to the reader.
        /// </summary>
        public string Outstanding { get; set; }
        public string Sales { get; set; }
        public string DunningLevel { get; set; }
        public string AdvancePaymentOnly { get; set; }
        public string Reminder { get; set; }
        public string NoShipping { get; set; }
        public string Debit { get; set; }
        /// <summary>
        /// Starts as null; no list exists until one is assigned.
        /// </summary>
        public List<DiscountGroup> Discount { get; set; }
    }

    [ComVisible(false)]
    public class DiscountGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Discount { get; set; }
    }

    [ComVisible(false)]
    public class LieferAdresse
    {
        public int Lfdnr { get; set; }
        public DateTime Datum { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string AdressZusatz { get; set; }
        public string Street { get; set; }
        public string Postal { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public int CustomerId { get; set; }
        public string Duration { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Lieferschein { get; set; }
        public string Neutral { get; set; }
    }
}
