/*
 * Reads and writes grid column layouts stored as "grid" elements in an XML layout file, keeps a
 * COM-visible text buffer with two fixed-width price and stock formatters, and holds a socket
 * client. GetColumns fills the collection from the grid whose name matches, and SaveColumns writes
 * the current items back as one replacement grid of that name. The caller passes the grid's font
 * size, type and indicator to SaveColumns. Each call loads the file anew, so the two share no XML
 * state, only the collection items.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Runtime.CompilerServices;

namespace Dalnetia {
    /// <summary>
    /// As an ObservableCollection, it notifies bound views: ClearItems in GetColumns raises a
    /// reset, and each Add raises one add notification.
    /// </summary>
    [ComVisible( false )]
    public class ColumnCollection: 
           ObservableCollection<Column> {
        /// <summary>
        /// GetColumns sets these three from the matching grid; a missing fontsize or type gives an
        /// empty string, and a missing indicator gives false.
        /// </summary>
        public string FntSize { get; set; }
        public bool Indicator { get; set; }
        public string GridType { get; set; }
        public ColumnCollection() {
        }

        /// <summary>
        /// Every grid element in the document is scanned, wherever it sits. If several share the
        /// name, the properties end up from the last one and the columns of all of them are
        /// appended in document order. If none matches, the collection is left empty and the
        /// properties unchanged.
        /// </summary>
        public void GetColumns( string file, string grdname ) {
            ClearItems();
            XmlDocument layout = new XmlDocument();
            layout.Load( file );
            XmlNodeList grids = layout.GetElementsByTagName( "grid" );
            int m = grids.Count;
            for( var i = 0; i <= m - 1; i++ ) {
              // A grid with no name attribute makes GetNamedItem return null, so this comparison
              // throws; the match is exact and case-sensitive.
              if( grids[ i ].Attributes.GetNamedItem( "name" ).Value == grdname ) {
                FntSize = grids[ i ].Attributes.GetNamedItem( "fontsize" ) == null
                  ? "" : grids[ i ].Attributes.GetNamedItem( "fontsize" ).Value;
                // Convert.ToBoolean accepts "True" or "false" in any letter case and throws
                // FormatException on other text such as "1".
                Indicator = grids[ i ].Attributes.GetNamedItem( "indicator" )!=null &&
                  Convert.ToBoolean( grids[ i ].Attributes.GetNamedItem( "indicator" ).Value );
                GridType = grids[ i ].Attributes.GetNamedItem( "type" ) == null
                  ? "" : grids[ i ].Attributes.GetNamedItem( "type" ).Value;
                // The foreach casts each child node to XmlElement, so a grid may hold only element
                // children; an XML comment inside it would throw InvalidCastException.
                foreach( XmlElement g in grids[ i ].ChildNodes ) {
                  Column element = new Column();
                  // The attributes id through paint are required: a missing one yields null, and
                  // the .Value access throws with the columns read so far already in the
                  // collection.
                  element.Id = g.Attributes.GetNamedItem( "id" ).Value;
                  element.Name = g.Attributes.GetNamedItem( "name" ).Value;
                  element.Fieldname = g.Attributes.GetNamedItem( "fieldname" ).Value;
                  // Width must parse as an Int32; empty text or "12.5" throws FormatException.
                  element.Width = Convert.ToInt32( g.Attributes.GetNamedItem( "width" ).Value );
                  element.Picture = g.Attributes.GetNamedItem( "picture" ).Value;
                  element.Function = g.Attributes.GetNamedItem( "function" ).Value;
                  // Only the exact text "True" counts as visible, matching what SaveColumns
                  // writes; "true" reads as false.
                  element.Visible = g.Attributes.GetNamedItem( "visible" ).Value == "True";
                  element.Paint = g.Attributes.GetNamedItem( "paint" ).Value;
                  // The remaining attributes are optional and default to 0 or an empty string, so
                  // grids lacking them still load.
                  element.Editortype = g.Attributes.GetNamedItem( "editortype" ) == null
                    ? 0 : Convert.ToInt32( g.Attributes.GetNamedItem( "editortype" ).Value );
                  element.Highlight = g.Attributes.GetNamedItem( "highlight" ) == null
                    ? "" : g.Attributes.GetNamedItem( "highlight" ).Value;
                  element.Key = g.Attributes.GetNamedItem( "key" ) == null
                    ? "" : g.Attributes.GetNamedItem( "key" ).Value;
                  element.Fontsize = g.Attributes.GetNamedItem( "fontsize" ) == null
                    ? "" : g.Attributes.GetNamedItem( "fontsize" ).Value;
                  element.Fontstyle = g.Attributes.GetNamedItem( "fontstyle" ) == null
                    ? "" : g.Attributes.GetNamedItem( "fontstyle" ).Value;
                  element.Datasource = g.Attributes.GetNamedItem( "datasource" ) == null
                     ? "" : g.Attributes.GetNamedItem( "datasource" ).Value;
                  this.Add( element );
                }
              }
            }
        }

        /// <summary>
        /// The file must contain a layout element. The first one receives the grid, and every
        /// matching grid must be its direct child, or RemoveChild throws ArgumentException.
        /// </summary>
        public void SaveColumns( string file, string grdname, string fontsize, bool? indicator, string grdtype ) {
            XmlDocument layout = new XmlDocument();
            layout.Load( file );
            XmlElement newlayout = ( XmlElement )layout.GetElementsByTagName( "layout" )[ 0 ];
            // One new grid takes the place of every grid of that name, or is added if there is none.
            XmlElement grid = layout.CreateElement( "grid" );
            XmlNodeList grids = layout.GetElementsByTagName( "grid" );
            // The list follows the document, so it is walked backwards while grids are removed.
            for( var i = grids.Count - 1; i >= 0; i-- ) {
                if( grids[ i ].Attributes.Count > 0  && grids[ i ].Attributes[ "name" ].Value == grdname ) {
                    newlayout.RemoveChild( grids[ i ] );
                    // Appending a node already in the tree only moves it, so however many grids
                    // matched, one new grid remains.
                    newlayout.AppendChild( grid );
                }
            }
            // Every column attribute is written, empty ones included, so GetColumns finds them all
            // on reload; Width 120 goes out as "120" and reads back through Convert.ToInt32.
            foreach( Column element in this.Items ) {
                XmlElement newcolumn = layout.CreateElement( "column" );
                XmlAttribute id = layout.CreateAttribute( "id" );
                id.Value = element.Id;
                newcolumn.Attributes.Append( id );

                XmlAttribute name = layout.CreateAttribute( "name" );
                name.Value = element.Name;
                newcolumn.Attributes.Append( name );

                XmlAttribute fieldname = layout.CreateAttribute( "fieldname" );
                fieldname.Value = element.Fieldname;
                newcolumn.Attributes.Append( fieldname );

                XmlAttribute width = layout.CreateAttribute( "width" );
                width.Value = element.Width.ToString();
                newcolumn.Attributes.Append( width );

                XmlAttribute picture = layout.CreateAttribute( "picture" );
                picture.Value = element.Picture;
                newcolumn.Attributes.Append( picture );

                XmlAttribute function = layout.CreateAttribute( "function" );
                function.Value = element.Function;
                newcolumn.Attributes.Append( function );

                XmlAttribute visible = layout.CreateAttribute( "visible" );
                visible.Value = element.Visible == true ? "True" : "False";
                newcolumn.Attributes.Append( visible );

                XmlAttribute paint = layout.CreateAttribute( "paint" );
                paint.Value = element.Paint;
                newcolumn.Attributes.Append( paint );

                XmlAttribute editortype = layout.CreateAttribute( "editortype" );
                editortype.Value = element.Editortype.ToString();
                newcolumn.Attributes.Append( editortype );

                XmlAttribute highlight = layout.CreateAttribute( "highlight" );
                highlight.Value = element.Highlight;
                newcolumn.Attributes.Append( highlight );

                XmlAttribute key = layout.CreateAttribute( "key" );
                key.Value = element.Key;
                newcolumn.Attributes.Append( key );

                XmlAttribute fntsize = layout.CreateAttribute( "fontsize" );
                fntsize.Value = element.Fontsize;
                newcolumn.Attributes.Append( fntsize );

                XmlAttribute fntstyl = layout.CreateAttribute( "fontstyle" );
                fntstyl.Value = element.Fontstyle;
                newcolumn.Attributes.Append( fntstyl );

                XmlAttribute datasource = layout.CreateAttribute( "datasource" );
                datasource.Value = element.Datasource;
                newcolumn.Attributes.Append( datasource );

                grid.AppendChild( newcolumn );
            }
            XmlAttribute newName = layout.CreateAttribute( "name" );
            newName.Value = grdname;
            grid.Attributes.Append( newName );
            XmlAttribute newFontsize = layout.CreateAttribute( "fontsize" );
            newFontsize.Value = fontsize;
            grid.Attributes.Append( newFontsize );
            XmlAttribute newType = layout.CreateAttribute( "type" );
            newType.Value = grdtype;
            grid.Attributes.Append( newType );
            XmlAttribute newIndicator = layout.CreateAttribute( "indicator" );
            // A null indicator is saved as "False", which GetColumns reads back as false.
            newIndicator.Value = indicator == true ? "True" : "False";
            grid.Attributes.Append( newIndicator );
            // This adds the grid when no grid had the name; otherwise it is already the last child
            // and stays there, so a saved grid always moves to the end of the layout.
            newlayout.AppendChild( grid );
            layout.AppendChild( newlayout );
            // The file is overwritten in place.
            layout.Save( file );
        }
    } // Klasse ColumnCollection

    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through
    /// IStringBuilderWrapper, and IStringBuilderWrapper_Events is declared as its event source.
    /// </summary>
    [ComVisible( true )]
    [Guid( "9a4ecf6e-0363-497f-ba90-a46906d3512c" )]
    [ClassInterface( ClassInterfaceType.None )]
    [ComSourceInterfaces( typeof( IStringBuilderWrapper_Events ) )]
    public class StringBuilderWrapper: IStringBuilderWrapper {
        private readonly StringBuilder StringBuilder = new StringBuilder(); // the StringBuilder we want to expose
        public int Length => StringBuilder.Length;
        public int MaxCapacity => StringBuilder.MaxCapacity;
  
        /// <summary>
        /// These methods return void, so callers cannot chain them; Insert and Remove throw
        /// ArgumentOutOfRangeException for positions outside the current text.
        /// </summary>
        public void Append( string newString ) => StringBuilder.Append( newString );
  
        public void Insert( int index, string newString ) => StringBuilder.Insert( index, newString );
  
        public void Remove( int index, int length ) => StringBuilder.Remove( index, length );
  
        public void Replace( string oldString, string newString ) => StringBuilder.Replace( oldString, newString );
  
        public void Clear() => StringBuilder.Clear();

        /// <summary>
        /// The name is left-aligned in 8 characters, and the other values are right-aligned in 14,
        /// using current-culture number formatting. Wider values are not cut, so the line grows;
        /// name "Ab" becomes "Ab" plus six spaces. The result is returned and the buffer is left
        /// untouched.
        /// </summary>
        public string eBayFormat( string name, string itemid, decimal price, decimal qty  ) {
            return string.Format( "{0,-8}: {1,14} Preis: {2,14:N2} Lagerbestand: {3,14:N0}", name, itemid, price, qty );
        }
        /// <summary>
        /// The article field is always 32 spaces, so lines line up; the price keeps two decimals
        /// and the stock none. Like eBayFormat, this leaves the buffer untouched.
        /// </summary>
        public string GambioFormat( decimal price, decimal qty ) {
            return string.Format( "Artikel: {0,32} Preis: {1,14:N2} Lagerbestand: {2,14:N0}", "".PadRight(32), price, qty );
        }
        public override string ToString() {
            return StringBuilder.ToString();
        }

    } // StringBuilderWrapper


    /// <summary>
    /// Holds one TcpClient created unconnected at construction; callers connect, use and dispose it
    /// through the public field.
    /// </summary>
    internal class TCPClient {
        public System.Net.Sockets.TcpClient Client;
        public TCPClient() => Client = new System.Net.Sockets.TcpClient();
    } // TCPClient

} // Dalnetia
