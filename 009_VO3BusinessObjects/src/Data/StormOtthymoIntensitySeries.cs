/*
 * One time/intensity row of a StormOtthymo, linked through StormId, with a database-generated Id.
 * Each setter raises a change notification only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common.Metadata;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Data
{
	[Serializable]
	[DataContract(IsReference = true)]
	public class StormOtthymoIntensitySeries : VALRENOObject
	{
		[DataMember]
		private long _id;

		/// <summary>
		/// Backs the Time property, stored as a decimal rather than a DateTime.
		/// </summary>
		[DataMember]
		private decimal _dateTime;

		[DataMember]
		private decimal _Value;

		[Browsable(false)]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		[Key]
		[Column(Order = 0)]
		public long Id
		{
			get
			{
				return _id;
			}
			set
			{
				if (_id != value)
				{
					_id = value;
					OnPropertyChanged("RowId");
				}
			}
		}

		[Browsable(false)]
		public Guid StormId { get; set; }

		[Browsable(false)]
		[ForeignKey("StormId")]
		public virtual StormOtthymo Storm { get; set; }

		[EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
		[DisplayName("TIME")]
		[Description("Time")]
		[DataMember]
		[NumberRange(1.0, 100000000.0, 3.0)]
		public decimal Time
		{
			get
			{
				return _dateTime;
			}
			set
			{
				if (_dateTime != value)
				{
					_dateTime = value;
					OnPropertyChanged("Time");
				}
			}
		}

		[EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
		[DisplayName("INTENSITY")]
		[Description("Intensity")]
		[PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
		[DataMember]
		[NumberRange(0.0001, 1000.0, 3.0)]
		public decimal Value
		{
			get
			{
				return _Value;
			}
			set
			{
				if (_Value != value)
				{
					_Value = value;
					OnPropertyChanged("Value");
				}
			}
		}
	}
}
