/*
 * Holds the parameters of one low-impact-development control: a type plus surface, pavement, soil,
 * storage and underdrain layer values, each exposed as a property for a WPF property grid and
 * stored in data-contract fields. Values arrive three ways: CreateLID builds a named instance and
 * maps a short code to a type, PopulateProperties fills one layer at a time from a tokenised text
 * line whose second token names the layer, and the grid writes through the property setters. Every
 * setter passes the old and new value to SetModified before storing and then raises a change
 * notification, so parsed edits and grid edits follow the same path. GetPropertiesAndBrowsables
 * reads the current Type to decide which layer properties the grid shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.SWMM;

namespace VO3.BusinessObjects.LID
{
    /// <summary>
    /// The contract namespace names a Hydrology namespace rather than this class's C# namespace;
    /// the DataContractSerializer writes and matches elements by this string, so changing it stops
    /// data already written under it from being read back.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.SWMM.Hydrology")]
    public class LIDControl : BaseDataObject
    {
        #region Common Fields

        /// <summary>
        /// Drives GetPropertiesAndBrowsables; a fresh instance holds the enum's default value until
        /// CreateLID or the Type setter assigns one.
        /// </summary>
        [DataMember] private LIDType _type;

        #endregion

        #region Surface Fields

        /// <summary>
        /// Fields without an initializer, such as this one, start at 0 on an instance made with
        /// new; the ones with initializers give a newly built control non-zero starting values, for
        /// example a surface slope of 1 and a swale side slope of 5.
        /// </summary>
        [DataMember] private decimal _surfaceStorageDepth;
        [DataMember] private decimal _surfaceVegetationVolumeFraction;
        [DataMember] private decimal _surfaceSurfaceRoughness = 0.1M;
        [DataMember] private decimal _surfaceSurfaceSlope = 1M;
        [DataMember] private decimal _surfaceSwaleSideSlope = 5M;

        #endregion

        #region Pavement Fields

        /// <summary>
        /// Pavement defaults are set on every new instance whatever its Type, though only
        /// PorousPavement shows this group; a PAVEMENT line overwrites them.
        /// </summary>
        [DataMember] private decimal _pavementThickness = 12M;
        [DataMember] private decimal _pavementVoidRatio = 0.15M;
        [DataMember] private decimal _pavementImperviousSurfaceFraction;
        [DataMember] private decimal _pavementPermeability = 100M;
        [DataMember] private decimal _pavementCloggingFactor;

        #endregion

        #region Soil Fields

        /// <summary>
        /// Defaults keep porosity 0.5 above field capacity 0.2 above wilting point 0.1; the setters
        /// store any value, so this ordering is not enforced when values are edited or parsed.
        /// </summary>
        [DataMember] private decimal _soilThickness = 24M;
        [DataMember] private decimal _soilPorosity = 0.5M;
        [DataMember] private decimal _soilFieldCapacity = 0.2M;
        [DataMember] private decimal _soilWiltingPoint = 0.1M;
        [DataMember] private decimal _soilConductivity = 0.5M;
        [DataMember] private decimal _soilConductivitySlope = 10M;
        [DataMember] private decimal _soilSuctionHead = 3.5M;

        #endregion

        #region Storage Fields

        /// <summary>
        /// Storage values are shown for every type except VegetativeSwale, and void ratio,
        /// infiltration rate and clogging factor are hidden for RainBarrel as well.
        /// </summary>
        [DataMember] private decimal _storageHeight = 12M;
        [DataMember] private decimal _storageVoidRatio = 0.75M;
        [DataMember] private decimal _storageInfiltrationRate = 10M;
        [DataMember] private decimal _storageCloggingFactor;

        #endregion

        #region Drain Fields

        /// <summary>
        /// The coefficient starts at 0 while the exponent starts at 0.5; the delay of 6 is only
        /// exposed in the grid when Type is RainBarrel.
        /// </summary>
        [DataMember] private decimal _underdrainDrainCoefficent;
        [DataMember] private decimal _underdrainDrainExponent = 0.5M;
        [DataMember] private decimal _underdrainDrainOffsetHeight;
        [DataMember] private decimal _underdrainDrainDelay = 6M;

        #endregion

        #region Common Properties

        [DisplayName("LID Type")]
        [Description("The generic type of LID being defined")]
        [PropertyOrderAttribute(2)]
        public LIDType Type
        {
            get
            {
                return _type;
            }
            set
            {
                // SetModified receives the field's current value as the old value, so it must run
                // before the assignment; moved after it, old and new would be the same. The
                // notification comes last so listeners read the updated field. Every setter below
                // keeps this three-step order.
                SetModified(this, nameof(Type), _type, value);
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        #endregion

        #region Surface Properties

        /// <summary>
        /// The units attribute pairs a metric and an imperial label with 0.0393700787, which is
        /// 1/25.4, inches per millimetre: 150 mm × 0.0393700787 ≈ 5.906 in. Every units attribute
        /// in this class uses this same factor.
        /// </summary>
        [Category("Surface")]
        [DisplayName("Storage Depth")]
        [Description("the maximum depth to which water can pond above the surface of the unit before overflow occurs")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrderAttribute(1)]
        public decimal SurfaceStorageDepth
        {
            get
            {
                return _surfaceStorageDepth;
            }
            set
            {
                SetModified(this, nameof(SurfaceStorageDepth), _surfaceStorageDepth, value);
                _surfaceStorageDepth = value;
                OnPropertyChanged(nameof(SurfaceStorageDepth));
            }
        }

        /// <summary>
        /// Like the other surface values apart from the swale side slope, shown for every type
        /// except RainBarrel.
        /// </summary>
        [Category("Surface")]
        [DisplayName("Vegetation Volume Fraction")]
        [Description("The fraction of the volume within the storage depth filled with vegetation")]
        [PropertyOrderAttribute(2)]
        public decimal SurfaceVegetationVolumeFraction
        {
            get
            {
                return _surfaceVegetationVolumeFraction;
            }
            set
            {
                SetModified(this, nameof(SurfaceVegetationVolumeFraction), _surfaceVegetationVolumeFraction, value);
                _surfaceVegetationVolumeFraction = value;
                OnPropertyChanged(nameof(SurfaceVegetationVolumeFraction));
            }
        }

        /// <summary>
        /// Starts at 0.1 from its field initializer; a SURFACE line replaces it with parameters[4].
        /// </summary>
        [Category("Surface")]
        [DisplayName("Surface Roughness (Mannings n)")]
        [Description("Manning's n for overland flow over the surface")]
        [PropertyOrderAttribute(3)]
        public decimal SurfaceSurfaceRoughness
        {
            get
            {
                return _surfaceSurfaceRoughness;
            }
            set
            {
                SetModified(this, nameof(SurfaceSurfaceRoughness), _surfaceSurfaceRoughness, value);
                _surfaceSurfaceRoughness = value;
                OnPropertyChanged(nameof(SurfaceSurfaceRoughness));
            }
        }

        /// <summary>
        /// PopulateProperties stores parameters[5] as read, with no scaling, so the value is kept
        /// in whatever form the input line gives it.
        /// </summary>
        [Category("Surface")]
        [DisplayName("Surface Slope (percent)")]
        [Description("Slope of porous pavement surface or vegetative swale")]
        [PropertyOrderAttribute(4)]
        public decimal SurfaceSurfaceSlope
        {
            get
            {
                return _surfaceSurfaceSlope;
            }
            set
            {
                SetModified(this, nameof(SurfaceSurfaceSlope), _surfaceSurfaceSlope, value);
                _surfaceSurfaceSlope = value;
                OnPropertyChanged(nameof(SurfaceSurfaceSlope));
            }
        }

        /// <summary>
        /// The only surface value tied to one type, visible just for VegetativeSwale, yet every
        /// SURFACE line is read up to parameters[6], so it needs seven tokens even for other types.
        /// </summary>
        [Category("Surface")]
        [DisplayName("Swale Side Slope (run / rise)")]
        [Description("Slope (run over rise) of the side walls of a vegetative swale's cross section")]
        [PropertyOrderAttribute(5)]
        public decimal SurfaceSwaleSideSlope
        {
            get
            {
                return _surfaceSwaleSideSlope;
            }
            set
            {
                SetModified(this, nameof(SurfaceSwaleSideSlope), _surfaceSwaleSideSlope, value);
                _surfaceSwaleSideSlope = value;
                OnPropertyChanged(nameof(SurfaceSwaleSideSlope));
            }
        }

        #endregion

        #region Pavement Properties

        /// <summary>
        /// Only visible for PorousPavement; a PAVEMENT line supplies it as parameters[2].
        /// </summary>
        [Category("Pavement")]
        [DisplayName("Thickness")]
        [Description("The thickness of the pavement layer")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrderAttribute(1)]
        public decimal PavementThickness
        {
            get
            {
                return _pavementThickness;
            }
            set
            {
                SetModified(this, nameof(PavementThickness), _pavementThickness, value);
                _pavementThickness = value;
                OnPropertyChanged(nameof(PavementThickness));
            }
        }

        /// <summary>
        /// A ratio of voids to solids, not a fraction of total volume: the default 0.15 means 0.15
        /// parts void per part solid, about 13% of the total (0.15 / 1.15 ≈ 0.130).
        /// </summary>
        [Category("Pavement")]
        [DisplayName("Void Ratio (Voids / Solids)")]
        [Description("The volume of void space relative to the volume of solids in the pavement")]
        [PropertyOrderAttribute(2)]
        public decimal PavementVoidRatio
        {
            get
            {
                return _pavementVoidRatio;
            }
            set
            {
                SetModified(this, nameof(PavementVoidRatio), _pavementVoidRatio, value);
                _pavementVoidRatio = value;
                OnPropertyChanged(nameof(PavementVoidRatio));
            }
        }

        /// <summary>
        /// Starts at 0; set from parameters[4] of a PAVEMENT line.
        /// </summary>
        [Category("Pavement")]
        [DisplayName("Impervious Surface Fraction")]
        [Description("Ratio of impervious paver material to total area for modular systems")]
        [PropertyOrderAttribute(3)]
        public decimal PavementImperviousSurfaceFraction
        {
            get
            {
                return _pavementImperviousSurfaceFraction;
            }
            set
            {
                SetModified(this, nameof(PavementImperviousSurfaceFraction), _pavementImperviousSurfaceFraction, value);
                _pavementImperviousSurfaceFraction = value;
                OnPropertyChanged(nameof(PavementImperviousSurfaceFraction));
            }
        }

        /// <summary>
        /// A rate, yet the same length factor applies because the time unit is per hour on both
        /// sides: 100 mm/hr × 0.0393700787 ≈ 3.937 in/hr.
        /// </summary>
        [Category("Pavement")]
        [DisplayName("Permeability")]
        [Description("Permeability of the concrete or asphalt OR hydraulic conductivity of the fill material (gravel or sand)")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [PropertyOrderAttribute(4)]
        public decimal PavementPermeability
        {
            get
            {
                return _pavementPermeability;
            }
            set
            {
                SetModified(this, nameof(PavementPermeability), _pavementPermeability, value);
                _pavementPermeability = value;
                OnPropertyChanged(nameof(PavementPermeability));
            }
        }

        /// <summary>
        /// Starts at 0; it is the last PAVEMENT token, parameters[6].
        /// </summary>
        [Category("Pavement")]
        [DisplayName("Clogging Factor")]
        [Description("Number of pavement layer void volumes of runoff treated it takes to completely clog the pavement")]
        [PropertyOrderAttribute(5)]
        public decimal PavementCloggingFactor
        {
            get
            {
                return _pavementCloggingFactor;
            }
            set
            {
                SetModified(this, nameof(PavementCloggingFactor), _pavementCloggingFactor, value);
                _pavementCloggingFactor = value;
                OnPropertyChanged(nameof(PavementCloggingFactor));
            }
        }

        #endregion

        #region Soil Properties

        /// <summary>
        /// Soil values are visible only for BioRetentionCell; a SOIL line fills all seven from
        /// parameters[2] through parameters[8].
        /// </summary>
        [Category("Soil")]
        [DisplayName("Thickness")]
        [Description("The thickness of the soil layer")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrderAttribute(1)]
        public decimal SoilThickness
        {
            get
            {
                return _soilThickness;
            }
            set
            {
                SetModified(this, nameof(SoilThickness), _soilThickness, value);
                _soilThickness = value;
                OnPropertyChanged(nameof(SoilThickness));
            }
        }

        /// <summary>
        /// A volume fraction, so the default 0.5 means half of the soil volume is pore space.
        /// </summary>
        [Category("Soil")]
        [DisplayName("Porosity (volume fraction)")]
        [Description("The volume of pore space relative to total volume of soil")]
        [PropertyOrderAttribute(2)]
        public decimal SoilPorosity
        {
            get
            {
                return _soilPorosity;
            }
            set
            {
                SetModified(this, nameof(SoilPorosity), _soilPorosity, value);
                _soilPorosity = value;
                OnPropertyChanged(nameof(SoilPorosity));
            }
        }

        [Category("Soil")]
        [DisplayName("Field Capacity (volume fraction)")]
        [Description("Volume of pore water relative to total volume after the soil has been allowed to drain fully")]
        [PropertyOrderAttribute(3)]
        public decimal SoilFieldCapacity
        {
            get
            {
                return _soilFieldCapacity;
            }
            set
            {
                SetModified(this, nameof(SoilFieldCapacity), _soilFieldCapacity, value);
                _soilFieldCapacity = value;
                OnPropertyChanged(nameof(SoilFieldCapacity));
            }
        }

        [Category("Soil")]
        [DisplayName("Wilting Point (volume fraction)")]
        [Description("Volume of pore water relative to total volume for a well dried soil where only bound water remains")]
        [PropertyOrderAttribute(4)]
        public decimal SoilWiltingPoint
        {
            get
            {
                return _soilWiltingPoint;
            }
            set
            {
                SetModified(this, nameof(SoilWiltingPoint), _soilWiltingPoint, value);
                _soilWiltingPoint = value;
                OnPropertyChanged(nameof(SoilWiltingPoint));
            }
        }

        /// <summary>
        /// A rate with the shared factor: 0.5 mm/hr × 0.0393700787 ≈ 0.0197 in/hr.
        /// </summary>
        [Category("Soil")]
        [DisplayName("Conductivity")]
        [Description("Hydraulic conductivity for the fully saturated soil")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [PropertyOrderAttribute(5)]
        public decimal SoilConductivity
        {
            get
            {
                return _soilConductivity;
            }
            set
            {
                SetModified(this, nameof(SoilConductivity), _soilConductivity, value);
                _soilConductivity = value;
                OnPropertyChanged(nameof(SoilConductivity));
            }
        }

        /// <summary>
        /// Dimensionless, so it carries no units attribute; parsed from parameters[7].
        /// </summary>
        [Category("Soil")]
        [DisplayName("Conductivity Slope")]
        [Description("Slope of the curve of log(conductivity) versus soil moisture content (dimensionless)")]
        [PropertyOrderAttribute(6)]
        public decimal SoilConductivitySlope
        {
            get
            {
                return _soilConductivitySlope;
            }
            set
            {
                SetModified(this, nameof(SoilConductivitySlope), _soilConductivitySlope, value);
                _soilConductivitySlope = value;
                OnPropertyChanged(nameof(SoilConductivitySlope));
            }
        }

        /// <summary>
        /// Takes the same mm/in pairing as the thickness values: 3.5 mm corresponds to about 0.138
        /// in.
        /// </summary>
        [Category("Soil")]
        [DisplayName("Suction Head (in. or mm)")]
        [Description("The average value of soil capillary suction along the wetting front")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrderAttribute(7)]
        public decimal SoilSuctionHead
        {
            get
            {
                return _soilSuctionHead;
            }
            set
            {
                SetModified(this, nameof(SoilSuctionHead), _soilSuctionHead, value);
                _soilSuctionHead = value;
                OnPropertyChanged(nameof(SoilSuctionHead));
            }
        }

        #endregion

        #region Storage Properties

        /// <summary>
        /// The one storage value still shown for RainBarrel; hidden only for VegetativeSwale.
        /// </summary>
        [Category("Storage")]
        [DisplayName("Height")]
        [Description("This is the height of a rain barrel or thickness of a gravel layer")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrderAttribute(1)]
        public decimal StorageHeight
        {
            get
            {
                return _storageHeight;
            }
            set
            {
                SetModified(this, nameof(StorageHeight), _storageHeight, value);
                _storageHeight = value;
                OnPropertyChanged(nameof(StorageHeight));
            }
        }

        /// <summary>
        /// Voids to solids like the pavement ratio: the default 0.75 gives 0.75 / 1.75 ≈ 43% void
        /// by volume.
        /// </summary>
        [Category("Storage")]
        [DisplayName("Void Ratio (Voids / Solids)")]
        [Description("The volume of void space relative to the volume of solids in the layer")]
        [PropertyOrderAttribute(2)]
        public decimal StorageVoidRatio
        {
            get
            {
                return _storageVoidRatio;
            }
            set
            {
                SetModified(this, nameof(StorageVoidRatio), _storageVoidRatio, value);
                _storageVoidRatio = value;
                OnPropertyChanged(nameof(StorageVoidRatio));
            }
        }

        /// <summary>
        /// Shown in the grid as Conductivity; a STORAGE line sets it from parameters[4].
        /// </summary>
        [Category("Storage")]
        [DisplayName("Conductivity")]
        [Description("The rate at which water infiltrates into the native soil below the layer (Use 0 if LID Unit is impermeable bottom")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [PropertyOrderAttribute(3)]
        public decimal StorageInfiltrationRate
        {
            get
            {
                return _storageInfiltrationRate;
            }
            set
            {
                SetModified(this, nameof(StorageInfiltrationRate), _storageInfiltrationRate, value);
                _storageInfiltrationRate = value;
                OnPropertyChanged(nameof(StorageInfiltrationRate));
            }
        }

        /// <summary>
        /// Last STORAGE token, parameters[5]; hidden for both RainBarrel and VegetativeSwale.
        /// </summary>
        [Category("Storage")]
        [DisplayName("Clogging Factor")]
        [Description("Total volume of treated runoff it takes to completely clog the bottom of the layer divided by the void volume of the layer")]
        [PropertyOrderAttribute(4)]
        public decimal StorageCloggingFactor
        {
            get
            {
                return _storageCloggingFactor;
            }
            set
            {
                SetModified(this, nameof(StorageCloggingFactor), _storageCloggingFactor, value);
                _storageCloggingFactor = value;
                OnPropertyChanged(nameof(StorageCloggingFactor));
            }
        }

        #endregion

        #region Drain Properties

        /// <summary>
        /// Carries the mm/in units attribute and starts at 0; visible for every type except
        /// VegetativeSwale.
        /// </summary>
        [Category("Underdrain")]
        [DisplayName("Drain Coefficient")]
        [Description("Coefficient C that determines the rate of flow through the underdrain")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrderAttribute(1)]
        public decimal UnderdrainDrainCoefficent
        {
            get
            {
                return _underdrainDrainCoefficent;
            }
            set
            {
                SetModified(this, nameof(UnderdrainDrainCoefficent), _underdrainDrainCoefficent, value);
                _underdrainDrainCoefficent = value;
                OnPropertyChanged(nameof(UnderdrainDrainCoefficent));
            }
        }

        /// <summary>
        /// Dimensionless, so no units attribute; starts at 0.5.
        /// </summary>
        [Category("Underdrain")]
        [DisplayName("Drain Exponent")]
        [Description("Exponent n that determines the rate of flow through the underdrain")]
        [PropertyOrderAttribute(2)]
        public decimal UnderdrainDrainExponent
        {
            get
            {
                return _underdrainDrainExponent;
            }
            set
            {
                SetModified(this, nameof(UnderdrainDrainExponent), _underdrainDrainExponent, value);
                _underdrainDrainExponent = value;
                OnPropertyChanged(nameof(UnderdrainDrainExponent));
            }
        }

        /// <summary>
        /// Set from parameters[4] of a DRAIN line; shares the mm/in pairing.
        /// </summary>
        [Category("Underdrain")]
        [DisplayName("Drain Offset Height")]
        [Description("Height of any underdrain piping above the bottom of a storage layer or rain barrel")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrderAttribute(3)]
        public decimal UnderdrainDrainOffsetHeight
        {
            get
            {
                return _underdrainDrainOffsetHeight;
            }
            set
            {
                SetModified(this, nameof(UnderdrainDrainOffsetHeight), _underdrainDrainOffsetHeight, value);
                _underdrainDrainOffsetHeight = value;
                OnPropertyChanged(nameof(UnderdrainDrainOffsetHeight));
            }
        }

        /// <summary>
        /// Hours take no units attribute. It is the only underdrain value restricted to RainBarrel,
        /// yet every DRAIN line must still supply it at parameters[5].
        /// </summary>
        [Category("Underdrain")]
        [DisplayName("Drain Delay (hours)")]
        [Description("(for Rain Barrels only) The number of dry weather hours that must elapse before the drain line in a rain barrel is opened")]
        [PropertyOrderAttribute(4)]
        public decimal UnderdrainDrainDelay
        {
            get
            {
                return _underdrainDrainDelay;
            }
            set
            {
                SetModified(this, nameof(UnderdrainDrainDelay), _underdrainDrainDelay, value);
                _underdrainDrainDelay = value;
                OnPropertyChanged(nameof(UnderdrainDrainDelay));
            }
        }

        #endregion

        /// <summary>
        /// Adds nothing: defaults come from the field initializers, which run for this constructor
        /// but not when the DataContractSerializer creates the object, so a member missing from a
        /// serialized stream stays 0 instead of taking the default.
        /// </summary>
        public LIDControl()
        {

        }

        /// <summary>
        /// Returns the base Name, so controls that display an object through ToString show the
        /// control's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Builds a fresh map from property name to a visible flag on each call, driven only by the
        /// current Type; every layer property is added once, as Dictionary.Add throws on a repeated
        /// key, and Type itself is not in the map. Example, RainBarrel: surface, soil and pavement
        /// entries are false, StorageHeight is true, the other storage entries false, the first
        /// three drain entries true, and UnderdrainDrainDelay true.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> newVisibleDictionary = new Dictionary<string, bool>();

            // Four flags cover the types, so one matching none of them, such as
            // InfiltrationTrench, takes the all-false side of each expression: surface values
            // except side slope, every storage value and the first three drain values show, while
            // soil, pavement, side slope and delay stay hidden.
            bool bioRetentionVisible = Type == LIDType.BioRetentionCell;
            bool porousPavementVisible = Type == LIDType.PorousPavement;
            bool rainBarrelVisible = Type == LIDType.RainBarrel;
            bool vegetativeSwaleVisible = Type == LIDType.VegetativeSwale;

            // The lambda names the property in code, so the compiler checks that it exists, and a
            // renamed property cannot leave a stale text key here.
            newVisibleDictionary.Add(GetPropertyName(() => SurfaceStorageDepth), !rainBarrelVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SurfaceVegetationVolumeFraction), !rainBarrelVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SurfaceSurfaceRoughness), !rainBarrelVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SurfaceSurfaceSlope), !rainBarrelVisible);
            // Side slope is the lone surface entry keyed to one type rather than to "not a rain
            // barrel".
            newVisibleDictionary.Add(GetPropertyName(() => SurfaceSwaleSideSlope), vegetativeSwaleVisible);

            // The soil and pavement groups each belong to exactly one type.
            newVisibleDictionary.Add(GetPropertyName(() => SoilThickness), bioRetentionVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SoilPorosity), bioRetentionVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SoilFieldCapacity), bioRetentionVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SoilWiltingPoint), bioRetentionVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SoilConductivity), bioRetentionVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SoilConductivitySlope), bioRetentionVisible);
            newVisibleDictionary.Add(GetPropertyName(() => SoilSuctionHead), bioRetentionVisible);

            newVisibleDictionary.Add(GetPropertyName(() => PavementThickness), porousPavementVisible);
            newVisibleDictionary.Add(GetPropertyName(() => PavementVoidRatio), porousPavementVisible);
            newVisibleDictionary.Add(GetPropertyName(() => PavementImperviousSurfaceFraction), porousPavementVisible);
            newVisibleDictionary.Add(GetPropertyName(() => PavementPermeability), porousPavementVisible);
            newVisibleDictionary.Add(GetPropertyName(() => PavementCloggingFactor), porousPavementVisible);

            // Storage height stays visible for rain barrels, while the next three require the type
            // to be neither swale nor barrel.
            newVisibleDictionary.Add(GetPropertyName(() => StorageHeight), !vegetativeSwaleVisible);
            newVisibleDictionary.Add(GetPropertyName(() => StorageVoidRatio), !vegetativeSwaleVisible && !rainBarrelVisible);
            newVisibleDictionary.Add(GetPropertyName(() => StorageInfiltrationRate), !vegetativeSwaleVisible && !rainBarrelVisible);
            newVisibleDictionary.Add(GetPropertyName(() => StorageCloggingFactor), !vegetativeSwaleVisible && !rainBarrelVisible);

            // Swales hide the whole underdrain group; delay shows only for rain barrels, so for a
            // swale all four entries are false.
            newVisibleDictionary.Add(GetPropertyName(() => UnderdrainDrainCoefficent), !vegetativeSwaleVisible);
            newVisibleDictionary.Add(GetPropertyName(() => UnderdrainDrainExponent), !vegetativeSwaleVisible);
            newVisibleDictionary.Add(GetPropertyName(() => UnderdrainDrainOffsetHeight), !vegetativeSwaleVisible);
            newVisibleDictionary.Add(GetPropertyName(() => UnderdrainDrainDelay), rainBarrelVisible);

            return newVisibleDictionary;
        }
        /// <summary>
        /// Applies one tokenised layer line: parameters[0] is not read, parameters[1] selects the
        /// layer, and the following tokens fill that layer's properties in fixed order through
        /// their setters, whatever Type is. Example: {"X", "storage", "300", "0.75", "5", "0"} sets
        /// height 300, void ratio 0.75, infiltration rate 5, clogging factor 0. An unrecognised
        /// keyword changes nothing; extra tokens are ignored; too few tokens throw
        /// IndexOutOfRangeException after that layer's earlier properties were already set.
        /// </summary>
        public void PopulateProperties(string[] parameters)
        {
            string command = parameters[1].ToUpper();
            // The cases are upper-case literals, which is why the keyword was upper-cased first:
            // "Soil" and "SOIL" reach the same branch.
            switch (command)
            {
                case "SURFACE":
                    {
                        // InvariantCulture makes '.' the decimal separator whatever the machine's
                        // culture, so "0.1" parses as 0.1 even where ',' is the local separator;
                        // text that is not a number throws FormatException partway through the
                        // layer.
                        SurfaceStorageDepth = Convert.ToDecimal(parameters[2], CultureInfo.InvariantCulture);
                        SurfaceVegetationVolumeFraction = Convert.ToDecimal(parameters[3], CultureInfo.InvariantCulture);
                        SurfaceSurfaceRoughness = Convert.ToDecimal(parameters[4], CultureInfo.InvariantCulture);
                        SurfaceSurfaceSlope = Convert.ToDecimal(parameters[5], CultureInfo.InvariantCulture);
                        SurfaceSwaleSideSlope = Convert.ToDecimal(parameters[6], CultureInfo.InvariantCulture);
                        break;
                    }
                // SOIL reads the most tokens, parameters[2] through parameters[8], so the array
                // needs at least nine entries.
                case "SOIL":
                    {
                        SoilThickness = Convert.ToDecimal(parameters[2], CultureInfo.InvariantCulture);
                        SoilPorosity = Convert.ToDecimal(parameters[3], CultureInfo.InvariantCulture);
                        SoilFieldCapacity = Convert.ToDecimal(parameters[4], CultureInfo.InvariantCulture);
                        SoilWiltingPoint = Convert.ToDecimal(parameters[5], CultureInfo.InvariantCulture);
                        SoilConductivity = Convert.ToDecimal(parameters[6], CultureInfo.InvariantCulture);
                        SoilConductivitySlope = Convert.ToDecimal(parameters[7], CultureInfo.InvariantCulture);
                        SoilSuctionHead = Convert.ToDecimal(parameters[8], CultureInfo.InvariantCulture);
                        break;
                    }
                // Token order is thickness, void ratio, impervious fraction, permeability,
                // clogging factor, the same as the grid's PropertyOrder 1 to 5 for this group.
                case "PAVEMENT":
                    {
                        PavementThickness = Convert.ToDecimal(parameters[2], CultureInfo.InvariantCulture);
                        PavementVoidRatio = Convert.ToDecimal(parameters[3], CultureInfo.InvariantCulture);
                        PavementImperviousSurfaceFraction = Convert.ToDecimal(parameters[4], CultureInfo.InvariantCulture);
                        PavementPermeability = Convert.ToDecimal(parameters[5], CultureInfo.InvariantCulture);
                        PavementCloggingFactor = Convert.ToDecimal(parameters[6], CultureInfo.InvariantCulture);
                        break;
                    }
                // STORAGE needs six entries; its third value is the infiltration rate the grid
                // labels Conductivity.
                case "STORAGE":
                    {
                        StorageHeight = Convert.ToDecimal(parameters[2], CultureInfo.InvariantCulture);
                        StorageVoidRatio = Convert.ToDecimal(parameters[3], CultureInfo.InvariantCulture);
                        StorageInfiltrationRate = Convert.ToDecimal(parameters[4], CultureInfo.InvariantCulture);
                        StorageCloggingFactor = Convert.ToDecimal(parameters[5], CultureInfo.InvariantCulture);
                        break;
                    }
                // DRAIN reads four values for every type, the last being the delay that only rain
                // barrels show.
                case "DRAIN":
                    {
                        UnderdrainDrainCoefficent = Convert.ToDecimal(parameters[2], CultureInfo.InvariantCulture);
                        UnderdrainDrainExponent = Convert.ToDecimal(parameters[3], CultureInfo.InvariantCulture);
                        UnderdrainDrainOffsetHeight = Convert.ToDecimal(parameters[4], CultureInfo.InvariantCulture);
                        UnderdrainDrainDelay = Convert.ToDecimal(parameters[5], CultureInfo.InvariantCulture);
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds a control with the given name and a Type taken from a short code matched
        /// case-insensitively, so "bc" and "BC" both give BioRetentionCell. A code outside the five
        /// cases leaves Type at the enum's default value instead of failing, and a null code throws
        /// at ToUpper. Layer values keep their field-initializer defaults until PopulateProperties
        /// is called.
        /// </summary>
        public static LIDControl CreateLID(string name, string type)
        {
            // Type is assigned afterwards through its setter, so that change goes through
            // SetModified and OnPropertyChanged like any other edit.
            LIDControl toReturn = new LIDControl
            {
                Name = name
            };

            switch (type.ToUpper())
            {
                case "BC":
                    toReturn.Type = LIDType.BioRetentionCell;
                    break;
                case "PP":
                    toReturn.Type = LIDType.PorousPavement;
                    break;
                case "IT":
                    toReturn.Type = LIDType.InfiltrationTrench;
                    break;
                case "RB":
                    toReturn.Type = LIDType.RainBarrel;
                    break;
                case "VS":
                    toReturn.Type = LIDType.VegetativeSwale;
                    break;
            }

            return toReturn;
        }
    }

}
