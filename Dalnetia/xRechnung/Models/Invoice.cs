/*
 * Models a UBL 2.1 invoice as plain classes for XmlSerializer: Invoice is the root, each nested
 * class maps one aggregate element, and string properties map basic elements, with the attribute
 * on every property fixing its element name and namespace. Serializing an Invoice walks this tree
 * in declaration order and writes only the properties that are set, since XmlSerializer skips null
 * references; reading fills the same tree. Nothing here checks values: dates, codes, percentages
 * and amounts pass through as given, so their format is the caller's job.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dalnetia.xRechnung.Models
{
    /// <summary>
    /// The UBL 2.1 namespaces of the invoice: the document, its aggregate (cac) and basic (cbc) components.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public static class Ubl
    {
        /// <summary>
        /// XML matches namespaces by exact URI, so one changed character would put elements outside
        /// the UBL schema, and XmlSerializer would then skip them when reading instead of filling
        /// the properties.
        /// </summary>
        public const string Invoice = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
        public const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    }

    /// <summary>
    /// The UBL Invoice; members stand in the order of the UBL 2.1 Invoice schema, and unset ones are left out.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [XmlRoot("Invoice", Namespace = Ubl.Invoice)]
    public class Invoice
    {
        /// <summary>
        /// XmlSerializer writes elements in the order the properties are declared, so moving a
        /// property moves its element in the output and can break validation against the sequence
        /// the schema fixes.
        /// </summary>
        [XmlElement("CustomizationID", Namespace = Ubl.Cbc)]
        public string CustomizationID { get; set; }
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
        /// <summary>
        /// Dates are strings, so the serializer writes the text unchanged and never checks it as a
        /// date; the caller supplies the date form the schema expects.
        /// </summary>
        [XmlElement("IssueDate", Namespace = Ubl.Cbc)]
        public string IssueDate { get; set; }
        [XmlElement("DueDate", Namespace = Ubl.Cbc)]
        public string DueDate { get; set; }
        [XmlElement("InvoiceTypeCode", Namespace = Ubl.Cbc)]
        public string InvoiceTypeCode { get; set; }
        /// <summary>
        /// Each string in the list becomes its own Note element directly under Invoice, with no
        /// wrapper; a null or empty list writes no Note at all.
        /// </summary>
        [XmlElement("Note", Namespace = Ubl.Cbc)]
        public List<string> Note { get; set; }
        [XmlElement("TaxPointDate", Namespace = Ubl.Cbc)]
        public string TaxPointDate { get; set; }
        [XmlElement("DocumentCurrencyCode", Namespace = Ubl.Cbc)]
        public string DocumentCurrencyCode { get; set; }
        [XmlElement("TaxCurrencyCode", Namespace = Ubl.Cbc)]
        public string TaxCurrencyCode { get; set; }
        [XmlElement("BuyerReference", Namespace = Ubl.Cbc)]
        public string BuyerReference { get; set; }
        /// <summary>
        /// Aggregate elements take the cac namespace and basic ones cbc; this follows the schema,
        /// not the C# type, so the class-typed amounts further down still sit in cbc.
        /// </summary>
        [XmlElement("OrderReference", Namespace = Ubl.Cac)]
        public OrderReferenceClass OrderReference { get; set; }
        [XmlElement("AccountingSupplierParty", Namespace = Ubl.Cac)]
        public AccountingSupplierPartyClass AccountingSupplierParty { get; set; }
        [XmlElement("AccountingCustomerParty", Namespace = Ubl.Cac)]
        public AccountingCustomerPartyClass AccountingCustomerParty { get; set; }
        [XmlElement("Delivery", Namespace = Ubl.Cac)]
        public DeliveryClass Delivery { get; set; }
        [XmlElement("PaymentMeans", Namespace = Ubl.Cac)]
        public PaymentMeansClass PaymentMeans { get; set; }
        [XmlElement("PaymentTerms", Namespace = Ubl.Cac)]
        public PaymentTermsClass PaymentTerms { get; set; }
        /// <summary>
        /// Unlike the single-valued members, this list writes one AllowanceCharge element per entry
        /// at document level, in list order.
        /// </summary>
        [XmlElement("AllowanceCharge", Namespace = Ubl.Cac)]
        public List<AllowanceChargeClass> AllowanceCharge { get; set; }
        /// <summary>
        /// TaxTotal is a single object and carries one TaxSubtotal, so this model writes at most
        /// one tax breakdown per invoice.
        /// </summary>
        [XmlElement("TaxTotal", Namespace = Ubl.Cac)]
        public TaxTotalClass TaxTotal { get; set; }
        [XmlElement("LegalMonetaryTotal", Namespace = Ubl.Cac)]
        public LegalMonetaryTotalClass LegalMonetaryTotal { get; set; }
        /// <summary>
        /// Invoice lines repeat as InvoiceLine siblings in list order; line IDs come from the
        /// caller and are not numbered here.
        /// </summary>
        [XmlElement("InvoiceLine", Namespace = Ubl.Cac)]
        public List<InvoiceLineClass> InvoiceLine { get; set; }
    }

    /// <summary>
    /// ComVisible(false) keeps this class, and every class below that carries the same attribute,
    /// out of what the assembly exposes to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class OrderReferenceClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
    }

    /// <summary>
    /// Same shape as AccountingCustomerPartyClass: both wrap a PartyClass in a cac:Party child, and
    /// the outer element name comes from the attribute on the Invoice property.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AccountingSupplierPartyClass
    {
        [XmlElement("Party", Namespace = Ubl.Cac)]
        public PartyClass Party { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AccountingCustomerPartyClass
    {
        [XmlElement("Party", Namespace = Ubl.Cac)]
        public PartyClass Party { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PartyClass
    {
        /// <summary>
        /// The serializer treats every party child as optional and leaves out any that is null, so
        /// the code that fills the object must supply whichever ones are required.
        /// </summary>
        [XmlElement("PartyIdentification", Namespace = Ubl.Cac)]
        public PartyIdentificationClass PartyIdentification { get; set; }
        [XmlElement("PostalAddress", Namespace = Ubl.Cac)]
        public PostalAddressClass PostalAddress { get; set; }
        [XmlElement("PartyTaxScheme", Namespace = Ubl.Cac)]
        public PartyTaxSchemeClass PartyTaxScheme { get; set; }
        [XmlElement("PartyLegalEntity", Namespace = Ubl.Cac)]
        public PartyLegalEntityClass PartyLegalEntity { get; set; }
        [XmlElement("Contact", Namespace = Ubl.Cac)]
        public ContactClass Contact { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PartyIdentificationClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
    }

    /// <summary>
    /// Matches AddressClass except that it has no AddressLine; parties use this class, and delivery
    /// locations use the other.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PostalAddressClass
    {
        [XmlElement("StreetName", Namespace = Ubl.Cbc)]
        public string StreetName { get; set; }
        [XmlElement("AdditionalStreetName", Namespace = Ubl.Cbc)]
        public string AdditionalStreetName { get; set; }
        [XmlElement("CityName", Namespace = Ubl.Cbc)]
        public string CityName { get; set; }
        [XmlElement("PostalZone", Namespace = Ubl.Cbc)]
        public string PostalZone { get; set; }
        [XmlElement("CountrySubentity", Namespace = Ubl.Cbc)]
        public string CountrySubentity { get; set; }
        [XmlElement("Country", Namespace = Ubl.Cac)]
        public CountryClass Country { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AddressClass
    {
        [XmlElement("StreetName", Namespace = Ubl.Cbc)]
        public string StreetName { get; set; }
        [XmlElement("AdditionalStreetName", Namespace = Ubl.Cbc)]
        public string AdditionalStreetName { get; set; }
        [XmlElement("CityName", Namespace = Ubl.Cbc)]
        public string CityName { get; set; }
        [XmlElement("PostalZone", Namespace = Ubl.Cbc)]
        public string PostalZone { get; set; }
        [XmlElement("CountrySubentity", Namespace = Ubl.Cbc)]
        public string CountrySubentity { get; set; }
        /// <summary>
        /// A single AddressLine holding one Line, so at most one free-text address line is written.
        /// </summary>
        [XmlElement("AddressLine", Namespace = Ubl.Cac)]
        public AddressLineClass AddressLine { get; set; }
        [XmlElement("Country", Namespace = Ubl.Cac)]
        public CountryClass Country { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AddressLineClass
    {
        [XmlElement("Line", Namespace = Ubl.Cbc)]
        public string Line { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class CountryClass
    {
        /// <summary>
        /// The country code is written as given; nothing here checks its length or case.
        /// </summary>
        [XmlElement("IdentificationCode", Namespace = Ubl.Cbc)]
        public string IdentificationCode { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PartyTaxSchemeClass
    {
        [XmlElement("CompanyID", Namespace = Ubl.Cbc)]
        public string CompanyID { get; set; }
        [XmlElement("TaxScheme", Namespace = Ubl.Cac)]
        public TaxSchemeClass TaxScheme { get; set; }
    }

    /// <summary>
    /// Shared by the party tax scheme and both tax category classes, so a change here alters all
    /// three elements.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TaxSchemeClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PartyLegalEntityClass
    {
        [XmlElement("RegistrationName", Namespace = Ubl.Cbc)]
        public string RegistrationName { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class ContactClass
    {
        [XmlElement("Name", Namespace = Ubl.Cbc)]
        public string Name { get; set; }
        [XmlElement("Telephone", Namespace = Ubl.Cbc)]
        public string Telephone { get; set; }
        [XmlElement("ElectronicMail", Namespace = Ubl.Cbc)]
        public string ElectronicMail { get; set; }
    }

    /// <summary>
    /// Each child is optional, but a DeliveryClass whose children are all null still writes an
    /// empty Delivery element, because the object itself is not null.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DeliveryClass
    {
        [XmlElement("ActualDeliveryDate", Namespace = Ubl.Cbc)]
        public string ActualDeliveryDate { get; set; }
        [XmlElement("DeliveryLocation", Namespace = Ubl.Cac)]
        public DeliveryLocationClass DeliveryLocation { get; set; }
        [XmlElement("DeliveryParty", Namespace = Ubl.Cac)]
        public DeliveryPartyClass DeliveryParty { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DeliveryLocationClass
    {
        [XmlElement("Address", Namespace = Ubl.Cac)]
        public AddressClass Address { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DeliveryPartyClass
    {
        [XmlElement("PartyName", Namespace = Ubl.Cac)]
        public PartyNameClass PartyName { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PartyNameClass
    {
        [XmlElement("Name", Namespace = Ubl.Cbc)]
        public string Name { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PaymentMeansClass
    {
        /// <summary>
        /// The means code is free text to the serializer and goes in exactly as the caller sets it.
        /// </summary>
        [XmlElement("PaymentMeansCode", Namespace = Ubl.Cbc)]
        public string PaymentMeansCode { get; set; }
        [XmlElement("PayeeFinancialAccount", Namespace = Ubl.Cac)]
        public PayeeFinancialAccountClass PayeeFinancialAccount { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PayeeFinancialAccountClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
        [XmlElement("Name", Namespace = Ubl.Cbc)]
        public string Name { get; set; }
        [XmlElement("FinancialInstitutionBranch", Namespace = Ubl.Cac)]
        public FinancialInstitutionBranchClass FinancialInstitutionBranch { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class FinancialInstitutionBranchClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PaymentTermsClass
    {
        [XmlElement("Note", Namespace = Ubl.Cbc)]
        public string Note { get; set; }
    }

    /// <summary>
    /// Used at document level, on an invoice line and inside a line's Price, so a change to this
    /// class alters all three places.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AllowanceChargeClass
    {
        /// <summary>
        /// A string, so the serializer writes exactly the text that is set; the schema reads it as
        /// a boolean, where true marks a charge and false an allowance.
        /// </summary>
        [XmlElement("ChargeIndicator", Namespace = Ubl.Cbc)]
        public string ChargeIndicator { get; set; }
        [XmlElement("AllowanceChargeReasonCode", Namespace = Ubl.Cbc)]
        public string AllowanceChargeReasonCode { get; set; }
        [XmlElement("AllowanceChargeReason", Namespace = Ubl.Cbc)]
        public string AllowanceChargeReason { get; set; }
        /// <summary>
        /// Also text: with a BaseAmount of 200 and a factor of 10, the schema expects an Amount of
        /// 20, but nothing here computes or checks that.
        /// </summary>
        [XmlElement("MultiplierFactorNumeric", Namespace = Ubl.Cbc)]
        public string MultiplierFactorNumeric { get; set; }
        [XmlElement("Amount", Namespace = Ubl.Cbc)]
        public AmountClass Amount { get; set; }
        [XmlElement("BaseAmount", Namespace = Ubl.Cbc)]
        public AmountClass BaseAmount { get; set; }
        [XmlElement("TaxCategory", Namespace = Ubl.Cac)]
        public TaxCategoryClass TaxCategory { get; set; }
    }

    /// <summary>
    /// Same members as ClassifiedTaxCategoryClass, which items use; TaxCategory is the element that
    /// allowances and tax subtotals carry.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TaxCategoryClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
        /// <summary>
        /// Percent is text, so 19 and 19.00 are each written exactly as given and differ in the
        /// output.
        /// </summary>
        [XmlElement("Percent", Namespace = Ubl.Cbc)]
        public string Percent { get; set; }
        [XmlElement("TaxScheme", Namespace = Ubl.Cac)]
        public TaxSchemeClass TaxScheme { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class ClassifiedTaxCategoryClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
        [XmlElement("Percent", Namespace = Ubl.Cbc)]
        public string Percent { get; set; }
        [XmlElement("TaxScheme", Namespace = Ubl.Cac)]
        public TaxSchemeClass TaxScheme { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TaxTotalClass
    {
        [XmlElement("TaxAmount", Namespace = Ubl.Cbc)]
        public AmountClass TaxAmount { get; set; }
        /// <summary>
        /// Its TaxAmount and the outer TaxAmount are separate objects, so keeping them equal is up
        /// to the caller.
        /// </summary>
        [XmlElement("TaxSubtotal", Namespace = Ubl.Cac)]
        public TaxSubtotalClass TaxSubTotal { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TaxSubtotalClass
    {
        [XmlElement("TaxableAmount", Namespace = Ubl.Cbc)]
        public TaxableAmountClass TaxableAmount { get; set; }
        [XmlElement("TaxAmount", Namespace = Ubl.Cbc)]
        public AmountClass TaxAmount { get; set; }
        [XmlElement("TaxCategory", Namespace = Ubl.Cac)]
        public TaxCategoryClass TaxCategory { get; set; }
    }

    /// <summary>
    /// All six totals are separate objects filled by the caller; none is computed here, so for
    /// example PayableAmount is not derived from TaxInclusiveAmount.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class LegalMonetaryTotalClass
    {
        [XmlElement("LineExtensionAmount", Namespace = Ubl.Cbc)]
        public AmountClass LineExtensionAmount { get; set; }
        [XmlElement("TaxExclusiveAmount", Namespace = Ubl.Cbc)]
        public AmountClass TaxExclusiveAmount { get; set; }
        [XmlElement("TaxInclusiveAmount", Namespace = Ubl.Cbc)]
        public AmountClass TaxInclusiveAmount { get; set; }
        [XmlElement("AllowanceTotalAmount", Namespace = Ubl.Cbc)]
        public AmountClass AllowanceTotalAmount { get; set; }
        [XmlElement("ChargeTotalAmount", Namespace = Ubl.Cbc)]
        public AmountClass ChargeTotalAmount { get; set; }
        [XmlElement("PayableAmount", Namespace = Ubl.Cbc)]
        public AmountClass PayableAmount { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class InvoiceLineClass
    {
        /// <summary>
        /// Each line's ID is set on its own, and nothing checks that the IDs are unique across
        /// lines.
        /// </summary>
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
        [XmlElement("InvoicedQuantity", Namespace = Ubl.Cbc)]
        public InvoicedQuantityClass InvoicedQuantity { get; set; }
        [XmlElement("LineExtensionAmount", Namespace = Ubl.Cbc)]
        public AmountClass LineExtensionAmount { get; set; }
        /// <summary>
        /// One AllowanceCharge per line in this model, unlike the document-level list.
        /// </summary>
        [XmlElement("AllowanceCharge", Namespace = Ubl.Cac)]
        public AllowanceChargeClass AllowanceCharge { get; set; }
        [XmlElement("Item", Namespace = Ubl.Cac)]
        public ItemClass Item { get; set; }
        [XmlElement("Price", Namespace = Ubl.Cac)]
        public PriceClass Price { get; set; }
    }

    /// <summary>
    /// Description is declared before Name because the schema puts it first within Item, and
    /// serialization follows declaration order.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class ItemClass
    {
        [XmlElement("Description", Namespace = Ubl.Cbc)]
        public string Description { get; set; }
        [XmlElement("Name", Namespace = Ubl.Cbc)]
        public string Name { get; set; }
        [XmlElement("SellersItemIdentification", Namespace = Ubl.Cac)]
        public SellersItemIdentificationClass SellersItemIdentification { get; set; }
        [XmlElement("CommodityClassification", Namespace = Ubl.Cac)]
        public string CommodityClassification { get; set; }
        [XmlElement("ClassifiedTaxCategory", Namespace = Ubl.Cac)]
        public ClassifiedTaxCategoryClass ClassifiedTaxCategory { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class SellersItemIdentificationClass
    {
        [XmlElement("ID", Namespace = Ubl.Cbc)]
        public string ID { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PriceClass
    {
        [XmlElement("PriceAmount", Namespace = Ubl.Cbc)]
        public AmountClass PriceAmount { get; set; }
        [XmlElement("BaseQuantity", Namespace = Ubl.Cbc)]
        public BaseQuantityClass BaseQuantity { get; set; }
        /// <summary>
        /// Price and InvoiceLine each hold their own AllowanceCharge: the one set on Price goes
        /// inside the Price element, and the other sits beside it in the line.
        /// </summary>
        [XmlElement("AllowanceCharge", Namespace = Ubl.Cac)]
        public AllowanceChargeClass AllowanceCharge { get; set; }
    }
}
