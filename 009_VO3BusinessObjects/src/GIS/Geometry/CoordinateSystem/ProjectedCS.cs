/*
 * Wraps an ArcObjects projected coordinate system and mirrors its projection parameters as
 * properties with change tracking, binding and data contract serialisation. Each numeric setter
 * records the change, stores the value locally, pushes it to the wrapped
 * IProjectedCoordinateSystem5 and then raises a change notification, keeping both copies in step.
 * UpdateProperties goes the other way: it asks the current projection which parameters it uses,
 * lists them in AvailableProperties as name entries for editing, and copies each value from the
 * ArcObjects object into this wrapper. Redefine also rebinds the geographic system, unit and
 * projection wrappers.
 */
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using VALRENO;
using VO3.BusinessObjects.Properties;
using System.Collections.ObjectModel;
using ThirdParty.Logger;
using GIS.BusinessObjects;

namespace VO3.BusinessObjects.GIS.Geometry.CoordinateSystem
{
    [DataContract]
    public class ProjectedCS : BaseCoordinateSystem
    {
        #region + Properties +

        /// <summary>
        /// A cast rather than as, so a wrapped object lacking this interface fails here instead of
        /// yielding null; every parameter setter below depends on it.
        /// </summary>
        public IProjectedCoordinateSystem5 ArcInterface
        {
            get { return (IProjectedCoordinateSystem5)ArcObject; }
        }

        [DataMember]
        private double _azimuth;

        /// <summary>
        /// Setting writes straight through to the ArcObjects object, so this wrapper must already
        /// hold a valid ArcObject; the same holds for every numeric parameter setter below.
        /// </summary>
        public double Azimuth
        {
            get { return _azimuth; }
            set
            {
                // SetModified is called before the field changes, so it receives the old value
                // alongside the new one.
                SetModified(this, "Azimuth", _azimuth, value);
                _azimuth = value;
                ArcInterface.Azimuth = _azimuth;
                OnPropertyChanged("Azimuth");
            }
        }

        [DataMember]
        private double _centralMeridian;

        /// <summary>
        /// The central meridian goes through the indexed accessor with a true flag, matching
        /// get_CentralMeridian(true) in UpdateProperties, so reads and writes use the same form of
        /// the value.
        /// </summary>
        public double CentralMeridian
        {
            get { return _centralMeridian; }
            set
            {
                SetModified(this, "CentralMeridian", _centralMeridian, value);
                _centralMeridian = value;
                ArcInterface.set_CentralMeridian(true, value);
                OnPropertyChanged("CentralMeridian");
            }
        }

        [DataMember]
        private double _centralParallel;

        public double CentralParallel
        {
            get { return _centralParallel; }
            set
            {
                SetModified(this, "CentralParallel", _centralParallel, value);
                _centralParallel = value;
                ArcInterface.CentralParallel = _centralParallel;
                OnPropertyChanged("CentralParallel");
            }
        }

        /// <summary>
        /// Not a data member, so the unit is not serialised and falls back to the metre default on
        /// first read after deserialisation, until Redefine rebinds it.
        /// </summary>
        private LinearUnit _coordinateUnit;

        /// <summary>
        /// Unlike the numeric parameters, this setter and those of GeographicCoordinateSystem and
        /// Projection do not touch the ArcObjects object; Redefine copies their ArcObject and
        /// factory code from it instead.
        /// </summary>
        public LinearUnit CoordinateUnit
        {
            get { return _coordinateUnit ?? (_coordinateUnit = new LinearUnit((Int32)esriSRUnitType.esriSRUnit_Meter)); }
            set
            {
                SetModified(this, "CoordinateUnit", _coordinateUnit, value);
                _coordinateUnit = value;
                OnPropertyChanged("CoordinateUnit");
            }
        }

        [DataMember]
        private double _falseEasting;

        public double FalseEasting
        {
            get { return _falseEasting; }
            set
            {
                SetModified(this, "FalseEasting", _falseEasting, value);
                _falseEasting = value;
                ArcInterface.FalseEasting = _falseEasting;
                OnPropertyChanged("FalseEasting");
            }
        }

        [DataMember]
        private double _falseNorthing;

        public double FalseNorthing
        {
            get { return _falseNorthing; }
            set
            {
                SetModified(this, "FalseNorthing", _falseNorthing, value);
                _falseNorthing = value;
                ArcInterface.FalseNorthing = _falseNorthing;
                OnPropertyChanged("FalseNorthing");
            }
        }

        [DataMember]
        private GeographicCS _geographicCoordinateSystem;

