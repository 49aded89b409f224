/*
 * Extends the single-event NasHyd hydrograph with soil and land-cover coefficients and with
 * temperature and evaporation series indices for continuous simulation. Choosing a texture or a
 * land cover fills the dependent coefficients from the Soil and LandCover lookups. Each setter
 * records the change with SetModified before raising OnPropertyChanged. The string indexer adds
 * checks that porosity, field capacity and wilting point are in order, and it updates ErrorFlag.
 * ConvertTo carries these values onto a StandHyd, and GenerateParameters flattens everything into
 * a float array whose position of each value is fixed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VO3.BusinessObjects.Schema;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.COtthymo.HydroGraph
{
  [DataContract]
  public class NasHyd : VO3.BusinessObjects.Otthymo.HydroGraph.NasHyd, IContinuousGlyph, ISoil, ILandCover
  {
    /// <summary>
    /// Returns false, so any base-class logic gated on CheckTimeStep is switched off for this
    /// continuous variant.
    /// </summary>
    protected override bool CheckTimeStep
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// A stored zero counts as unset: the TemperatureIndex and EvaporationIndex getters turn it
    /// into 1 and store that.
    /// </summary>
    [DataMember]
    private int _tempIndex;
    [DataMember]
    private int _evapIndex;

    /// <summary>
    /// These defaults hold only until Texture changes, because the Texture setter overwrites
    /// porosity, field capacity, wilting point and saturated K.
    /// </summary>
    [DataMember]
    private SoilTextureType _soil_texture = SoilTextureType.Clay;
    [DataMember]
    private decimal _soil_total_porosity = 0.475M;
    [DataMember]
    private decimal _soil_field_capacity = 0.378M;
    [DataMember]
    private decimal _soil_wilting_point = 0.265M;
    [DataMember]
    private decimal _soil_k = 6.1M;

    [Category("Soil")]
    [DisplayName("Soil Texture")]
    [Description("The dominant soil texture.")]
    [PropertyOrder(26)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public SoilTextureType Texture
    {
      get
      {
        return _soil_texture;
      }
      set
      {
        // The equality guard means reassigning the current texture does not reset coefficients the
        // user has edited by hand.
        if (_soil_texture == value) return;
        SetModified(this, "Texture", _soil_texture, value);
        _soil_texture = value;
        OnPropertyChanged("Texture");
        // The values go through the public setters, so each dependent property logs its own
        // modification and raises its own change event. Any manual edits to them are replaced.
        TotalPorosity = Soil.getTotalPorosity(value);
        FieldCapacity = Soil.getFieldCapacity(value);
        WiltingPoint = Soil.getWiltingPoint(value);
        SaturatedHydaulicConductivity = Soil.getSaturatedHydraulicConductivity(value);
      }
    }

    [Category("Soil")]
    [DisplayName("Total Porosity")]
    [Description("The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at " +
      "saturated, vol/vol.")]
    [NumberRangeAttribute(0, 1)]
    [PropertyOrder(27)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public decimal TotalPorosity
    {
      get
      {
        return _soil_total_porosity;
      }
      set
      {
        // Unlike Texture, there is no equality guard here: assigning the same value still calls
        // SetModified and raises the event.
        SetModified(this, "TotalPorosity", _soil_total_porosity, value);
        _soil_total_porosity = value;
        OnPropertyChanged("TotalPorosity");
      }
    }

    [Category("Soil")]
    [DisplayName("Field Capacity")]
    [Description("The amount of water a well-drained soil holds after free water has drained off, or the maximum amount it can " +
      "hold against gravity, vol/vol. The moisture content at a tension of 1/3 atmosphere is usually used.")]
    [NumberRangeAttribute(0, 1)]
    [PropertyOrder(28)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public decimal FieldCapacity
    {
      get
      {
        return _soil_field_capacity;
      }
      set
      {
        SetModified(this, "FieldCapacity", _soil_field_capacity, value);
        _soil_field_capacity = value;
        OnPropertyChanged("FieldCapacity");
      }
    }

    [Category("Soil")]
    [DisplayName("Wilting Point")]
    [Description("The soil moisture content at which plants can no longer obtain enough moisture to meet " +
      "transpiration requirements, vol/vol. They wilt and die unless water is added to the soil. The moisture content " +
      "at a tension of 15 atmospheres is accepted as a good estimate of the wilting point.")]
    [NumberRangeAttribute(0, 1)]
    [PropertyOrder(29)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public decimal WiltingPoint
    {
      get
      {
        return _soil_wilting_point;
      }
      set
      {
        SetModified(this, "WiltingPoint", _soil_wilting_point, value);
        _soil_wilting_point = value;
        OnPropertyChanged("WiltingPoint");
      }
    }

    [Category("Soil")]
    [DisplayName("Saturated K")]
    [Description("Saturated Hydraulic Conductivity (mm/day)")]
    [NumberRangeAttribute(0, 10000)]
    [PropertyOrder(30)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public decimal SaturatedHydaulicConductivity
    {
      get
      {
        return _soil_k;
      }
      set
      {
        SetModified(this, "SaturatedHydaulicConductivity", _soil_k, value);
        _soil_k = value;
        OnPropertyChanged("SaturatedHydaulicConductivity");
      }
    }

    /// <summary>
    /// Derived from Texture on every read, and the setter discards its value, so this is neither
    /// stored nor serialized. GenerateParameters still emits it.
    /// </summary>
    [Browsable(false)]
    public decimal PercolationCoefficient
    {
      get
      {
        return Soil.getPercolationCoefficient(Texture);
      }
      set
      {
      }
    }
    [Browsable(false)]
    public decimal SoilInfiltrationRate
    {
      get
      {
        return Soil.getInfiltrationRate(Texture);
      }
      set
      {
      }
    }

    /// <summary>
    /// Like the other derived soil values, this is recomputed from Texture on each read and ignores
    /// assignment. It is virtual, so subclasses may supply a different source.
    /// </summary>
    [Browsable(false)]
    public virtual decimal WettingFrontSuctionHead
    {
      get
      {
        return Soil.getWettingFrontSuctionHead(Texture);
      }
      set
      {
      }
    }

    [DataMember]
    private LandCoverType _land_cover = LandCoverType.Crops;
    [DataMember]
    private decimal _gi_pan = 1.4M;
    [DataMember]
    private decimal _veg_k3 = 0.6M;

    [Category("Land Cover")]
    [DisplayName("Land Cover")]
    [Description("The dominant land cover of pervious area.")]
    [PropertyOrder(100)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public LandCoverType LandCoverType
    {
      get
      {
        return _land_cover;
      }
      set
      {
        // Same guard as Texture, so reselecting the current cover keeps edited GI/PAN and VEGK3
        // values.
        if (_land_cover == value) return;
        SetModified(this, "LandCover", _land_cover, value);
        _land_cover = value;
        OnPropertyChanged("LandCover");
        // Both derived coefficients are overwritten whenever the land cover changes.
        GrowthIndexPanEvaporationRatio = LandCover.getGrowthIndexPanEvaporationRatio(value);
        ETOpportunityCoefficient = LandCover.getETOpportunityCoefficient(value);
      }
    }

    [Category("Land Cover")]
    [DisplayName("GI/PAN")]
    [Description("Ratio of growth index to pan evaporation. Used to convert the pan evaporation to potential evapotranspiration. 1.0-1.2 for short grasses, 1.2-1.6 for crops up to shoulder height, and 1.6-2.0 for forest.")]
    [NumberRangeAttribute(0, 2)]
    [PropertyOrder(101)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public decimal GrowthIndexPanEvaporationRatio
    {
      get
      {
        return _gi_pan;
      }
      set
      {
        SetModified(this, "GrowthIndexPanEvaporationRatio", _gi_pan, value);
        _gi_pan = value;
        OnPropertyChanged("GrowthIndexPanEvaporationRatio");
      }
    }

    [Category("Land Cover")]
    [DisplayName("VEGK3")]
    [Description("ET opportunity coefficient. Used to calculate the evapotranspiration opportunity representing the maximal " +
      "amount of water available for evaporatranspiration.")]
    [NumberRangeAttribute(0, 10)]
    [PropertyOrder(102)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public decimal ETOpportunityCoefficient
    {
      get
      {
        return _veg_k3;
      }
      set
      {
        SetModified(this, "ETOpportunityCoefficient", _veg_k3, value);
        _veg_k3 = value;
        OnPropertyChanged("ETOpportunityCoefficient");
      }
    }

    /// <summary>
    /// Rain, Dwf, DT and Cn pass straight through to the base and are only hidden from the property
    /// grid. Cn stays editable under the CNII name.
    /// </summary>
    [Browsable(false)]
    public override ObservableCollection<RainFall> Rain
    {
      get { return base.Rain; }
      set { base.Rain = value; }
    }

    [Browsable(false)]
    public override decimal Dwf
    {
      get { return base.Dwf; }
      set { base.Dwf = value; }
    }

    [Browsable(false)]
    public override int DT
    {
      get { return base.DT; }
      set { base.DT = value; }
    }

    [Browsable(false)]
    public override decimal Cn
    {
      get { return base.Cn; }
      set { base.Cn = value; }
    }

    [Category("Parameter")]
    [DisplayName("CNII")]
    [Description("The curve number for antecedent moisture condtion II")]
    [NumberRangeAttribute(2, 100, 1)]
    [PropertyOrder(23)]
    [VisibleInFormula(true)]
    [ShowInAttributeTable]
    public decimal CNII
    {
      // CNII reads and writes the same storage as Cn, so the two can never differ.
      get { return this.Cn; }
      set { this.Cn = value; }
    }

    [DataMember]
    private decimal _interEventTime = 4.0M;

    /// <summary>
    /// Only the display name and description change; storage and behavior stay in the base class.
    /// </summary>
    [DisplayName("Precip ID")]
    [Description("The index of the precipitation time series data in selected precipitation group. If it doesn't exist, the " +
      "first precipitation time series data will be used.")]
    public override int StormIndex
    {
      get
      {
        return base.StormIndex;
      }
      set
      {
        base.StormIndex = value;
      }
    }

    [Category("Parameter")]
    [DisplayName("Temp ID")]
    [Description("The index of the temperature time series data in selected temperature group. If it doesn't exist, the " +
      "first temperature time series data will be used.")]
    [PropertyOrder(51)]
    [ShowInAttributeTable]
    [NumberRange(1, 1000000, 0)]
    public int TemperatureIndex
    {
      get {
        // A stored 0 reads as 1 and is written back. A negative value assigned through the setter
        // is returned unchanged.
        if (_tempIndex == 0) _tempIndex = 1;
        return _tempIndex; 
      }
      set {
        if (_tempIndex == value) return;
        SetModified(this, "TemperatureIndex", _tempIndex, value);
        _tempIndex = value;
        OnPropertyChanged("TemperatureIndex");
      }
    }

    [Category("Parameter")]
    [DisplayName("Evap ID")]
    [Description("The index of the evaporation time series data in selected evaporation group. If it doesn't exist, the " +
      "first evaparation time series data will be used.")]
    [PropertyOrder(52)]
    [ShowInAttributeTable]
    [NumberRange(1, 1000000, 0)]
    public int EvaporationIndex
    {
      get
      {
        if (_evapIndex == 0) _evapIndex = 1;
        return _evapIndex;
      }
      set
      {
        if (_evapIndex == value) return;
        SetModified(this, "EvaporationIndex", _evapIndex, value);
        _evapIndex = value;
        OnPropertyChanged("EvaporationIndex");
      }
    }

    [Category("Parameter")]
    [DisplayName("Inter-Event Time [hr]")]
    [Description("The minimum length of dry period to separate storm events in hours.")]
    [PropertyOrder(24)]
    [ShowInAttributeTable]
    [NumberRange(1, 24, 0)]
    public decimal InterEventTime
    {
      get
      {
        return _interEventTime;
      }
      set
      {
        // The guard skips SetModified and the change event when the value is unchanged.
        if (_interEventTime == value) return;
        SetModified(this, "InterEventTime", _interEventTime, value);
        _interEventTime = value;
        OnPropertyChanged("InterEventTime");
      }
    }

    public override Array ResultTypes
    {
      get
      {
        // Result types come from ContinuousOtthymoNasHydResultType instead of the base enum.
        return Enum.GetValues(typeof(ContinuousOtthymoNasHydResultType));
      }
    }

    public override string this[string columnName]
    {
      get
      {
        // Base validation runs first. When it returns text, a newline is added so the messages
        // below start on their own line.
        string result = base[columnName];
        if (!string.IsNullOrEmpty(result))
          result += Environment.NewLine;
        // An empty or null column name runs every rule. For example, TotalPorosity 0.3 with
        // FieldCapacity 0.378 adds the porosity message.
        if (string.IsNullOrEmpty(columnName) || columnName == "TotalPorosity")
        {
          if (this.TotalPorosity < this.FieldCapacity)
            result += "Total porosity should be larger than field capacity." + Environment.NewLine;
        }
        if (string.IsNullOrEmpty(columnName) || columnName == "FieldCapacity")
        {
          if (this.FieldCapacity < this.WiltingPoint)
            result += "Field capacity should be larger than wilting point." + Environment.NewLine;
        }
        // Removes the trailing newline left by the last message. It also removes the separator
        // added after base text when no rule here fired.
        result = result.TrimEnd();
        // ErrorFlag is set as a side effect of each query, so it reflects only the checks run for
        // the column asked about last.
        this.ErrorFlag = !string.IsNullOrEmpty(result);
        return result;
      }
    }
    public override Glyph ConvertTo(Type type)
    {
      Glyph result = base.ConvertTo(type);
      // Copying happens only when the base conversion succeeds and the target is StandHyd; other
      // targets get only what the base copies. Texture and LandCoverType are assigned before the
      // values this class derives from them, so the copied coefficients are written last.
      if (result != null && type == typeof(StandHyd))
      {
        (result as StandHyd).Texture = this.Texture;
        (result as StandHyd).TotalPorosity = this.TotalPorosity;
        (result as StandHyd).FieldCapacity = this.FieldCapacity;
        (result as StandHyd).WiltingPoint = this.WiltingPoint;
        (result as StandHyd).LandCoverType = this.LandCoverType;
        (result as StandHyd).SaturatedHydaulicConductivity = this.SaturatedHydaulicConductivity;
        (result as StandHyd).GrowthIndexPanEvaporationRatio = this.GrowthIndexPanEvaporationRatio;
        (result as StandHyd).ETOpportunityCoefficient = this.ETOpportunityCoefficient;
        (result as StandHyd).TemperatureIndex = this.TemperatureIndex;
        (result as StandHyd).EvaporationIndex = this.EvaporationIndex;
      }
      return result;
    }

    public override float[] GenerateParameters()
    {
      // The array always holds 19 values: a constant 1, then 17 model values, then -1. Position
      // alone identifies each value, so reordering changes its meaning to any reader.
      // Convert.ToInt32 throws if NHYD is not numeric text, and the decimal-to-float casts can
      // lose precision.
      return new List<float>
      {
        1,
        System.Convert.ToInt32(NHYD),
        (float)InterEventTime,
        (float)Area,
        (float)Dwf,
        (float)Cn,
        (float)Ia,
        (float)N,
        (float)Tp,
        (float)TotalPorosity,
        (float)FieldCapacity,
        (float)WiltingPoint,
        (float)SaturatedHydaulicConductivity,
        (float)PercolationCoefficient,
        (float)GrowthIndexPanEvaporationRatio,
        (float)ETOpportunityCoefficient,
        (float)TSS,
        (float)TP,
        -1
      }.ToArray();
    }
  }
}
