// Replacement for Syncfusion.XlsIO, which no registry serves: the members Excel.cs uses (engine, application,
// workbooks, worksheets, Range[..].Text by address or row and column, SaveAs), handed on to the served EPPlus, which writes the xlsx file.
using System;
using System.IO;
using OfficeOpenXml;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion
    {
        Excel97to2003,
        Excel2007,
        Excel2010,
        Excel2013,
    }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook Create(int sheets);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        void SaveAs(string fileName);
    }

    public interface IWorksheets
    {
        IWorksheet this[int index] { get; }
    }

    public interface IWorksheet
    {
        IRange Range { get; }
    }

    public interface IRange
    {
        IRange this[string address] { get; }
        IRange this[int row, int column] { get; }
        string Text { get; set; }
    }

    public class ExcelEngine : IDisposable
    {
        public IApplication Excel { get; } = new Application();

        /// <summary>
        /// Disposing the engine does nothing in this stub.
        /// </summary>
        public void Dispose()
        {
        }

        private class Application : IApplication, IWorkbooks
        {
            /// <summary>
            /// DefaultVersion is never read: SaveAs always writes xlsx through EPPlus, whereas
            /// Syncfusion writes binary xls for Excel97to2003.
            /// </summary>
            public ExcelVersion DefaultVersion { get; set; } = ExcelVersion.Excel2013;
            public IWorkbooks Workbooks => this;

            public IWorkbook Create(int sheets)
            {
                return new Workbook(sheets);
            }
        }

        private class Workbook : IWorkbook, IWorksheets
        {
            private readonly ExcelPackage package = new ExcelPackage();

            public Workbook(int sheets)
            {
                for (int i = 1; i <= sheets; i++) package.Workbook.Worksheets.Add("Sheet" + i);
            }

            public IWorksheets Worksheets => this;

            public IWorksheet this[int index] => new Worksheet(package.Workbook.Worksheets[index + 1].Cells);

            public void SaveAs(string fileName)
            {
                package.SaveAs(new FileInfo(fileName));
            }
        }

        private class Worksheet : IWorksheet, IRange
        {
            private readonly ExcelRange cells;

            public Worksheet(ExcelRange cells)
            {
                this.cells = cells;
            }

            public IRange Range => this;

            public IRange this[string address] => new Worksheet(cells[address]);

            public IRange this[int row, int column] => new Worksheet(cells[row, column]);

            public string Text
            {
                get { return cells.Text; }
                set { cells.Value = value; }
            }
        }
    }
}