        /// <summary>
        /// Defaults to NAD 1983 on first read when nothing has been set.
        /// </summary>
        public GeographicCS GeographicCoordinateSystem
        {
            get { return _geographicCoordinateSystem ?? (_geographicCoordinateSystem = new GeographicCS((Int32)esriSRGeoCSType.esriSRGeoCS_NAD1983)); }
            set
            {
                SetModified(this, "GeographicCoordinateSystem", _geographicCoordinateSystem, value);
                _geographicCoordinateSystem = value;
                OnPropertyChanged("GeographicCoordinateSystem");
            }
        }

        [DataMember]
        private double _height;

        public double Height
        {
            get { return _height; }
            set
            {
                SetModified(this, "Height", _height, value);
                _height = value;
                ArcInterface.Height = _height;
                OnPropertyChanged("Height");
            }
        }

        [DataMember]
        private double _latitudeOf1st;

        public double LatitudeOf1st
        {
            get { return _latitudeOf1st; }
            set
            {
                SetModified(this, "LatitudeOf1st", _latitudeOf1st, value);
                _latitudeOf1st = value;
                ArcInterface.LatitudeOf1st = _latitudeOf1st;
                OnPropertyChanged("LatitudeOf1st");
            }
        }

        [DataMember]
        private double _latitudeOf2nd;

        public double LatitudeOf2nd
        {
            get { return _latitudeOf2nd; }
            set
            {
                SetModified(this, "LatitudeOf2nd", _latitudeOf2nd, value);
                _latitudeOf2nd = value;
                ArcInterface.LatitudeOf2nd = _latitudeOf2nd;
                OnPropertyChanged("LatitudeOf2nd");
            }
        }

        [DataMember]
        private double _latitudeOfCenter;

        public double LatitudeOfCenter
        {
            get { return _latitudeOfCenter; }
            set
            {
                SetModified(this, "LatitudeOfCenter", _latitudeOfCenter, value);
                _latitudeOfCenter = value;
                ArcInterface.LatitudeOfCenter = _latitudeOfCenter;
                OnPropertyChanged("LatitudeOfCenter");
            }
        }

        [DataMember]
        private double _latitudeOfOrigin;

        public double LatitudeOfOrigin
        {
            get { return _latitudeOfOrigin; }
            set
            {
                SetModified(this, "LatitudeOfOrigin", _latitudeOfOrigin, value);
                _latitudeOfOrigin = value;
                ArcInterface.LatitudeOfOrigin = _latitudeOfOrigin;
                OnPropertyChanged("LatitudeOfOrigin");
            }
        }

        [DataMember]
        private double _longitudeOf1st;

        public double LongitudeOf1st
        {
            get { return _longitudeOf1st; }
            set
            {
                SetModified(this, "LongitudeOf1st", _longitudeOf1st, value);
                _longitudeOf1st = value;
                ArcInterface.LongitudeOf1st = _longitudeOf1st;
                OnPropertyChanged("LongitudeOf1st");
            }
        }

        [DataMember]
        private double _longitudeOf2nd;

        public double LongitudeOf2nd
        {
            get { return _longitudeOf2nd; }
            set
            {
                SetModified(this, "LongitudeOf2nd", _longitudeOf2nd, value);
                _longitudeOf2nd = value;
                ArcInterface.LongitudeOf2nd = _longitudeOf2nd;
                OnPropertyChanged("LongitudeOf2nd");
            }
        }

        [DataMember]
        private double _longitudeOfCenter;

        public double LongitudeOfCenter
        {
            get { return _longitudeOfCenter; }
            set
            {
                SetModified(this, "LongitudeOfCenter", _longitudeOfCenter, value);
                _longitudeOfCenter = value;
                ArcInterface.LongitudeOfCenter = _longitudeOfCenter;
                OnPropertyChanged("LongitudeOfCenter");
            }
        }

        [DataMember]
        private double _longitudeOfOrigin;

        public double LongitudeOfOrigin
        {
            get { return _longitudeOfOrigin; }
            set
            {
                SetModified(this, "LongitudeOfOrigin", _longitudeOfOrigin, value);
                _longitudeOfOrigin = value;
                ArcInterface.LongitudeOfOrigin = _longitudeOfOrigin;
                OnPropertyChanged("LongitudeOfOrigin");
            }
        }

        [DataMember]
        private Projection _projection;

        /// <summary>
        /// Defaults on first read to a transverse Mercator projection owned by this system;
        /// UpdateProperties asks it which parameters apply.
        /// </summary>
        public Projection Projection
        {
            get { return _projection ?? (_projection = new Projection(this, (Int32)esriSRProjectionType.esriSRProjection_TransverseMercator)); }
            set
            {
                SetModified(this, "Projection", _projection, value);
                _projection = value;
                OnPropertyChanged("Projection");
            }
        }

