/*
 * Holds one customer as read from the shop. Only id, email, phone, vatId and status are renamed
 * from JSON keys. The other properties bind by their own names and stay null when the JSON has no
 * such key.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class Customer
    {
        /// <summary>
        /// Maps the JSON key "id" onto CustomerID.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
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
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        [JsonProperty(PropertyName = "vatId")]
        public string VATNo { get; set; }
        /// <summary>
        /// The JSON "status" object becomes a CustomerStatus, which carries its own id, name and
        /// guest flag.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public CustomerStatus custstatus { get; set; }
        public string Outstanding { get; set; }
        public string Sales { get; set; }
        public string DunningLevel { get; set; }
        public string AdvancePaymentOnly { get; set; }
        public string Reminder { get; set; }
        public string NoShipping { get; set; }
        public string Debit { get; set; }
        /// <summary>
        /// Discount is a list of groups, not a single value.
        /// </summary>
        public List<DiscountGroup> Discount { get; set; }
    }
}
