/*
 * Holds a lookup table whose rows are keyed by the text in a "Field" column, and reads a decimal
 * from a named column of the first row that matches a field value. A missing column, a missing row
 * or an unconvertible cell gives 0.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ThirdParty.Logger;
using System.Data;

namespace VO3.BusinessObjects.GIS.Calculation.VariableType
{
    [DataContract]
    public class LookupVariable : Variable
    {
        [DataMember]
        private DataTable _values;
        public DataTable Values
        {
            get
            {
                // Created on first read with only the key column; value columns must be added
                // before GetValue can find any.
                if (_values == null)
                {
                    _values = new DataTable("LookupValues");
                    _values.Columns.Add(new DataColumn("Field"));
                }
                return _values;
            }
            set
            {
                SetModified(_values, value);
                _values = value;
                OnPropertyChanged("Values");
            }
        }

        public LookupVariable(string name, GenericMap map, System.Collections.ObjectModel.ObservableCollection<Formula> formulas = null) : base(name, map, formulas) { }

        public decimal GetValue(string column, string field)
        {
            decimal value = new decimal();
            try
            {
                int index;

                if ((index = Values.Columns.IndexOf(column)) != -1)
                {
                    // Single quotes are doubled for the filter expression, so field "a'b" becomes
                    // Field='a''b'. The field is trimmed here, but the column is not.
                    DataRow[] rows = Values.Select(string.Format("Field='{0}'", field.Trim().Replace("'", "''")));
                    if (rows != null && rows.Length != 0)
                    {
                        value = Convert.ToDecimal(rows[0][index]);
                    }
                }
            }
            catch(Exception err)
            {
                Logger.Log.Debug(err);
            }
            return value;
        }

        /// <summary>
        /// Takes field first, then column, the reverse of GetValue's order; both are trimmed here.
        /// </summary>
        public decimal this[string field, string column]
        {
            get { return GetValue(column.Trim(), field.Trim()); }
        }

        public override string this[string columnName]
        {
            get 
            {
                // An empty array of trim characters makes TrimEnd remove trailing white space from
                // the base text.
                return base[columnName].TrimEnd(new char[] { });
            }
        }
    }
}