        [DataMember]
        private double _pseudoStandardParallel1;

        public double PseudoStandardParallel1
        {
            get { return _pseudoStandardParallel1; }
            set
            {
                SetModified(this, "PseudoStandardParallel1", _pseudoStandardParallel1, value);
                _pseudoStandardParallel1 = value;
                ArcInterface.PseudoStandardParallel1 = _pseudoStandardParallel1;
                OnPropertyChanged("PseudoStandardParallel1");
            }
        }

        [DataMember]
        private double _rotation;

        public double Rotation
        {
            get { return _rotation; }
            set
            {
                SetModified(this, "Rotation", _rotation, value);
                _rotation = value;
                ArcInterface.Rotation = _rotation;
                OnPropertyChanged("Rotation");
            }
        }

        [DataMember]
        private double _scaleFactor;

        public double ScaleFactor
        {
            get { return _scaleFactor; }
            set
            {
                SetModified(this, "ScaleFactor", _scaleFactor, value);
                _scaleFactor = value;
                ArcInterface.ScaleFactor = _scaleFactor;
                OnPropertyChanged("ScaleFactor");
            }
        }

        [DataMember]
        private double _standardParallel1;

        public double StandardParallel1
        {
            get { return _standardParallel1; }
            set
            {
                SetModified(this, "StandardParallel1", _standardParallel1, value);
                _standardParallel1 = value;
                ArcInterface.StandardParallel1 = _standardParallel1;
                OnPropertyChanged("StandardParallel1");
            }
        }

        [DataMember]
        private double _standardParallel2;

        public double StandardParallel2
        {
            get { return _standardParallel2; }
            set
            {
                SetModified(this, "StandardParallel2", _standardParallel2, value);
                _standardParallel2 = value;
                ArcInterface.StandardParallel2 = _standardParallel2;
                OnPropertyChanged("StandardParallel2");
            }
        }

        [DataMember]
        private double _xScaleFactor;

        public double XScaleFactor
        {
            get { return _xScaleFactor; }
            set
            {
                SetModified(this, "XScaleFactor", _xScaleFactor, value);
                _xScaleFactor = value;
                ArcInterface.XScaleFactor = _xScaleFactor;
                OnPropertyChanged("XScaleFactor");
            }
        }

        [DataMember]
        private double _yScaleFactor;

        public double YScaleFactor
        {
            get { return _yScaleFactor; }
            set
            {
                SetModified(this, "YScaleFactor", _yScaleFactor, value);
                _yScaleFactor = value;
                ArcInterface.YScaleFactor = _yScaleFactor;
                OnPropertyChanged("YScaleFactor");
            }
        }

        /// <summary>
        /// Binds one parameter name to its owning coordinate system so a grid can show and edit it;
        /// the entry holds no value of its own.
        /// </summary>
        [DataContract]
        public class ProjectionEntry
        {
            [DataMember]
            private string _property;
            [DataMember]
            private ProjectedCS _projectedCoordinateSystem;

            public string Property
            {
                get { return _property; }
                set { _property = value; }
            }

            /// <summary>
            /// Reads and writes go through the owner's GetPropertyValue and SetPropertyValue with
            /// Property as the name; reads are converted to decimal, so a stored 500000.0 reads as
            /// 500000m.
            /// </summary>
            public decimal Value
            {
                get { return Convert.ToDecimal(ProjectedCoordinateSystem.GetPropertyValue(Property)); }
                set { ProjectedCoordinateSystem.SetPropertyValue(Property, value); }
            }

            public ProjectedCS ProjectedCoordinateSystem
            {
                get { return _projectedCoordinateSystem; }
                set { _projectedCoordinateSystem = value; }
            }

            public ProjectionEntry(string property, ProjectedCS projectedCoordinateSystem)
            {
                _property = property;
                _projectedCoordinateSystem = projectedCoordinateSystem;
            }
        }

        /// <summary>
        /// Not a data member, so after deserialisation the list starts empty until UpdateProperties
        /// fills it.
        /// </summary>
        private ObservableCollection<ProjectionEntry> _availableProperties;

        public ObservableCollection<ProjectionEntry> AvailableProperties
        {
            get { return _availableProperties ?? (_availableProperties = new ObservableCollection<ProjectionEntry>()); }
            set { SetModified(this, "AvailableProperties", _availableProperties, value); _availableProperties = value; OnPropertyChanged("AvailableProperties"); }
        }

        #endregion

        #region + Constructors +

        /// <summary>
        /// Builds from a factory code alone; that code is also the only thing Equals compares.
        /// </summary>
        public ProjectedCS(Int32 factoryCode = 26917)
            : base(factoryCode)
        {

        }

