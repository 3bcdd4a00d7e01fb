/*
 * Holds its own dBaseDatabase instance in Database, created by the constructor.
 */
using System.Data.Odbc;
using System.Data.OleDb;

namespace Datalayer
{
    public class DalnetiaDatabase : dBaseDatabase
    {
        public dBaseDatabase Database;

        public DalnetiaDatabase()
        {
            Database = new dBaseDatabase();
        }
    }
}
