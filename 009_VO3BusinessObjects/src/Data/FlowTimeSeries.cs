/*
 * Holds one timestamped value of a flow series; Flow reads and writes these as rows. Value is
 * stored once and also exposed as Amount, Value1 and Value2, and the date as DateTime_DateTime.
 * All four are read-only mirrors of the same two fields.
 */
using VALRENO;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid.Metadata;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.Data
{
	[Serializable]
	[DataContract(IsReference = true)]
	public class FlowTimeSeries : VALRENOObject, IDateTimeValue
	{
		#region Class Content

		[DataMember]
		private DateTime _dateTime;

		[DataMember]
		private double _Value;

	
		#endregion Class Content

		public FlowTimeSeries() : base() { }

		[NotMapped]
		public DateTime DateTime_DateTime
		{
			get
			{
				return _dateTime;
			}
		}

		[DisplayName("Date and Time")]
		[DataMember]
		[StringFormat("g")]
		public DateTime DateTime
		{
			get
			{
				return _dateTime;
			}
			set
			{
				// Equal values return early, so no change event fires.
				if (_dateTime == value) return;
				_dateTime = value;
				OnPropertyChanged("DateTime");
			}
		}


		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
		[DisplayName(@"Value")]
		[DataMember]
		public double Value
		{
			get { return _Value; }
			set
			{
				if (_Value == value) return;
				_Value = value;
				OnPropertyChanged("Value");
			}
		}


		/// <summary>
		/// Read-only aliases that carry no data of their own and are not mapped.
		/// </summary>
		[NotMapped]
		public double Amount
		{
			get { return this.Value; }
		
		}

		[NotMapped]
		public double Value1
		{
			get { return this.Value; }
			
		}

		[NotMapped]
		public double Value2
		{
			get { return this.Value; }			
		}
	}
}
