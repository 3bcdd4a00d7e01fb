/*
 * Builds SELECT, UPDATE and INSERT text through ToString from a table name and parallel field and
 * value lists filled by AddField. UPDATE and INSERT render each value as an SQL literal chosen by
 * its runtime type, while WHERE and ORDER BY text is inserted exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Datalayer
{
    public class SQLStatement
    {
        public string Table;
        public List<string> Fields = new List<string>();
        public List<object> Values = new List<object>();

        /// <summary>
        /// Fields and Values stay index-aligned; the return value is the count after adding, which
        /// is the new field's 1-based position.
        /// </summary>
        public int AddField(string FieldName, object Value)
        {
            Fields.Add(FieldName);
            Values.Add(Value);
            return Fields.Count();
        }
    }

    public class SQLSelect : SQLStatement
    {
        public string Where = "";
        public string OrderBy = "";

        public override string ToString()
        {
            // Fields are joined with commas and Where and OrderBy are pasted in unchanged, each
            // clause only when non-empty; fields a,b on table t with OrderBy a give SELECT a,b
            // FROM t ORDER BY a.
            if (Where.Length > 0)
                return "SELECT " + string.Join(",", Fields) + " FROM " + Table
                + " WHERE " + Where + (OrderBy.Length > 0 ? " ORDER BY " + OrderBy : "");
            else
                return "SELECT " + string.Join(",", Fields) + " FROM " + Table + (OrderBy.Length > 0 ? " ORDER BY " + OrderBy : "");
        }
    }

    public class SQLUpdate : SQLStatement
    {
        public string Where = "";

        public override string ToString()
        {
            string Set = "";
            // Each rendered value is followed by a comma unless it is the last entry in Values.
            for (int i = 0; i < Fields.Count(); i++)
            {
                Set = Set + Fields[i] + "=";
                // Strings are quoted with embedded quotes doubled, so O'Neil becomes 'O''Neil';
                // dates use the invariant yyyy-MM-dd HH:mm:ss form; double and decimal get four
                // decimals, so 2.5m gives 2.5000; bool prints True or False; null matches no is
                // test and reaches the last branch as NULL.
                if (Values[i] is string)
                    Set = Set + "'" + Values[i].ToString().Replace("'", "''") + "'" + (i + 1 < Values.Count() ? "," : "");
                else
                    if (Values[i] is DateTime)
                        Set = Set + "'" + ((DateTime)Values[i]).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'" + (i + 1 < Values.Count() ? "," : "");
                    else
                        if (Values[i] is double || Values[i] is decimal)
                            Set = Set + Convert.ToDouble(Values[i]).ToString("0.0000", CultureInfo.InvariantCulture) + (i + 1 < Values.Count() ? "," : "");
                        else
                            if (Values[i] is int)
                                Set = Set + Values[i].ToString() + (i + 1 < Values.Count() ? "," : "");
                            else
                                if (Values[i] is bool)
                                    Set = Set + Values[i].ToString() + (i + 1 < Values.Count() ? "," : "");
                                else
                                    if (Values[i] == null)
                                        Set = Set + "NULL" + (i + 1 < Values.Count() ? "," : "");
            }
            // The WHERE keyword is always appended, followed by whatever Where holds.
            return "UPDATE " + Table + " SET " + Set + " WHERE " + Where;
        }
    }

    public class SQLInsert : SQLStatement
    {
        public SQLInsert()
        {
        }

        public override string ToString()
        {
            string SqlFields = "";
            string SqlValues = "";
            // Column names and literals are built in step using the same type rules as SQLUpdate;
            // fields a,b with values 1 and null on table t give INSERT INTO t (a,b) VALUES
            // (1,NULL).
            for (int i = 0; i < Fields.Count(); i++)
            {
                SqlFields = SqlFields + Fields[i] + (i + 1 < Fields.Count() ? "," : "");
                if (Values[i] is string)
                    SqlValues = SqlValues + "'" + Values[i].ToString().Replace("'", "''") + "'" + (i + 1 < Values.Count() ? "," : "");
                else
                    if (Values[i] is DateTime)
                        SqlValues = SqlValues + "'" + ((DateTime)Values[i]).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'" + (i + 1 < Values.Count() ? "," : "");
                    else
                        if (Values[i] is double || Values[i] is decimal)
                            SqlValues = SqlValues + Convert.ToDouble(Values[i]).ToString("0.0000", CultureInfo.InvariantCulture) + (i + 1 < Values.Count() ? "," : "");
                        else
                            if (Values[i] is int)
                                SqlValues = SqlValues + Values[i].ToString() + (i + 1 < Values.Count() ? "," : "");
                            else
                                if (Values[i] is bool)
                                    SqlValues = SqlValues + Values[i].ToString() + (i + 1 < Values.Count() ? "," : "");
                                else
                                    if (Values[i] == null)
                                        SqlValues = SqlValues + "NULL" + (i + 1 < Values.Count() ? "," : "");
            }
            return "INSERT INTO " + Table + " (" + SqlFields + ") VALUES (" + SqlValues + ")";
        }
    }
}
