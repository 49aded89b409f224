// Stands in for ExcelDataReader version 2's entry point (namespace Excel): hands the reading on to
// the ExcelDataReader 3.6 package.
using System.IO;

namespace Excel
{
    public static class ExcelReaderFactory
    {
        /// <summary>Reader of a binary workbook (.xls).</summary>
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new ExcelDataReaderAdapter(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }
    }
}
