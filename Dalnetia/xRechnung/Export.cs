/*
 * Turns a JSON description of an invoice into an XRechnung UBL invoice XML file for COM callers of
 * IXRechnungExport. The single method parses the JSON into a dynamic object and fills a tree of
 * Invoice model objects in document order: header, seller, buyer, optional delivery, payment,
 * document allowances, tax total, monetary totals and lines. It then serializes that tree with
 * XmlSerializer to the given path. The tax total holds one subtotal using the document-level
 * MwstType and Mwst, and the payable amount equals the tax-inclusive total sumBruttoR. No state is
 * kept between calls, and apart from the fixed codes and the EUR currency every value comes from
 * the JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Dalnetia.xRechnung.Models;
using Newtonsoft.Json.Linq;

namespace Dalnetia.xRechnung
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only the members of IXRechnungExport, and the
    /// Guid attribute fixes the class identity used for registration; events are declared through
    /// IXRechnungExport_Events.
    /// </summary>
    [ComVisible(true)]
    [Guid("39E94180-C70F-45CB-B798-B54F322B923F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IXRechnungExport_Events))]

    public class Export : IXRechnungExport
    {
        /// <summary>
        /// Explicit interface implementation, so the method is reachable only through an
        /// IXRechnungExport reference, as COM uses it, and not on Export directly. Parse, binding
        /// and I/O failures surface as exceptions rather than as a false result.
        /// </summary>
        bool IXRechnungExport.Export(string sJson, string xPath)
        {
            // JObject.Parse throws on malformed JSON. Through dynamic, each access such as data.ID
            // is resolved at run time; reading an absent property yields null, but going further
            // through that null, e.g. data.VerkAdresse.Stadt with no VerkAdresse, throws.
            dynamic data = JObject.Parse(sJson);
            var invoice = new Invoice();
            // Fixed identifier of the XRechnung 2.0 specification the document claims to follow;
            // it is the same for every invoice.
            invoice.CustomizationID = "urn:cen.eu:en16931:2017#compliant#urn:xoev-de:kosit:standard:xrechnung_2.0"; 
            // ID, IssueDate and DueDate are copied as given; no presence or format check is done
            // here.
            invoice.ID = data.ID;
            invoice.IssueDate = data.IssueDate;
            invoice.DueDate = data.DueDate;
            // The type code and, below, both currency codes are constants the JSON cannot change,
            // and every amount in the document is labelled EUR to match.
            invoice.InvoiceTypeCode = "380";
            invoice.Note = new List<string>();
            // Note must be present and iterable; each element is converted to string and kept in
            // input order. A missing Note makes foreach run over null and throw.
            foreach (string n in data.Note)
            {
                invoice.Note.Add(n);
            }
            invoice.TaxPointDate = data.TaxPointDate;
            invoice.DocumentCurrencyCode = "EUR";
            invoice.TaxCurrencyCode = "EUR";
            invoice.BuyerReference = data.BuyerReference;
            // OrderReferenceID is copied without a presence check.
            invoice.OrderReference = new OrderReferenceClass()
            {
                ID = data.OrderReferenceID
            };
            //INvoice VK
            var verkAdr = new PostalAddressClass()
            {
                AdditionalStreetName = "",
                CityName = data.VerkAdresse.Stadt,
                Country = new CountryClass()
                {
                    IdentificationCode = data.VerkAdresse.Land
                },
                CountrySubentity = "",
                PostalZone = data.VerkAdresse.PLZ,
                StreetName = data.VerkAdresse.Strasse
            };
            // The supplier identification defaults to an empty ID, so the PartyIdentification
            // object is always created even when the JSON has no PartyIdentificationID.
            string partyID = "";
            if (data.PartyIdentificationID != null)
            {
                // Only reached when the property is present; its value is converted to string
                // through dynamic.
                partyID = data.PartyIdentificationID;
            }

            // The supplier party reuses verkAdr built above, so that address must be complete
            // before this point.
            invoice.AccountingSupplierParty = new AccountingSupplierPartyClass()
            {
                Party = new PartyClass()
                {
                    PartyIdentification = new PartyIdentificationClass()
                    {
                        ID = partyID
                    },
                    PostalAddress = verkAdr,
                    PartyTaxScheme = new PartyTaxSchemeClass()
                    {
                        CompanyID = data.MwstId,
                        TaxScheme = new TaxSchemeClass()
                        {
                            ID = "VAT"
                        }
                    },
                    PartyLegalEntity = new PartyLegalEntityClass()
                    {
                        RegistrationName = data.VerkRegistName
                    },
                    Contact = new ContactClass()
                    {
                        Name = data.KontaktName,
                        Telephone = data.KontaktTel,
                        ElectronicMail = data.KontaktMail
                    }
                }
            };

            //INvoice KD
            var kundeAdr = new PostalAddressClass()
            {
                StreetName = data.KundAdresse.Strasse,
                AdditionalStreetName = "",
                CityName = data.KundAdresse.Stadt,
                PostalZone = data.KundAdresse.PLZ,
                CountrySubentity = "",
                Country = new CountryClass()
                {
                    IdentificationCode = data.KundAdresse.Land
                }
            };

            // The buyer gets no PartyIdentification or PartyTaxScheme, and its contact fields are
            // fixed empty strings; no buyer contact data is read from the JSON.
            invoice.AccountingCustomerParty = new AccountingCustomerPartyClass()
            {
                Party = new PartyClass()
                {
                    PostalAddress = kundeAdr,
                    PartyLegalEntity = new PartyLegalEntityClass()
                    {
                            RegistrationName = data.KundRegistName,
                    },
                    Contact = new ContactClass()
                    {
                        Name = "",
                        Telephone = "",
                        ElectronicMail = ""
                    }
                }
            };

            // Delivery is optional: it is built only when LiefAdresse.Stadt is non-empty,
            // otherwise invoice.Delivery is left unset. LiefAdresse and Stadt must still exist,
            // since ToString is called on Stadt. For example "Stadt": "" skips the whole block, so
            // LiefDatum and LiefFirma are then ignored.
            if (!string.IsNullOrEmpty(data.LiefAdresse.Stadt.ToString()))
            {
                // Delivery address and party come only from the Lief fields, independent of the
                // buyer address built above.
                invoice.Delivery = new DeliveryClass()
                {
                    ActualDeliveryDate = data.LiefDatum,
                    DeliveryLocation = new DeliveryLocationClass()
                    {
                        Address = new AddressClass()
                        {
                            StreetName = data.LiefAdresse.Strasse,
                            AdditionalStreetName = "",
                            CityName = data.LiefAdresse.Stadt,
                            PostalZone = data.LiefAdresse.PLZ,
                            CountrySubentity = "",
                            AddressLine = new AddressLineClass()
                            {
                                Line = ""
                            },
                            Country = new CountryClass()
                            {
                                IdentificationCode = data.LiefAdresse.Land
                            }
                        },
                    },
                    DeliveryParty = new DeliveryPartyClass()
                    {
                        PartyName = new PartyNameClass()
                        {
                            Name = data.LiefFirma
                        }
                    }
                };
            }

            //PaymentMeans
            invoice.PaymentMeans = new PaymentMeansClass() {
                PaymentMeansCode = "30",
                PayeeFinancialAccount = new PayeeFinancialAccountClass()
                {
                    ID = data.VerkIban,
                    Name = data.VerkKontoName,
                    FinancialInstitutionBranch = new FinancialInstitutionBranchClass()
                    {
                        ID = data.VerkBic
                    }
                }

            };

            //Zahlungsbedingungen
            invoice.PaymentTerms = new PaymentTermsClass() {
                Note = data.ZahlungNote
            };

            //Allowances/Charges
            invoice.AllowanceCharge = new List<AllowanceChargeClass>();

            // Each entry of Rabatten becomes one document-level allowance with its own tax
            // category. ChargeIndicator is always "false", so no entry is ever a charge. Rabatten
            // must be present; an empty array adds nothing, while the list itself is always
            // created.
            foreach (dynamic Rabatt in data.Rabatten){
                // MultiplierFactorNumeric, Amount and BaseAmount are taken as given and not
                // checked against each other, so the JSON must supply a consistent percentage,
                // discount value and base.
                var ac = new AllowanceChargeClass()
                {
                    ChargeIndicator = "false",
                    AllowanceChargeReasonCode = Rabatt.RabattCode,
                    AllowanceChargeReason = Rabatt.RabattBez,
                    MultiplierFactorNumeric = Rabatt.RabattProz,
                    Amount = new AmountClass()
                    {
                        currencyID = "EUR",
                        txt = Rabatt.RabattWert
                    },
                    BaseAmount = new AmountClass()
                    {
                        currencyID = "EUR",
                        txt = Rabatt.WertMitRabatt
                    },
                    TaxCategory = new TaxCategoryClass()
                    {
                        ID = Rabatt.MwstType,
                        Percent = Rabatt.Mwst,               
                        TaxScheme = new TaxSchemeClass() {
                            ID = "VAT"
                        }
                    }
                };
                // Allowances keep the order of Rabatten.
                invoice.AllowanceCharge.Add(ac);
            }

            //Zusammenfassung Steuern
            invoice.TaxTotal = new TaxTotalClass()
            {
                TaxAmount = new AmountClass()
                {
                    currencyID = "EUR",
                    txt = data.sumMwst
                },
                TaxSubTotal = new TaxSubtotalClass()
                {
                    TaxableAmount = new TaxableAmountClass()
                    {
                        currencyID = "EUR",
                        txt = data.sumNettoR
                    },
                    TaxAmount = new AmountClass()
                    {
                        currencyID = "EUR",
                        txt = data.sumMwst
                    },
                    TaxCategory = new TaxCategoryClass()
                    {
                        ID = data.MwstType,
                        Percent = data.Mwst,
                        TaxScheme = new TaxSchemeClass()
                        {
                            ID = "VAT"
                        }
                    }
                }
            };

            //SummePos
            invoice.LegalMonetaryTotal = new LegalMonetaryTotalClass()
            {
                LineExtensionAmount = new AmountClass()
                {
                    currencyID = "EUR",
                    txt = data.sumNetto,
                },
                TaxExclusiveAmount = new AmountClass()
                {
                    currencyID = "EUR",
                    txt = data.sumNettoR
                },
                TaxInclusiveAmount = new AmountClass()
                {
                    currencyID = "EUR",
                    txt = data.sumBruttoR
                },
                AllowanceTotalAmount = new AmountClass()
                {
                    currencyID = "EUR",
                    txt =  data.abschlag
                },
                ChargeTotalAmount = new AmountClass()
                {
                    currencyID = "EUR",
                    txt =  data.zuschlag
                },
                PayableAmount = new AmountClass()
                {
                    currencyID = "EUR",
                    txt = data.sumBruttoR
                }
            };

            //Loop Positionen
            invoice.InvoiceLine = new List<InvoiceLineClass>();

            // Positionen must be present; each element becomes exactly one InvoiceLine.
            foreach (dynamic Position in data.Positionen)
            {
                // ac stays null when the position has no positive discount, so that line carries
                // no line-level AllowanceCharge.
                AllowanceChargeClass ac = null;
                // RabattPosWert must be numeric for this comparison; 0 or a negative value skips
                // the line allowance. Example: RabattPosWert 5 with Preis 100 gives an allowance
                // of 5 EUR on a base of 100 EUR.
                if (Position.RabattPosWert > 0){
                    // The line allowance has no tax category; its base is the unit price Preis.
                    ac = new AllowanceChargeClass()
                    {
                        ChargeIndicator = "false",
                        AllowanceChargeReasonCode = Position.RabattPosCode,
                        AllowanceChargeReason = Position.RabattPosBez,
                        MultiplierFactorNumeric = Position.RabattPosProz,
                        Amount = new AmountClass()
                        {
                            currencyID = "EUR",
                            txt = Position.RabattPosWert
                        },
                        BaseAmount = new AmountClass()
                        {
                            currencyID = "EUR",
                            txt = Position.Preis
                        }
                    };
                }
                // Price always gets its own AllowanceCharge from RabattPosWert and Preis, even
                // when RabattPosWert is 0, so the price-level discount object exists on every
                // line. BaseQuantity is fixed at 1, so Preis is read as the price of one unit of
                // Einheit. LineExtensionAmount is taken from PosWert rather than computed from
                // Menge and Preis, so the JSON must supply the line total.
                var invoiceLine = new InvoiceLineClass()
                {
                    ID = Position.PosID,
                    InvoicedQuantity = new InvoicedQuantityClass()
                    {
                        unitCode = Position.Einheit,
                        qty = Position.Menge
                    },
                    LineExtensionAmount = new AmountClass()
                    {
                        currencyID = "EUR",
                        txt = Position.PosWert
                    },
                    AllowanceCharge = ac,
                    Item = new ItemClass()
                    {
                        Description = "",
                        Name = Position.Name,
                        SellersItemIdentification = new SellersItemIdentificationClass()
                        {
                            ID = Position.ArtId
                        },
                        CommodityClassification = "",
                        ClassifiedTaxCategory = new ClassifiedTaxCategoryClass()
                        {
                            ID = Position.MwstType,
                            Percent = Position.MwstWert,
                            TaxScheme = new TaxSchemeClass() {
                                ID = "VAT"
                            }
                        }
                    },
                    Price = new PriceClass()
                    {
                        PriceAmount = new AmountClass()
                        {
                            currencyID = "EUR",
                            txt = Position.Preis
                        },
                        BaseQuantity = new BaseQuantityClass()
                        {
                            unitCode = Position.Einheit,
                            txt = "1"
                        },
                        AllowanceCharge = new AllowanceChargeClass()
                        {
                            ChargeIndicator = "false",
                            Amount = new AmountClass()
                            {
                                currencyID = "EUR",
                                txt = Position.RabattPosWert
                            },
                            BaseAmount = new AmountClass()
                            {
                                currencyID = "EUR",
                                txt = Position.Preis
                            }
                        }
                    }
                    

                };
                // Lines are appended in the order of Positionen; PosID is copied as given, so
                // unique line IDs depend on the input.
                invoice.InvoiceLine.Add(invoiceLine);
            }
            

           


            //WriteXML
            var xmlNs = new XmlSerializerNamespaces();

            // Binds the ubl, cac and cbc prefixes to the namespace URIs held in Ubl, so the output
            // uses these prefixes instead of generated ones. Which element lands in which
            // namespace is decided by the model classes.
            xmlNs.Add("ubl", Ubl.Invoice);
            xmlNs.Add("cac", Ubl.Cac);
            xmlNs.Add("cbc", Ubl.Cbc);

            // The whole Invoice tree is written in one Serialize call, after all parts above are
            // filled; anything assigned later would not appear in the file.
            var serializer = new XmlSerializer(typeof(Invoice));
            // StreamWriter overwrites an existing file at xPath and writes UTF-8 by default; it is
            // disposed also when Serialize throws.
            using (TextWriter writer = new StreamWriter(xPath))
                serializer.Serialize(writer, invoice, xmlNs);
            // Reached only after serialization finished, so the method never returns false; any
            // failure before this point throws instead.
            return true;
        }
    }
}
