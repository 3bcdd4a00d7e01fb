/*
 * Converts a delimited text file into an .xlsx workbook beside it, using Syncfusion XlsIO and a
 * COM-visible class. Each input line becomes one worksheet row and each separated field one cell,
 * written as text. It returns false after showing a message when the file is missing, and true
 * after saving.
 */
using Syncfusion.XlsIO;
using System;
using System.Text;
using System.IO;

namespace Dalnetia
{
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.Guid("5A496FB0-71CF-44F2-903B-2DB554FF42C2"),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ComSourceInterfaces(typeof(IExcel_Events))]

    public class Excel : IExcel
    {
        
        public bool ImportFromCsv(string sName, string trenn)
        {
            // The engine is disposed when the import ends, which releases its workbook.
            ExcelEngine excelEngine = new ExcelEngine();
            IApplication application = excelEngine.Excel;
            application.DefaultVersion = ExcelVersion.Excel2013;
            IWorkbook workbook = application.Workbooks.Create(1);
            IWorksheet worksheet = workbook.Worksheets[0];
            // The engine is already created here, so this early exit must dispose it itself.
            if (!File.Exists(sName))
            {
                System.Windows.MessageBox.Show("Datei existiert nicht");
                excelEngine.Dispose();
                return false;
            }
            using (StreamReader reader = new StreamReader(sName, System.Text.Encoding.Default))
            {                
                string line;
                // Every character of trenn counts as a separator, so ";," splits on both
                // semicolons and commas.
                var trennX = trenn.ToCharArray();
                int zeile = 1;
                while ((line = reader.ReadLine()) != null)
                {                    
                    // Split keeps empty fields, so "a;;b" fills three cells with the middle one
                    // empty.
                    var spalten = line.Split(trennX);
                    // Columns are addressed by number, so a line may have more than 26 fields.
                    int spalte = 1;
                    foreach (var item in spalten)
                    {                        
                        // Rows and columns are 1-based, and each value is stored as text without
                        // number or date conversion.
                        worksheet.Range[zeile, spalte].Text = item;
                        spalte++;
                    }
                    zeile++;
                }
            }
            // For example, C:\data\list.csv is saved as C:\data\list.xlsx.
            workbook.SaveAs(Path.ChangeExtension(sName, "xlsx"));
            excelEngine.Dispose();
            return true;
        }     
    }
}
