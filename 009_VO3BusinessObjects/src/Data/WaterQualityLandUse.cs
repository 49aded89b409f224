/*
 * Holds one land use row of a water quality set: an integer key, a name, and its TSS and TP
 * values, plus the owning set's Guid and an unmapped reference to it. The Name, TSS and TP setters
 * pass the old and new values to SetModified before assigning, then raise a change event. When the
 * value is unchanged they skip both steps.
 */
using VALRENO;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.Data
{
	#region Class Content

	/// <summary>
	///		The TSS and TP values of a land use in a water quality data set
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class WaterQualityLandUse : VALRENOObject
	{
		#region Declarations

		[DataMember]
		private Int32 _id;

		[DataMember]
		private String _name;

		[DataMember]
		private double _tss;

		[DataMember]
		private double _tp;

		#endregion Declarations


		#region Class Feilds
		/// <summary>
		/// Link to the owning WaterQuality; WaterQuality.Clone rewrites it to the copy's Id.
		/// </summary>
		private Guid _waterqualityId;
		#endregion


		#region Constructors

		public WaterQualityLandUse()
			: base()
		{
		}

		public WaterQualityLandUse(String name)
            : this()
		{
			// Sets the field directly, so the initial name triggers no SetModified call and no
			// change event.
			this._name = name;
		}
				

		#endregion // Constructors

		#region Class Propertys

		/// <summary>
		///		// Gets or Sets the Index/Key value of this measure.
		/// </summary>
		[Browsable(false)]
		[EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
		public Int32 Id
		{
			get
			{
				return this._id;
			}
			set
			{
				// Assigns with no change event and no SetModified call.
				this._id = value;
			}
		}

		/// <summary>
		///		// Gets or Sets the unique field/column Name.
		/// </summary>
		[DisplayName(@"Name")]
		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
		public String Name
		{
			get
			{
				return this._name;
			}
			set
			{
				// Null, empty or whitespace names are dropped silently, and the old name stays in
				// place.
				if (string.IsNullOrWhiteSpace(value))
					return;

				if (this._name == value)
					return;
				this.SetModified(this._name, value);
				this._name = value;

				this.OnPropertyChanged("Name");
			}
		}

		[DisplayName(@"TSS")]
		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
		public Double TSS
		{
			get { return this._tss; }
			set
			{
				if (this._tss == value)
					return;

				this.SetModified(this._tss, value);				
				this._tss = value;
				this.OnPropertyChanged("TSS");
			}
		}

		[DisplayName(@"TP")]
		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
		public Double TP
		{
			get { return this._tp; }
			set
			{
				if (this._tp == value)
					return;

				this.SetModified(this._tp, value);				
				this._tp = value;
				this.OnPropertyChanged("TP");
			}
		}

		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
		[Browsable(false)]
		public Guid WaterQualityId
		{
			get
			{
				return this._waterqualityId;
			}
			set
			{
				if (this._waterqualityId == value)
					return;

				this._waterqualityId = value;
				// Only non-empty values raise the event, so clearing the link to Guid.Empty stays
				// silent. Flow.FlowGroupId tests the old value instead.
				if (this._waterqualityId != Guid.Empty)
				{
					this.OnPropertyChanged("WaterQualityId");
				}
			}
		}

		/// <summary>
		/// Not mapped; it is set in memory, for example by WaterQuality.Clone.
		/// </summary>
		[NotMapped]
		public WaterQuality WaterQuality
		{
			get;
			set;
		}
		#endregion // Public


	}


	#endregion // Class Content
}
