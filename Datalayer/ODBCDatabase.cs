/*
 * Wraps one ODBC connection, opened in the constructor through the fixed ODBCTest data source
 * name, and runs non-query SQL over it until Close. ODBC errors on open and any error in
 * ExecuteSQL go to LastError and the console instead of being thrown.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Data.OleDb;

namespace Datalayer
{
    public class ODBCDatabase
    {
        public String ServerIP;
        public String DataSource;
        public String ConnectionString;
        public OdbcConnection Database;
        public OdbcCommand SQLCommand;
        public String LastError = "";

        public ODBCDatabase()
        {
            try
            {
                // Server and DataSource are read and stored but take no part in the connection
                // string.
                ServerIP = ConfigurationManager.AppSettings["Server"];
                DataSource = ConfigurationManager.AppSettings["DataSource"];
                ConnectionString = @"Dsn=ODBCTest";
                Database = new OdbcConnection();
                Database.ConnectionString = ConnectionString;
                Database.Open();
            }
            catch (OdbcException ex)
            {
                Console.WriteLine("DalnetiaDatabase: {0}", ex.Message, "Datenbankfehler");
                // Unlike the dBase helper, the message is kept without the "DalnetiaDatabase: "
                // prefix.
                LastError = ex.Message;

            }
        }
        public Boolean
        ExecuteSQL(String Sql)
        {
            try
            {
                LastError = "";
                // Each call builds a new command on the shared connection and replaces SQLCommand;
                // a connection left unopened by the constructor makes execution throw, so the
                // method returns false.
                SQLCommand = new OdbcCommand(Sql, Database);
                SQLCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DalnetiaDatabase: {0}", ex.Message, "Datenbankfehler");
                LastError = ex.Message;
                return false;
            }
        }

        ~ODBCDatabase()
        {
        }
        public void Close()
        {
            Database.Close();
        }

    }
}
