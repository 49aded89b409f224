// Stands in for ExcelDataReader version 2's IExcelDataReader (namespace Excel): the members the
// code uses, read through the ExcelDataReader 3.6 package.
using System;
using System.Data;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        /// <summary>When true, AsDataSet takes each sheet's first row as its column names.</summary>
        bool IsFirstRowAsColumnNames { get; set; }

        /// <summary>Every sheet of the workbook as one DataTable named after the sheet.</summary>
        DataSet AsDataSet();

        void Close();
    }
}
