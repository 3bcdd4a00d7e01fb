using System.Xml.Serialization;

namespace Dalnetia.xRechnung.Models
{
    // Since 4.33 Amazon not generaring valid UBL Invoices anymore because of the attribute currencyID="XXX" instead only allow valid codes (ISO 4217)
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AmountClass
    {
        /// <summary>
        /// Kept as free text rather than an enum, so any currency code loads without a
        /// deserialization error. A null value leaves the attribute out when writing.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string currencyID { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string txt { get; set; }
    }
    // workaround for Amazon which is messing near everything up in their own UBL XML:-)
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class BaseQuantityClass
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string unitCode { get; set; }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string txt { get; set; }
    }
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class InvoicedQuantityClass
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string unitCode { get; set; }

        /// <summary>
        /// The quantity stays a string, so the element text is never parsed here. Callers must
        /// parse and validate the number themselves.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string qty { get; set; }
    }



    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TaxableAmountClass
    {
        /// <summary>
        /// Public fields serialize the same way as the properties in the other classes.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string currencyID;

        [System.Xml.Serialization.XmlTextAttribute()]
        public string txt;
    }
}
