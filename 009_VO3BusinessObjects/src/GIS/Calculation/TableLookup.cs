/*
 * A named lookup table whose rows live in a DataTable; each instance gets a fresh Guid, and the
 * setters report old and new values to SetModified before storing them and raising change
 * notification.
 */
using System;
using System.Runtime.Serialization;
using VALRENO;
using System.Data;


namespace VO3.BusinessObjects.GIS.Calculation
{
    [DataContract]
    public class TableLookup : VALRENOObject
    {
        [DataMember]
        private Guid _id;
        [DataMember]
        private string _name;

        public TableLookup(string name)
        {
            _id = Guid.NewGuid();
            _name = name;
        }

        public Guid Id
        {
            get { return _id; }
            set { SetModified(_id, value); _id = value; OnPropertyChanged("Id"); }
        }

        public string Name
        {
            get { return _name; }
            set { SetModified(_name, value); _name = value; OnPropertyChanged("Name"); }
        }

        [DataMember]
        private DataTable _values;
        public DataTable Values
        {
            get
            {
                // A null table is replaced on first read by an empty table holding a single Field
                // column, so callers always receive a table.
                if (_values == null)
                {
                    _values = new DataTable();
                    _values.Columns.Add(new DataColumn("Field"));
                }
                return _values;
            }
            set { SetModified(_values, value); _values = value; OnPropertyChanged("Values"); }
        }
    }
}
