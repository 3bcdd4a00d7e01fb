/*
 * COM contract that mirrors common StringBuilder members for editing text, plus two formatting
 * methods that take price and quantity as decimals.
 */
using System;

namespace Dalnetia
{
    /// <summary>
    /// Interface for a C#"like" stringbuilder wrapper
    /// </summary>
    [System.Runtime.InteropServices.Guid("f70c42b3-62e0-4581-92d2-3aebc3ed1197")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IStringBuilderWrapper
    {
        int Length { get; }
        int MaxCapacity { get; }
        void Append(string newString);
        void Insert(int index, string newString);
        void Remove(int index, int length);
        void Replace(string oldString, string newString);
        void Clear();
       
        /// <summary>
        /// ToString is redeclared because a COM interface exposes only its own declared members,
        /// not those inherited from object.
        /// </summary>
        string ToString();

       string eBayFormat(string name, string itemid, decimal price, decimal qty);

       string GambioFormat(decimal price, decimal qty);
    }

}
