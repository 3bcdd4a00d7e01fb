/*
 * Describes one product image: its file name, primary and visibility flags, and alt text in en and
 * de.
 */
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class Images
    {
        public string filename { get; set; }
        public bool isPrimary { get; set; }
        public bool isVisible { get; set; }
        public LangTxt imageAltText { get; set; }
    }
}
