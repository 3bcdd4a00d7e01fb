/*
 * One discount group with a numeric id, a name and a decimal discount.
 */
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class DiscountGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Discount { get; set; }
    }
}
