/*
 * Holds an untyped observable list of items. It raises a change notification only when the list
 * instance itself is replaced, not when items inside it are added or removed.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

using VALRENO;

namespace VO3.BusinessObjects.Schema
{
    [DataContract]
    public class DataTableSchema : VALRENOObject, INotifyPropertyChanged
    {
        #region constructors
        public DataTableSchema()
        {
            // Because the constructor creates an empty collection, Items is non-null on a newly
            // constructed object.
            this._itemsField = new ObservableCollection<Object>();
        }
        #endregion constructors


        #region properties
        private ObservableCollection<Object> _itemsField;

        [DisplayName("Items")]
        [Description("")]
        [DataMember()]
        public ObservableCollection<Object> Items
        {
            get { return this._itemsField; }
            set
            {

                if ((this._itemsField != null))
                {
                    // ObservableCollection does not override Equals, so this is a reference test.
                    // Assigning the same instance does nothing, a different instance with
                    // identical contents still replaces the list, and null is accepted because
                    // Equals(null) is false.
                    if ((this._itemsField.Equals(value) != true))
                    {
                        this._itemsField = value;
                        this.OnPropertyChanged("Items");
                    }
                }
                else
                {
                    // When the field is null, any value is stored and announced, including null
                    // again.
                    this._itemsField = value;
                    this.OnPropertyChanged("Items");
                }
            }
        }


        #endregion properties
    }
}
