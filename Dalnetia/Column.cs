/*
 * Holds the settings of one grid column as plain settable properties; the column editor keeps a
 * list of these, which it reorders and binds to its data grid.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalnetia
{
    /// <summary>
    /// ComVisible(false) keeps this type out of the assembly's COM exports, unlike the two
    /// COM-visible classes beside it.
    /// </summary>
    [ComVisible(false)]
    public class Column
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Fieldname { get; set; }
        public int Width { get; set; }
        public string Picture { get; set; }
        public string Function { get; set; }
        public bool Visible { get; set; }
        public string Paint { get; set; }
        public System.Int32 Editortype { get; set; }
        public string Highlight { get; set; }
        public string Key { get; set; }
        public string Fontsize { get; set; }
        public string Fontstyle { get; set; }
        public string Datasource { get; set; }
    }
}
