/*
 * Holds one order as read from the shop, plus further fields with no JSON mapping. The JSON-mapped
 * properties at the top rename API keys onto PascalCase names, while the rest bind by their own
 * names. Addresses, customer, payment and shipping types, totals and items come from the other
 * model classes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class Order
    {
        /// <summary>
        /// Each JsonProperty binds a camelCase API key to the PascalCase property beneath it.
        /// </summary>
        [JsonProperty("id")]
        public string OrderId { get; set; }
        [JsonProperty("statusId")]
        public string StatusId { get; set; }
        [JsonProperty("regnum")]
        public string Regnum { get; set; }
        [JsonProperty("refNr")]
        public string RefNr { get; set; }
        /// <summary>
        /// OrderDate is non-nullable, so a missing date leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("orderDate")]
        public DateTime OrderDate { get; set; }
        [JsonProperty("shipDate")]
        public string ShipDate { get; set; }
        /// <summary>
        /// TotalPrice is decimal, unlike the string ShipDate above.
        /// </summary>
        [JsonProperty("totalPrice")]
        public decimal TotalPrice { get; set; }
        [JsonProperty("lieferZone")]
        public string LieferZone { get; set; }
        [JsonProperty("versandbedingung")]
        public string Versandbedingung { get; set; }
        [JsonProperty("zahlungsbedingungen")]
        public string Zahlungsbedingung { get; set; }
        /// <summary>
        /// These six are public fields, not properties; Json.NET still reads and writes them by
        /// default.
        /// </summary>
        public bool RetourenLabel;
        public bool Gutschrift;
        public bool LieferAdresse;
        public bool KreditorenAdresse;
        public int Lieferungen;
        public bool Teillieferung;
        public string currencyCode { get; set; }
        public Addresses addresses { get; set; }
        public PayShippClass shippingType { get; set; }
        public PayShippClass paymentType { get; set; }
        public DateTime payDate { get; set; }
        /// <summary>
        /// customer and Kunde are both Customer objects; nothing here links the two.
        /// </summary>
        public Customer customer { get; set; }
        public string comment { get; set; }
        public DateTime purchaseDate { get; set; }
        public List<TotalClass> totals { get; set; }

        public string Datum { get; set; }
        public string Zeit { get; set; }
        public string Erfasst { get; set; }
        public string Anfrage { get; set; }
        public string Termin { get; set; }
        /// <summary>
        /// Prioritaet always returns 3, and its setter discards any value, so deserialization
        /// cannot change it.
        /// </summary>
        public int Prioritaet { get { return 3; } set { } }
        public string Skonto { get; set; }
        public string Nachnahme { set; get; }
        public string RechnungsKonto { get; set; }
        /// <summary>
        /// Steuersatz and Wert are decimals, while the other accounting members are strings.
        /// </summary>
        public decimal Steuersatz { get; set; }
        public string MwstKonto { get; set; }
        public decimal Wert { get; set; }      
        public string Erstellt { get; set; }
        public string ZuHand { get; set; }
        public string LieferscheinNr { get; set; }
        public string BestellNr { get; set; }
        public string ShopNr { get; set; }
        public bool Reserviert { get; set; }
        public bool Erledigt { get; set; }
        public Customer Kunde { get; set; }

        /// <summary>
        /// PreisSystem starts as true when no value is assigned.
        /// </summary>
        public bool PreisSystem = true;

        /// <summary>
        /// Both lists start empty, so code can add to them without a null check. Json.NET's default
        /// creation handling appends deserialized entries to the existing list.
        /// </summary>
        public List<string> ArtikelNr = new List<string>();
        public List<OrderPos> items = new List<OrderPos>();

    }
}
