/*
 * A DataSet that walks the rows of its first table with a cursor: Prepare points Fields at the row
 * at Position, and Next moves it forward.
 */
using System.Data;
using System.Data.Odbc;

namespace Datalayer
{
    public class Rowset: DataSet
    {
        public DataRow Fields;
        public int Position;

        public Rowset()
        {
           Position = 0;
        }

        public bool Prepare()
        {
            if (Count() > 0)
            {
                Fields = Tables[0].Rows[Position];
                return true;
            }
            else
            {
                return false;
            }
        }

        public int Count()
        {
            return Tables[0].Rows.Count;
        }

        /// <summary>
        /// At the last row Next undoes the increment and returns false, so Position stays on a real
        /// row; with 3 rows, Position 2 becomes 3, fails 3 &lt; 3, and goes back to 2.
        /// </summary>
        public bool Next()
        {
            Position ++;
            if (Position < Count())
            {
                Prepare();
                return true;
            }
            else
            {
                Position --;
                return false; 
            }
        }
    }
}
