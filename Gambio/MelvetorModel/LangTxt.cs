/*
 * Per-language values with slots for only en and de. Json.NET ignores other language keys by
 * default. LangInt holds integers, such as Product.viewedCount.
 */
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class LangTxt
    {
        public string en { get; set; }
        public string de { get; set; }
    }

    [ComVisible(false)]
    public class LangInt
    {
        public int en { get; set; }
        public int de { get; set; }
    }
}
