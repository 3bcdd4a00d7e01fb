/*
 * Holds status entries with names in two languages, plus tax classes that each carry a list of tax
 * rates.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class GamStatus
    {
        public int id { get; set; }
        /// <summary>
        /// names is a LangTxt, so only the en and de texts are kept.
        /// </summary>
        public LangTxt names { get; set; }
    }

    [ComVisible(false)]
    public class GamTaxes
    {
        public int id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Stays null if the JSON has no taxRates array.
        /// </summary>
        public List<GamTaxRates> taxRates { get; set; }
    }

    [ComVisible(false)]
    public class GamTaxRates
    {
        public int id { get; set; }
        public int taxZoneId { get; set; }
        public int taxClassId { get; set; }
        /// <summary>
        /// taxRate is decimal, so rates keep their fractional part.
        /// </summary>
        public decimal taxRate { get; set; }
        public string description { get; set; }
    }
}
