/*
 * Base type for named, ordered data objects that are serialized by data contract and identified
 * only by a Guid. Equals and GetHashCode both read Id, and the Id getter swaps an empty Guid for a
 * new one, so every object has an identity. The Id, Name and Description setters pass the old and
 * new value to SetModified before overwriting. Order and Name also raise a notification for
 * DisplayName, because that text is built from both of them.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using VALRENO;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.SWMM")]
    public class BaseDataObject : VALRENOObject
    {
        /// <summary>
        /// -1 means no order has been recorded yet, and the Order setter tests for exactly that
        /// value.
        /// </summary>
        [DataMember]
        private int _previousOrder = -1;

        [Browsable(false)]
        public int PreviousOrder
        {
            get { return _previousOrder; }
            set { _previousOrder = value; }
        }

        [DataMember]
        private int _order;

        [Browsable(false)]
        public int Order
        {
            get { return _order; }
            set
            {
                if (Order == value)
                    return;

                // Worked through from a new object: setting Order to 3 makes PreviousOrder 3 as
                // well, and then setting Order to 5 makes PreviousOrder 3 and Order 5.
                if (_previousOrder == -1)
                    _previousOrder = value;
                else
                    _previousOrder = _order;

                _order = value;
                OnPropertyChanged("Order");
                OnPropertyChanged("DisplayName");
            }
        }

        [Browsable(false)]
        public string DisplayName
        {
            get
            {
                // With Order 3 and Name "Pump" this yields "3 - Pump".
                return string.Format("{0} - {1}", Order, Name);
            }
        }




        #region constructors
        protected BaseDataObject()
        {
            _id = Guid.NewGuid();
            // Name defaults to the runtime class name, so an instance of a derived type starts out
            // named after its own type.
            _name = GetType().Name;
        }
        #endregion constructors


        #region properties
        [DataMember]
        private Guid _id;

        [Browsable(false)]
        public Guid Id
        {
            get
            {
                // An empty Guid is replaced the first time it is read, so this getter never
                // returns Guid.Empty.
                if (_id == Guid.Empty)
                    _id = Guid.NewGuid();

                return _id;
            }
            set
            {
                // SetModified receives the field before it is overwritten; if the two lines were
                // swapped, it would be given the new value twice.
                SetModified(this, "Id", _id, value);
                _id = value;
            }
        }

        [DataMember]
        protected string _name;

        [DisplayName("Name")]
        [Category("Parameter")]
        [PropertyOrder(1)]
        public virtual string Name
        {
            get { return _name; }
            set
            {
                SetModified(this, "Name", _name, value);
                _name = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("DisplayName");
            }
        }

        [DataMember]
        private string _description;

        [DisplayName("Description")]
        [Category("Parameter")]
        [PropertyOrder(2)]
        public string Description
        {
            get { return _description; }
            set
            {
                SetModified(this, "Description", _description, value);
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [Browsable(false)]
        public Scenario Scenario { get; set; }

        #endregion properties



        #region methods
        public override bool Equals(Object obj)
        {
            bool result = false;
            // Null and any object that is not a BaseDataObject compare unequal, while objects of
            // different derived types that share an Id compare equal.
            if (obj is BaseDataObject)
                result = ((BaseDataObject)obj).Id == Id;

            return result;
        }

        public override int GetHashCode()
        {
            // The hash comes from Id to match Equals, so Id should not change while the object
            // sits in a hash-based collection.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
        #endregion methods
    }
}