        /// <summary>
        /// Takes the spatial reference from a layer's dataset or from a map, then reads the factory
        /// code back from it, so the result matches the component's own system; it starts from code
        /// 0 because the real code is known only after the reference is fetched.
        /// </summary>
        public ProjectedCS(GISComponent component)
            : base(0)
        {
            if (component is GenericLayer)
                ArcObject = ((IGeoDataset)((GenericLayer)component).ArcLayer).SpatialReference;
            else if (component is GenericMap)
                ArcObject = ((GenericMap)component).ArcMap.SpatialReference;

            FactoryCode = ((IProjectedCoordinateSystem)ArcObject).FactoryCode;
        }

        /// <summary>
        /// The given reference replaces whatever ArcObject the base constructor set up, so this
        /// wrapper holds that same object and the setters above change it.
        /// </summary>
        public ProjectedCS(ISpatialReferenceInfo spatialReference)
            : base(spatialReference.FactoryCode)
        {
            ArcObject = spatialReference;
        }

        /// <summary>
        /// The as cast gives null when the factory returns a system that lacks
        /// IProjectedCoordinateSystem5.
        /// </summary>
        public override object CreateArcObject()
        {
            return GISFunctions.SpatialReferenceFactory.CreateProjectedCoordinateSystem(FactoryCode) as IProjectedCoordinateSystem5;
        }

        public override void UpdateProperties()
        {
            var type = typeof(IProjectedCoordinateSystem5);

            // Default parameter names carry underscores that the interface's property names lack,
            // so every underscore is removed: a parameter named False_Easting becomes FalseEasting
            // and matches that property; names with no matching property are skipped.
            var names = Projection.ArcInterfaceGen.GetDefaultParameters().Select(parameter => Regex.Replace(parameter.Name, "_", ""));

            PropertyInfo propertyInfo;

            try
            {
                // Cleared first so repeated calls do not duplicate entries; any exception is
                // logged and swallowed, leaving only the entries added before it.
                AvailableProperties.Clear();

                foreach (var name in names)
                {
                    propertyInfo = type.GetProperty(name);
                    if (propertyInfo != null)
                    {
                        //get the properties
                        AvailableProperties.Add(new ProjectionEntry(name, this));
                        // The interface's CentralMeridian takes an argument, so reading it with no
                        // index arguments like the other names would fail; it is read through
                        // get_CentralMeridian(true) instead, and assigning through the property
                        // writes it back to the ArcObjects object and raises change notification.
                        if (name == "CentralMeridian")
                        {
                            //get the arc property
                            CentralMeridian = ArcInterface.get_CentralMeridian(true);
                        }
                        else
                            SetPropertyValue(name, propertyInfo.GetValue(ArcInterface, null));
                    }
                }
            }
            catch (Exception exce)
            {
                Logger.Log.Debug(exce);
            }

        }

        /// <summary>
        /// Define only refreshes the parameter list, while Redefine below also rebinds the
        /// geographic system, unit and projection wrappers.
        /// </summary>
        public override void Define()
        {
            UpdateProperties();
        }

        public override void Redefine()
        {
            UpdateProperties();

            // Each wrapper is pointed at the ArcObjects object's current part and given its
            // factory code, so the names shown elsewhere reflect the wrapped system rather than
            // the lazy defaults.
            GeographicCoordinateSystem.ArcObject = ArcInterface.GeographicCoordinateSystem;
            GeographicCoordinateSystem.FactoryCode = ArcInterface.GeographicCoordinateSystem.FactoryCode;
            CoordinateUnit.ArcObject = ArcInterface.CoordinateUnit;
            CoordinateUnit.FactoryCode = ArcInterface.CoordinateUnit.FactoryCode;
            Projection.ArcObject = ArcInterface.Projection;
            Projection.FactoryCode = ArcInterface.Projection.FactoryCode;
        }

        public override string Description
        {
            get
            {
                // Reading the nested names triggers the lazy defaults above, so unset parts show
                // their default names.
                var _strBuilder = new StringBuilder();

                _strBuilder.AppendLine("Name: " + Name);
                _strBuilder.AppendLine("Projection: " + Projection.Name);
                _strBuilder.AppendLine("Geographic Coordinate System: " + GeographicCoordinateSystem.Name);
                _strBuilder.AppendLine("Datum: " + GeographicCoordinateSystem.Datum.Name);
                _strBuilder.AppendLine("Linear Unit: " + CoordinateUnit.Name);

                return _strBuilder.ToString();
            }
        }

        /// <summary>
        /// Only the factory code is compared, so two systems with the same code but different
        /// edited parameters count as equal; null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ProjectedCS;
            if (other == null)
                return false;

            return other.FactoryCode == FactoryCode;
        }
        #endregion
    }
}
