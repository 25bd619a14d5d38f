// Stand-in for LinqToExcel (ExcelQueryFactory, Row, RowNoHeader, Cell): reads the sheets of an .xls
// or .xlsx file through NPOI. A row holds one cell per column up to the sheet's last used column.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;

namespace LinqToExcel
{
    public class ExcelQueryFactory
    {
        private readonly string fileName;

        public ExcelQueryFactory(string fileName)
        {
            this.fileName = fileName;
        }

        public IEnumerable<string> GetWorksheetNames()
        {
            IWorkbook workbook = Open();
            return Enumerable.Range(0, workbook.NumberOfSheets).Select(i => workbook.GetSheetName(i)).ToList();
        }

        /// <summary>Every row of the sheet, the first one included.</summary>
        public IQueryable<RowNoHeader> WorksheetNoHeader(string worksheetName)
        {
            return ReadRows(Open().GetSheet(worksheetName)).Select(cells => new RowNoHeader(cells)).AsQueryable();
        }

        /// <summary>The rows under the first row, which names the columns.</summary>
        public IQueryable<Row> Worksheet(int worksheetIndex)
        {
            return ToRows(ReadRows(Open().GetSheetAt(worksheetIndex)));
        }

        /// <summary>The first sheet, as Worksheet(0).</summary>
        public IQueryable<Row> Worksheet()
        {
            return Worksheet(0);
        }

        private IWorkbook Open()
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                return WorkbookFactory.Create(fs);
            }
        }

        private static IQueryable<Row> ToRows(List<List<Cell>> rows)
        {
            return rows.Skip(1).Select(cells => new Row(cells)).AsQueryable();
        }

        private static List<List<Cell>> ReadRows(ISheet sheet)
        {
            var rows = new List<List<Cell>>();
            int width = 0;
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row != null && row.LastCellNum > width)
                {
                    width = row.LastCellNum;
                }
            }
            DataFormatter formatter = new DataFormatter();
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                var cells = new List<Cell>();
                for (int c = 0; c < width; c++)
                {
                    ICell cell = row?.GetCell(c);
                    cells.Add(new Cell(CellValue(cell, formatter)));
                }
                rows.Add(cells);
            }
            return rows;
        }

        private static object CellValue(ICell cell, DataFormatter formatter)
        {
            if (cell == null || cell.CellType == CellType.Blank)
            {
                return null;
            }
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            if (type == CellType.Numeric)
            {
                if (DateUtil.IsCellDateFormatted(cell))
                {
                    return cell.DateCellValue;
                }
                return cell.NumericCellValue;
            }
            if (type == CellType.Boolean)
            {
                return cell.BooleanCellValue;
            }
            if (type == CellType.String)
            {
                // A formula's text result, as the sheet shows it.
                return cell.StringCellValue;
            }
            return formatter.FormatCellValue(cell);
        }
    }

    /// <summary>One cell; ToString gives its value as text ("" when empty).</summary>
    public class Cell
    {
        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }

        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
    }

    /// <summary>A row of cells by column position.</summary>
    public class RowNoHeader : List<Cell>
    {
        public RowNoHeader(IEnumerable<Cell> cells) : base(cells)
        {
        }
    }

    /// <summary>A data row under the header row, by column position.</summary>
    public class Row : List<Cell>
    {
        public Row(IEnumerable<Cell> cells) : base(cells)
        {
        }
    }
}
