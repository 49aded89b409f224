/*
 * Abstract base for items that carry a Guid Id, a Name and a Description, exposed to a property
 * grid, to data contract serialization and to an entity mapping. Each instance gets a fresh Guid
 * when it is constructed. The Name and Description setters report real changes through SetModified
 * and OnPropertyChanged. IsEditingName is an unmapped flag that the Name setter resets.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VO3.BusinessObjects.Interfaces;

namespace VO3.BusinessObjects.Data
{
   [CategoryOrder("General", 0)]
    [CategoryOrder("Parameter", 1)]
    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class ClimateDatabaseItem : VALRENOObject, IEditableItem
    {
        /// <summary>
        /// Only fields marked DataMember are in the data contract, so _isEditingName is not carried
        /// by contract serialization.
        /// </summary>
        [DataMember]
        private Guid _id;
        [DataMember]
        private string _name;
        [DataMember]
        private string _description;



        private bool _isEditingName;

        public ClimateDatabaseItem()
        {
            _id = Guid.NewGuid();

        }

        /// <summary>
        /// Chains to the parameterless constructor, so a named item still gets a new Id;
        /// description defaults to an empty string, not null.
        /// </summary>
        public ClimateDatabaseItem(string name, string description = "")
            : this()
        {
            _name = name;
            _description = description;
        }

        [Browsable(false)]
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public Guid Id
        {
            get { return _id; }
            // Setting Id raises no change notification, unlike Name and Description.
            set { _id = value; }
        }

        [Category("General")]
        [DisplayName("Name")]
        [Description("Name")]
        [PropertyOrder(1)]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public string Name
        {

            get
            {               
                return _name;
            }

            set
            {
                // Edit mode ends on every assignment, even one that the checks below reject.
                IsEditingName = false;
                // Null, empty or whitespace names are ignored silently and the previous name
                // stays, so assigning three spaces leaves Name unchanged.
                if (string.IsNullOrWhiteSpace(value)) return;
                if (_name == value) return;
                // SetModified receives the old and new values before the field changes.
                SetModified(_name, value);
                _name = value;                
                OnPropertyChanged("Name");
            }
        }

        [Category("General")]
        [DisplayName("Description")]
        [Description("Description of file")]
        [PropertyOrder(2)]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public string Description
        {
            get
            {             
                return _description;
            }
            set
            {
                // Unlike Name, Description accepts null, empty or whitespace; only an identical
                // value is skipped.
                if (_description == value) return;
                SetModified(_description, value);
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [Browsable(false)]
        [NotMapped]
        public bool IsEditingName
        {
            get { return _isEditingName; }
            set { _isEditingName = value; OnPropertyChanged("IsEditingName"); }
        }

       
      
        /// <summary>
        /// Returns Name, which is null for an item built with the parameterless constructor until a
        /// name is set.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }    
}
