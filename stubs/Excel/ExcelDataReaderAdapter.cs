// Stands in for ExcelDataReader version 2's reader: reads the sheets row by row through an
// ExcelDataReader 3.6 reader and builds the DataSet that version 2's AsDataSet returned.
using System;
using System.Data;

namespace Excel
{
    internal class ExcelDataReaderAdapter : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader _reader;

        public ExcelDataReaderAdapter(ExcelDataReader.IExcelDataReader reader)
        {
            _reader = reader;
        }

        public bool IsFirstRowAsColumnNames { get; set; }

        public DataSet AsDataSet()
        {
            var dataSet = new DataSet();
            _reader.Reset();
            do
            {
                var table = new DataTable(_reader.Name);
                bool first = true;
                while (_reader.Read())
                {
                    if (first)
                    {
                        first = false;
                        for (int i = 0; i < _reader.FieldCount; i++)
                        {
                            string name = IsFirstRowAsColumnNames ? Convert.ToString(_reader.GetValue(i)) : null;
                            if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                            {
                                name = "Column" + i;
                            }
                            table.Columns.Add(name, typeof(object));
                        }
                        if (IsFirstRowAsColumnNames)
                        {
                            continue;
                        }
                    }
                    var row = table.NewRow();
                    for (int i = 0; i < table.Columns.Count && i < _reader.FieldCount; i++)
                    {
                        row[i] = _reader.GetValue(i) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
                dataSet.Tables.Add(table);
            }
            while (_reader.NextResult());
            return dataSet;
        }

        public void Close()
        {
            _reader.Close();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
