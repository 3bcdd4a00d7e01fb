/*
 * Plain record of a delivery-related address with contact data. Only Id and CustomerId are ints
 * and Datum is a DateTime; all other members are strings.
 */
using System;
using System.Runtime.InteropServices;

namespace Gambio.MelvetorModel
{
    [ComVisible(false)]
    public class LieferAdresse
    {
        public int Id { get; set; }
        /// <summary>
        /// Datum is non-nullable, so an unset value stays at DateTime.MinValue.
        /// </summary>
        public DateTime Datum { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string AdressZusatz { get; set; }
        public string Street { get; set; }
        public string Postal { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// CustomerId is a bare int, with no reference to a Customer object.
        /// </summary>
        public int CustomerId { get; set; }
        public string Duration { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Lieferschein { get; set; }
        public string Neutral { get; set; }
    }
}
