/*
 * Base class for named values a formula script can use, tracking which formulas use it and which
 * map it reads from. The KnownType entries let the data contract serialiser restore
 * FeatureLayerVariable and LookupVariable instances through this base type. The constructor is
 * protected, so only subclasses are created.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using VALRENO;
using VO3.BusinessObjects.GIS.Calculation.VariableType;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.GIS.Calculation
{
    [DataContract]
    [KnownType(typeof(FeatureLayerVariable))]
    [KnownType(typeof(LookupVariable))]
    public class Variable : VALRENOObject
    {
        [DataMember]
        private Guid _id;
        [DataMember]
        private string _name;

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
        private ObservableCollection<Formula> _formulas;
        public ObservableCollection<Formula> Formulas
        {
            get
            {
                // The constructor may store null here, so the list is created on first read
                // instead.
                if (_formulas == null)
                    _formulas = new ObservableCollection<Formula>();

                return _formulas;
            }
            set { SetModified(_formulas, value); _formulas = value; OnPropertyChanged("Formulas"); }
        }

        public enum VariableType
        {
            Lookup,
            Variable
        }

        public GenericMap Map { get; set; }

        /// <summary>
        /// Only LookupVariable instances report Lookup; every other subclass, FeatureLayerVariable
        /// included, reports Variable.
        /// </summary>
        public VariableType Type
        {
            get
            {
                if (this is LookupVariable)
                    return VariableType.Lookup;
                else
                    return VariableType.Variable;
            }
        }

        protected Variable(string name, GenericMap map, ObservableCollection<Formula> formulas = null)
        {
            _id = Guid.NewGuid();
            _name = name;
            _formulas = formulas;
            Map = map;
        }

        #region + Overriding +

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Validation by column name: a null or empty name checks every rule, and only Name has
        /// one, which warns when the name is empty; TrimEnd removes the trailing newline, so a
        /// valid variable returns an empty string.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                if (string.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                        result += Resources.VARIABLE_W_EMPTY + Environment.NewLine;
                }
                return result.TrimEnd();
            }
        }
        #endregion
    }
}
