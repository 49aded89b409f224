/*
 * A generic label/value pair for data-contract use, with both parts supplied to the constructor.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;

using VALRENO;

namespace VO3.BusinessObjects.Schema
{
    [DataContract]
    public class BaseKeyValueEntry<T1, T2> : VALRENOObject
    {
        #region constructors
        /// <summary>
        /// There is no parameterless constructor, and DataContractSerializer does not need one
        /// because it creates instances without running a constructor.
        /// </summary>
        public BaseKeyValueEntry(T1 key, T2 value)
        {
            this.key = key;
            this.value = value;
        }
        #endregion constructors

        #region properties
        private T1 key;

        [DataMember]
        [DisplayName("Label")]
        [ReadOnly(true)]
        public T1 Key
        {
            get { return key; }
            set { key = value; }
        }

        private T2 value;

        [DataMember]
        [DisplayName("Value")]
        public T2 Value
        {
            get { return this.value; }
            // this.value names the field, while the bare value is the setter's parameter.
            set { this.value = value; }
        }
        #endregion
    }
}
