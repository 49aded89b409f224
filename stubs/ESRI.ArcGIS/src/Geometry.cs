// Stand-in for ESRI.ArcGIS.Geometry (ArcObjects geometry library): geometries keep their coordinates and
// points; the spatial operators (projection, buffer, union, relations) do no computation and return empty results.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0,
        esriGeometryPoint = 1,
        esriGeometryMultipoint = 2,
        esriGeometryPolyline = 3,
        esriGeometryPolygon = 4,
        esriGeometryEnvelope = 5,
        esriGeometryPath = 6,
        esriGeometryLine = 13,
        esriGeometryBag = 17
    }

    [Flags]
    public enum esriSegmentExtension
    {
        esriNoExtension = 0,
        esriExtendTangentAtFrom = 1,
        esriExtendEmbeddedAtFrom = 2,
        esriExtendTangentAtTo = 8,
        esriExtendEmbeddedAtTo = 16,
        esriExtendTangents = esriExtendTangentAtFrom | esriExtendTangentAtTo,
        esriExtendEmbedded = esriExtendEmbeddedAtFrom | esriExtendEmbeddedAtTo
    }

    public enum esriSRProjCSType
    {
    }
    public enum esriSRGeoCSType
    {
        esriSRGeoCS_NAD1983 = 4269,
        esriSRGeoCS_WGS1984 = 4326
    }
    public enum esriSRUnitType
    {
        esriSRUnit_Meter = 9001,
        esriSRUnit_Foot = 9002,
        esriSRUnit_SurveyFoot = 9003,
        esriSRUnit_Radian = 9101,
        esriSRUnit_Degree = 9102
    }
    public enum esriSRUnit2Type
    {
        esriSRUnit_Kilometer = 9036
    }
    public enum esriSRProjectionType
    {
        esriSRProjection_TransverseMercator = 43006
    }
    public enum esriSRProjection2Type
    {
        esriSRProjection_Mercator = 43004
    }
    public enum esriSRProjection3Type
    {
        esriSRProjection_LambertConformalConic = 43020
    }
    public enum esriSRProjection4Type
    {
        esriSRProjection_AlbersEqualArea = 43007
    }
    public enum esriSRDatumType
    {
        esriSRDatum_NAD1983 = 6269,
        esriSRDatum_WGS1984 = 6326
    }
    public enum esriSRDatum2Type
    {
        esriSRDatum_NAD1927 = 6267
    }
    public enum esriSRDatum3Type
    {
        esriSRDatum_NAD1983_CSRS = 6140
    }
    public enum esriSRPrimeMType
    {
        esriSRPrimeM_Greenwich = 8901
    }
    public enum esriSRPrimeM2Type
    {
        esriSRPrimeM_Paris = 8903
    }
    public enum esriGeometryHitPartType
    {
        esriGeometryPartVertex = 1,
        esriGeometryPartBoundary = 4,
    }

    public interface ISpatialReferenceInfo
    {
        string Name { get; set; }
        int FactoryCode { get; set; }
        string Alias { get; set; }
        string Abbreviation { get; set; }
        string Remarks { get; set; }
    }
    public interface ISpatialReference : ISpatialReferenceInfo
    {
    }
    public interface IUnit : ISpatialReferenceInfo
    {
    }
    public interface ILinearUnit : IUnit
    {
        double MetersPerUnit { get; set; }
    }
    public interface ILinearUnitEdit
    {
        void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object MetersPerUnit = null);
    }
    public interface IAngularUnit : IUnit
    {
        double RadiansPerUnit { get; set; }
    }
    public interface IAngularUnitEdit
    {
        void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object RadiansPerUnit = null);
    }
    public interface ISpheroid : ISpatialReferenceInfo
    {
        double Flattening { get; set; }
        double SemiMajorAxis { get; set; }
        double SemiMinorAxis { get; set; }
    }
    public interface ISpheroidEdit
    {
        void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object SemiMajorAxis = null, object Flattening = null);
    }
    public interface IDatum : ISpatialReferenceInfo
    {
        ISpheroid Spheroid { get; set; }
    }
    public interface IDatumEdit
    {
        void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object Spheroid = null);
    }
    public interface IPrimeMeridian : ISpatialReferenceInfo
    {
        double Longitude { get; set; }
    }
    public interface IPrimeMeridianEdit
    {
        void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object Longitude = null);
    }
    public interface IParameter
    {
        string Name { get; set; }
        double Value { get; set; }
    }
    public interface IProjection : ISpatialReferenceInfo
    {
    }
    public interface IProjectionGEN : IProjection
    {
        IParameter[] GetDefaultParameters();
    }
    public interface IGeographicCoordinateSystem : ISpatialReference
    {
        string Usage { get; set; }
        IDatum Datum { get; set; }
        IPrimeMeridian PrimeMeridian { get; set; }
        IAngularUnit CoordinateUnit { get; set; }
    }
    public interface IGeographicCoordinateSystemEdit
    {
        void DefineEx(string Name, string Alias, string Abbreviation, string Remarks, string Usage, IDatum Datum, IPrimeMeridian PrimeMeridian, IAngularUnit AngularUnit);
    }
    public interface IProjectedCoordinateSystem : ISpatialReference
    {
        IGeographicCoordinateSystem GeographicCoordinateSystem { get; set; }
        ILinearUnit CoordinateUnit { get; set; }
        IProjection Projection { get; set; }
        double FalseEasting { get; set; }
        double FalseNorthing { get; set; }
        double get_CentralMeridian(bool inDegrees);
        void set_CentralMeridian(bool inDegrees, double value);
    }
    public interface IProjectedCoordinateSystem5 : IProjectedCoordinateSystem
    {
        double Azimuth { get; set; }
        double CentralParallel { get; set; }
        double FalseEasting { get; set; }
        double FalseNorthing { get; set; }
        double Height { get; set; }
        double LatitudeOf1st { get; set; }
        double LatitudeOf2nd { get; set; }
        double LatitudeOfCenter { get; set; }
        double LatitudeOfOrigin { get; set; }
        double LongitudeOf1st { get; set; }
        double LongitudeOf2nd { get; set; }
        double LongitudeOfCenter { get; set; }
        double LongitudeOfOrigin { get; set; }
        double PseudoStandardParallel1 { get; set; }
        double Rotation { get; set; }
        double ScaleFactor { get; set; }
        double StandardParallel1 { get; set; }
        double StandardParallel2 { get; set; }
        double XScaleFactor { get; set; }
        double YScaleFactor { get; set; }
    }
    public class LinearUnitClass : ILinearUnit, ILinearUnitEdit
    {
        public void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object MetersPerUnit = null)
        {
            SpatialReferenceInfo.Define(this, Name, Alias, Abbreviation, Remarks);
            if (MetersPerUnit is double) this.MetersPerUnit = (double)MetersPerUnit;
        }
        public double MetersPerUnit { get; set; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
    }
    public class AngularUnitClass : IAngularUnit, IAngularUnitEdit
    {
        public void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object RadiansPerUnit = null)
        {
            SpatialReferenceInfo.Define(this, Name, Alias, Abbreviation, Remarks);
            if (RadiansPerUnit is double) this.RadiansPerUnit = (double)RadiansPerUnit;
        }
        public double RadiansPerUnit { get; set; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
    }
    public class SpheroidClass : ISpheroid, ISpheroidEdit
    {
        public void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object SemiMajorAxis = null, object Flattening = null)
        {
            SpatialReferenceInfo.Define(this, Name, Alias, Abbreviation, Remarks);
            if (SemiMajorAxis is double) this.SemiMajorAxis = (double)SemiMajorAxis;
            // SemiMinorAxis is not derived here and stays at whatever was set. ArcObjects computes
            // it as a(1 − f) from SemiMajorAxis and Flattening.
            if (Flattening is double) this.Flattening = (double)Flattening;
        }
        public double Flattening { get; set; }
        public double SemiMajorAxis { get; set; }
        public double SemiMinorAxis { get; set; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
    }
    public class DatumClass : IDatum, IDatumEdit
    {
        public void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object Spheroid = null)
        {
            SpatialReferenceInfo.Define(this, Name, Alias, Abbreviation, Remarks);
            if (Spheroid is ISpheroid) this.Spheroid = (ISpheroid)Spheroid;
        }
        public ISpheroid Spheroid { get; set; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
    }
    public class PrimeMeridianClass : IPrimeMeridian, IPrimeMeridianEdit
    {
        public void Define(object Name = null, object Alias = null, object Abbreviation = null, object Remarks = null, object Longitude = null)
        {
            SpatialReferenceInfo.Define(this, Name, Alias, Abbreviation, Remarks);
            if (Longitude is double) this.Longitude = (double)Longitude;
        }
        public double Longitude { get; set; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
    }
    public class ProjectionClass : IProjectionGEN, IProjection
    {
        /// <summary>
        /// An empty array comes back, unlike ArcObjects, which returns the projection's default
        /// parameter set.
        /// </summary>
        public IParameter[] GetDefaultParameters() { return new IParameter[0]; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
    }

    /// <summary>Sets the given parts of a spatial reference object; a part passed as Type.Missing (or null) stays.</summary>
    public static class SpatialReferenceInfo
    {
        public static void Define(ISpatialReferenceInfo info, object name, object alias, object abbreviation, object remarks)
        {
            if (name is string) info.Name = (string)name;
            if (alias is string) info.Alias = (string)alias;
            if (abbreviation is string) info.Abbreviation = (string)abbreviation;
            if (remarks is string) info.Remarks = (string)remarks;
        }
    }
    public interface IUnknownCoordinateSystem : ISpatialReference
    {
    }
    public interface ISpatialReferenceResolution
    {
        void ConstructFromHorizon();
    }
    public interface ISpatialReferenceTolerance
    {
        void SetDefaultXYTolerance();
    }
    public class GeographicCoordinateSystemClass : IGeographicCoordinateSystem, IGeographicCoordinateSystemEdit, ISpatialReferenceResolution, ISpatialReferenceTolerance, IClone
    {
        public void DefineEx(string Name, string Alias, string Abbreviation, string Remarks, string Usage, IDatum Datum, IPrimeMeridian PrimeMeridian, IAngularUnit AngularUnit)
        {
            this.Name = Name;
            this.Alias = Alias;
            this.Abbreviation = Abbreviation;
            this.Remarks = Remarks;
            this.Usage = Usage;
            this.Datum = Datum;
            this.PrimeMeridian = PrimeMeridian;
            this.CoordinateUnit = AngularUnit;
        }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public string Usage { get; set; }
        public IDatum Datum { get; set; }
        public IPrimeMeridian PrimeMeridian { get; set; }
        public IAngularUnit CoordinateUnit { get; set; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// ConstructFromHorizon and SetDefaultXYTolerance do nothing in this stub's coordinate
        /// system classes. In ArcObjects they set the XY domain and the default XY tolerance.
        /// </summary>
        public void ConstructFromHorizon() { }
        public void SetDefaultXYTolerance() { }
    }
    public class ProjectedCoordinateSystemClass : IProjectedCoordinateSystem5, IProjectedCoordinateSystem, ISpatialReferenceResolution, ISpatialReferenceTolerance, IClone
    {
        private double _centralMeridian;
        /// <summary>
        /// The inDegrees flag is ignored and the stored value comes back as it was set. ArcObjects
        /// uses the flag to choose between degrees and the coordinate system's own angular unit.
        /// </summary>
        public double get_CentralMeridian(bool inDegrees) { return _centralMeridian; }
        public void set_CentralMeridian(bool inDegrees, double value) { _centralMeridian = value; }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public double Azimuth { get; set; }
        public double CentralParallel { get; set; }
        public double FalseEasting { get; set; }
        public double FalseNorthing { get; set; }
        public double Height { get; set; }
        public double LatitudeOf1st { get; set; }
        public double LatitudeOf2nd { get; set; }
        public double LatitudeOfCenter { get; set; }
        public double LatitudeOfOrigin { get; set; }
        public double LongitudeOf1st { get; set; }
        public double LongitudeOf2nd { get; set; }
        public double LongitudeOfCenter { get; set; }
        public double LongitudeOfOrigin { get; set; }
        public double PseudoStandardParallel1 { get; set; }
        public double Rotation { get; set; }
        public double ScaleFactor { get; set; }
        public double StandardParallel1 { get; set; }
        public double StandardParallel2 { get; set; }
        public double XScaleFactor { get; set; }
        public double YScaleFactor { get; set; }
        public IGeographicCoordinateSystem GeographicCoordinateSystem { get; set; }
        public ILinearUnit CoordinateUnit { get; set; }
        public IProjection Projection { get; set; }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
        public void ConstructFromHorizon() { }
        public void SetDefaultXYTolerance() { }
    }
    public class UnknownCoordinateSystemClass : IUnknownCoordinateSystem, ISpatialReferenceResolution, ISpatialReferenceTolerance, IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
        public void ConstructFromHorizon() { }
        public void SetDefaultXYTolerance() { }
    }

    public interface ISpatialReferenceFactory
    {
        IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType);
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType);
        IDatum CreateDatum(int datumType);
        ISpheroid CreateSpheroid(int spheroidType);
        IPrimeMeridian CreatePrimeMeridian(int primeMeridianType);
        IProjection CreateProjection(int projectionType);
        IUnit CreateUnit(int unitType);
        ISpatialReferenceInfo CreateESRISpatialReferenceInfoFromPRJFile(string prjFile);
    }
    public interface ISpatialReferenceFactory2 : ISpatialReferenceFactory
    {
    }
    public interface ISpatialReferenceFactory3 : ISpatialReferenceFactory2
    {
    }
    public interface ISpatialReferenceFactory4 : ISpatialReferenceFactory3
    {
    }
    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory4, ISpatialReferenceFactory3, ISpatialReferenceFactory2, ISpatialReferenceFactory
    {
        /// <summary>
        /// Each factory method here only stamps FactoryCode on an otherwise blank object.
        /// ArcObjects fills in the name, datum, spheroid, units and parameters that belong to the
        /// code.
        /// </summary>
        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType) { return new GeographicCoordinateSystemClass { FactoryCode = gcsType }; }
        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType) { return new ProjectedCoordinateSystemClass { FactoryCode = pcsType }; }
        public IDatum CreateDatum(int datumType) { return new DatumClass { FactoryCode = datumType, Spheroid = new SpheroidClass() }; }
        public ISpheroid CreateSpheroid(int spheroidType) { return new SpheroidClass { FactoryCode = spheroidType }; }
        public IPrimeMeridian CreatePrimeMeridian(int primeMeridianType) { return new PrimeMeridianClass { FactoryCode = primeMeridianType }; }
        public IProjection CreateProjection(int projectionType) { return new ProjectionClass { FactoryCode = projectionType }; }
        public IUnit CreateUnit(int unitType)
        {
            // Codes 9101 to 9199 give an angular unit and any other code gives a linear one, so
            // 9102 yields AngularUnitClass and 9001 yields LinearUnitClass. Either way,
            // RadiansPerUnit or MetersPerUnit stays at 0, unlike ArcObjects.
            if (unitType > 9100 && unitType < 9200) return new AngularUnitClass { FactoryCode = unitType };
            return new LinearUnitClass { FactoryCode = unitType };
        }
        /// <summary>
        /// Returns null without reading the file, unlike ArcObjects, which parses the projection
        /// file into a spatial reference.
        /// </summary>
        public ISpatialReferenceInfo CreateESRISpatialReferenceInfoFromPRJFile(string prjFile) { return default(ISpatialReferenceInfo); }
    }

    public interface IGeometry
    {
        ISpatialReference SpatialReference { get; set; }
        esriGeometryType GeometryType { get; }
        bool IsEmpty { get; }
        IEnvelope Envelope { get; }
        void Project(ISpatialReference newReferenceSystem);
        void QueryEnvelope(IEnvelope outEnvelope);
    }
    public interface IZAware
    {
        bool ZAware { get; set; }
    }
    public interface IMAware
    {
    }
    public interface IPnt
    {
        double X { get; set; }
        double Y { get; set; }
    }
    public class DblPntClass : IPnt
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double M { get; set; }
        int ID { get; set; }
        void PutCoords(double X, double Y);
        int Compare(IPoint otherPoint);
    }
    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        void PutCoords(double XMin, double YMin, double XMax, double YMax);
        void Union(IEnvelope inEnvelope);
        void Expand(double dx, double dy, bool asRatio);
        IPoint UpperLeft { get; set; }
        IPoint UpperRight { get; set; }
        IPoint LowerLeft { get; set; }
        IPoint LowerRight { get; set; }
    }
    public interface ICurve : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
        bool IsClosed { get; }
        void GetSubcurve(double fromDistance, double toDistance, bool asRatio, out ICurve outSubcurve);
        void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint, ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide);
        void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint);
    }
    public interface ISegment : ICurve
    {
    }
    public interface ILine : ISegment
    {
        double Angle { get; }
        void PutCoords(IPoint from, IPoint to);
    }
    public class LineClass : ILine, ISegment, IClone
    {
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryLine; } }
        public void PutCoords(IPoint from, IPoint to) { FromPoint = from; ToPoint = to; }
        public double Angle { get { return FromPoint == null || ToPoint == null ? 0 : Math.Atan2(ToPoint.Y - FromPoint.Y, ToPoint.X - FromPoint.X); } }
        public double Length { get { return FromPoint == null || ToPoint == null ? 0 : Math.Sqrt(Math.Pow(ToPoint.X - FromPoint.X, 2) + Math.Pow(ToPoint.Y - FromPoint.Y, 2)); } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public IPoint FromPoint { get; set; }
        public IPoint ToPoint { get; set; }
        public bool IsClosed { get; set; }
        /// <summary>
        /// GetSubcurve yields null and the two query methods leave outPoint and the ref values
        /// untouched. ArcObjects computes these along the curve.
        /// </summary>
        public void GetSubcurve(double fromDistance, double toDistance, bool asRatio, out ICurve outSubcurve) { outSubcurve = default(ICurve); }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint, ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide) { }
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint) { }
        public ISpatialReference SpatialReference { get; set; }
        public bool IsEmpty { get; set; }
        /// <summary>
        /// Envelope is a plain property that starts as null, and IsEmpty is a flag that starts as
        /// false. ArcObjects derives both from the endpoints.
        /// </summary>
        public IEnvelope Envelope { get; set; }
        /// <summary>
        /// Project and QueryEnvelope do nothing in every geometry class of this stub. ArcObjects
        /// reprojects the coordinates and fills outEnvelope with the geometry's extent.
        /// </summary>
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
    }
    public interface IPath : ICurve
    {
    }
    public interface IRing : ICurve
    {
    }
    public interface IPolycurve : ICurve
    {
        void Densify(double maxSegmentLength, double maxDeviation);
        void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool SplitHappened, out int newPartIndex, out int newSegmentIndex);
    }
    public interface IPolyline : IPolycurve
    {
    }
    public interface IPolygon : IPolycurve
    {
        void Close();
        void SimplifyPreserveFromTo();
    }
    public interface IMultipoint : IGeometry
    {
    }
    public interface IArea
    {
        double Area { get; }
        IPoint Centroid { get; }
    }
    public interface IPointCollection
    {
        int PointCount { get; }
        void AddPoint(IPoint inPoint, object before = null, object after = null);
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        void RemovePoints(int index, int count);
        void UpdatePoint(int i, IPoint p);
        void AddPointCollection(IPointCollection newPoints);
        void InsertPointCollection(int index, IPointCollection newPoints);
        IPoint get_Point(int i);
        Indexed<int, IPoint> Point { get; }
    }
    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry inGeometry, object before = null, object after = null);
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
        void RemoveGeometries(int index, int count);
    }
    public interface ISegmentCollection
    {
        void AddSegment(ISegment inSegment, object before = null, object after = null);
        void AddSegment(ISegment inSegment, ref object before, ref object after);
        void AddSegmentCollection(ISegmentCollection segments);
    }
    public interface IEnumGeometry
    {
        int Count { get; }
        IGeometry Next();
        void Reset();
    }
    public interface ITopologicalOperator
    {
        IGeometry Buffer(double distance);
        void Simplify();
        IGeometry Union(IGeometry other);
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
        IGeometry Difference(IGeometry other);
        void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom);
        void Clip(IEnvelope clipperEnvelope);
        void ConstructUnion(IEnumGeometry geometries);
    }
    public interface ITopologicalOperator2 : ITopologicalOperator
    {
        bool IsKnownSimple_2 { set; }
    }
    public interface ITopologicalOperator3 : ITopologicalOperator2
    {
    }
    public interface ITopologicalOperator4 : ITopologicalOperator3
    {
        IGeometryCollection Cut2(IPolyline cutter);
    }
    public enum esriGeometryDimension
    {
        esriGeometry1Dimension = 2,
        esriGeometry2Dimension = 4,
    }
    public interface IProximityOperator
    {
        IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension);
    }
    public interface IRelationalOperator
    {
        bool Within(IGeometry other);
        bool Contains(IGeometry other);
        bool Touches(IGeometry other);
        bool Overlaps(IGeometry other);
        bool Equals(IGeometry other);
    }
    public interface IRelationalOperator2 : IRelationalOperator
    {
    }
    public interface IGeometryServer2
    {
    }
    public class GeometryServerImplClass : IGeometryServer2
    {
    }
    public interface IHitTest
    {
        bool HitTest(IPoint QueryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint, ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide);
    }

    [ComImport, Guid("00A5CB41-52DA-11D0-A8F2-00608C85EDE5"), CoClass(typeof(PointClass))]
    public interface Point : IPoint
    {
    }
    public class PointClass : Point, IPoint, IZAware, IMAware, IClone, IProximityOperator, IRelationalOperator2, IRelationalOperator, ITopologicalOperator, IHitTest
    {
        public PointClass() { Z = double.NaN; M = double.NaN; }
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public void PutCoords(double X, double Y) { this.X = X; this.Y = Y; }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public int Compare(IPoint otherPoint) { int c = X.CompareTo(otherPoint.X); return c != 0 ? c : Y.CompareTo(otherPoint.Y); }
        public IEnvelope Envelope { get { var e = new EnvelopeClass(); e.PutCoords(X, Y, X, Y); return e; } }
        /// <summary>
        /// X and Y start at 0 rather than NaN, so a new PointClass counts as non-empty. In
        /// ArcObjects, a new point is empty until coordinates are put.
        /// </summary>
        public bool IsEmpty { get { return double.IsNaN(X) || double.IsNaN(Y); } }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double M { get; set; }
        public int ID { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
        public bool ZAware { get; set; }
        public IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension) { return default(IPoint); }
        /// <summary>
        /// In this stub's geometry classes, the relational tests return false and the topological,
        /// proximity and hit-test operations return null or false, or do nothing. ArcObjects
        /// computes real results for all of these.
        /// </summary>
        public bool Within(IGeometry other) { return default(bool); }
        public bool Contains(IGeometry other) { return default(bool); }
        public bool Touches(IGeometry other) { return default(bool); }
        public bool Overlaps(IGeometry other) { return default(bool); }
        public bool Equals(IGeometry other) { return default(bool); }
        public IGeometry Buffer(double distance) { return default(IGeometry); }
        public void Simplify() { }
        public IGeometry Union(IGeometry other) { return default(IGeometry); }
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension) { return default(IGeometry); }
        public IGeometry Difference(IGeometry other) { return default(IGeometry); }
        public void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom) { leftGeom = default(IGeometry); rightGeom = default(IGeometry); }
        public void Clip(IEnvelope clipperEnvelope) { }
        public void ConstructUnion(IEnumGeometry geometries) { }
        public bool HitTest(IPoint QueryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint, ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide) { return default(bool); }
    }

    public class EnvelopeClass : IEnvelope, IZAware, IClone, IArea
    {
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public double Width { get { return XMax - XMin; } set { XMax = XMin + value; } }
        public double Height { get { return YMax - YMin; } set { YMax = YMin + value; } }
        public void PutCoords(double XMin, double YMin, double XMax, double YMax) { this.XMin = XMin; this.YMin = YMin; this.XMax = XMax; this.YMax = YMax; }
        /// <summary>
        /// Union takes plain minimums and maximums of the coordinates. A fresh envelope at 0,0,0,0
        /// unioned with 10,10,20,20 therefore becomes 0,0,20,20, whereas ArcObjects ignores the
        /// empty envelope and gives 10,10,20,20.
        /// </summary>
        public void Union(IEnvelope inEnvelope) { if (inEnvelope == null) return; XMin = Math.Min(XMin, inEnvelope.XMin); YMin = Math.Min(YMin, inEnvelope.YMin); XMax = Math.Max(XMax, inEnvelope.XMax); YMax = Math.Max(YMax, inEnvelope.YMax); }
        public void Expand(double dx, double dy, bool asRatio) { double w = asRatio ? Width * (dx - 1) / 2 : dx; double h = asRatio ? Height * (dy - 1) / 2 : dy; XMin -= w; XMax += w; YMin -= h; YMax += h; }
        /// <summary>
        /// Returns this same envelope, so any edit to the result changes the original. ArcObjects
        /// returns a copy.
        /// </summary>
        public IEnvelope Envelope { get { return this; } }
        public double Area { get { return Width * Height; } }
        public IPoint UpperLeft { get { return new PointClass { X = XMin, Y = YMax }; } set { XMin = value.X; YMax = value.Y; } }
        public IPoint UpperRight { get { return new PointClass { X = XMax, Y = YMax }; } set { XMax = value.X; YMax = value.Y; } }
        public IPoint LowerLeft { get { return new PointClass { X = XMin, Y = YMin }; } set { XMin = value.X; YMin = value.Y; } }
        public IPoint LowerRight { get { return new PointClass { X = XMax, Y = YMin }; } set { XMax = value.X; YMin = value.Y; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        /// <summary>
        /// IsEmpty is a flag that starts as false, so a new envelope is not empty here, unlike
        /// ArcObjects. Centroid is likewise a stored property that starts as null rather than being
        /// computed from the corners.
        /// </summary>
        public bool IsEmpty { get; set; }
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
        public bool ZAware { get; set; }
        public IPoint Centroid { get; set; }
    }

    /// <summary>Shared base of the point-holding geometries: the vertices are kept in order.</summary>
    public class PointsGeometry
    {
        protected readonly List<IPoint> Points = new List<IPoint>();
        public int PointCount { get { return Points.Count; } }
        public IPoint get_Point(int i) { return Points[i]; }
        public Indexed<int, IPoint> Point { get { return new Indexed<int, IPoint>(get_Point, null); } }
        public void AddPointCollection(IPointCollection newPoints) { for (int i = 0; i < newPoints.PointCount; i++) Points.Add(newPoints.get_Point(i)); }
        public void InsertPointCollection(int index, IPointCollection newPoints) { for (int i = 0; i < newPoints.PointCount; i++) Points.Insert(index + i, newPoints.get_Point(i)); }
        /// <summary>
        /// Both overloads ignore before and after and always append the point, whereas ArcObjects
        /// inserts it at the position those arguments name.
        /// </summary>
        public void AddPoint(IPoint inPoint, object before = null, object after = null) { Points.Add(inPoint); }
        public void AddPoint(IPoint inPoint, ref object before, ref object after) { Points.Add(inPoint); }
        public void RemovePoints(int index, int count) { Points.RemoveRange(index, count); }
        public void UpdatePoint(int i, IPoint p) { Points[i] = p; }
        public IPoint FromPoint { get { return Points.Count > 0 ? Points[0] : null; } set { if (Points.Count > 0) Points[0] = value; else Points.Add(value); } }
        public IPoint ToPoint { get { return Points.Count > 0 ? Points[Points.Count - 1] : null; } set { if (Points.Count > 0) Points[Points.Count - 1] = value; else Points.Add(value); } }
        public bool IsEmpty { get { return Points.Count == 0; } }
        public double Length
        {
            get
            {
                double length = 0;
                for (int i = 1; i < Points.Count; i++)
                {
                    length += Math.Sqrt(Math.Pow(Points[i].X - Points[i - 1].X, 2) + Math.Pow(Points[i].Y - Points[i - 1].Y, 2));
                }
                return length;
            }
        }
        public IEnvelope Envelope
        {
            get
            {
                var e = new EnvelopeClass();
                if (Points.Count > 0) e.PutCoords(Points.Min(p => p.X), Points.Min(p => p.Y), Points.Max(p => p.X), Points.Max(p => p.Y));
                return e;
            }
        }
    }

    [ComImport, Guid("BC0ADB9B-4A5E-4E4C-9C1B-6A4E3F0C1D02"), CoClass(typeof(PolylineClass))]
    public interface Polyline : IPolyline
    {
    }
    public class PolylineClass : PointsGeometry, Polyline, IHitTest, ITopologicalOperator4, ITopologicalOperator3, IRelationalOperator2, IPolyline, IPointCollection, IGeometryCollection, ISegmentCollection, ITopologicalOperator2, IProximityOperator, IRelationalOperator, IZAware, IMAware, IClone
    {
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        /// <summary>
        /// Densify does nothing and SplitAtPoint always reports that no split happened, unlike
        /// ArcObjects.
        /// </summary>
        public void Densify(double maxSegmentLength, double maxDeviation) { }
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool SplitHappened, out int newPartIndex, out int newSegmentIndex) { SplitHappened = default(bool); newPartIndex = default(int); newSegmentIndex = default(int); }
        /// <summary>
        /// Length and Envelope here are plain properties that start at 0 and null and hide the
        /// computed ones in PointsGeometry. As a result, through ICurve and IGeometry a polyline
        /// reports neither its length nor its extent, unlike ArcObjects.
        /// </summary>
        public double Length { get; set; }
        public bool IsClosed { get; set; }
        public void GetSubcurve(double fromDistance, double toDistance, bool asRatio, out ICurve outSubcurve) { outSubcurve = default(ICurve); }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint, ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide) { }
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint) { }
        public ISpatialReference SpatialReference { get; set; }
        public IEnvelope Envelope { get; set; }
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
        public bool HitTest(IPoint QueryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint, ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide) { return default(bool); }
        public IGeometryCollection Cut2(IPolyline cutter) { return default(IGeometryCollection); }
        public bool IsKnownSimple_2 { get; set; }
        public IGeometry Buffer(double distance) { return default(IGeometry); }
        public void Simplify() { }
        public IGeometry Union(IGeometry other) { return default(IGeometry); }
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension) { return default(IGeometry); }
        public IGeometry Difference(IGeometry other) { return default(IGeometry); }
        public void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom) { leftGeom = default(IGeometry); rightGeom = default(IGeometry); }
        public void Clip(IEnvelope clipperEnvelope) { }
        public void ConstructUnion(IEnumGeometry geometries) { }
        public bool Within(IGeometry other) { return default(bool); }
        public bool Contains(IGeometry other) { return default(bool); }
        public bool Touches(IGeometry other) { return default(bool); }
        public bool Overlaps(IGeometry other) { return default(bool); }
        public bool Equals(IGeometry other) { return default(bool); }
        /// <summary>
        /// No parts are kept: GeometryCount stays at 0, get_Geometry returns null, added parts are
        /// dropped and the segment methods drop their segments too, unlike ArcObjects.
        /// </summary>
        public int GeometryCount { get; set; }
        public IGeometry get_Geometry(int index) { return default(IGeometry); }
        public void AddGeometry(IGeometry inGeometry, object before = null, object after = null) { }
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { }
        public void RemoveGeometries(int index, int count) { }
        public void AddSegment(ISegment inSegment, object before = null, object after = null) { }
        public void AddSegment(ISegment inSegment, ref object before, ref object after) { }
        public void AddSegmentCollection(ISegmentCollection segments) { }
        public IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension) { return default(IPoint); }
        public bool ZAware { get; set; }
    }
    public class PolygonClass : PointsGeometry, IHitTest, ITopologicalOperator4, ITopologicalOperator3, IRelationalOperator2, IPolygon, IArea, IPointCollection, IGeometryCollection, ISegmentCollection, ITopologicalOperator2, IProximityOperator, IRelationalOperator, IZAware, IMAware, IClone
    {
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        public bool IsClosed { get { return Points.Count > 2 && Points[0].X == Points[Points.Count - 1].X && Points[0].Y == Points[Points.Count - 1].Y; } }
        public void Close() { if (Points.Count > 0 && !IsClosed) Points.Add(Points[0]); }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public bool HitTest(IPoint QueryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint, ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide) { return default(bool); }
        public IGeometryCollection Cut2(IPolyline cutter) { return default(IGeometryCollection); }
        public bool IsKnownSimple_2 { get; set; }
        public IGeometry Buffer(double distance) { return default(IGeometry); }
        public void Simplify() { }
        public IGeometry Union(IGeometry other) { return default(IGeometry); }
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension) { return default(IGeometry); }
        public IGeometry Difference(IGeometry other) { return default(IGeometry); }
        public void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom) { leftGeom = default(IGeometry); rightGeom = default(IGeometry); }
        public void Clip(IEnvelope clipperEnvelope) { }
        public void ConstructUnion(IEnumGeometry geometries) { }
        public bool Within(IGeometry other) { return default(bool); }
        public bool Contains(IGeometry other) { return default(bool); }
        public bool Touches(IGeometry other) { return default(bool); }
        public bool Overlaps(IGeometry other) { return default(bool); }
        public bool Equals(IGeometry other) { return default(bool); }
        public void SimplifyPreserveFromTo() { }
        public void Densify(double maxSegmentLength, double maxDeviation) { }
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool SplitHappened, out int newPartIndex, out int newSegmentIndex) { SplitHappened = default(bool); newPartIndex = default(int); newSegmentIndex = default(int); }
        /// <summary>
        /// As in PolylineClass, this Length and Envelope start at 0 and null and hide the computed
        /// ones in PointsGeometry.
        /// </summary>
        public double Length { get; set; }
        public void GetSubcurve(double fromDistance, double toDistance, bool asRatio, out ICurve outSubcurve) { outSubcurve = default(ICurve); }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint, ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide) { }
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint) { }
        public ISpatialReference SpatialReference { get; set; }
        public IEnvelope Envelope { get; set; }
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
        /// <summary>
        /// Area and Centroid are stored properties that start at 0 and null. ArcObjects computes
        /// them from the rings.
        /// </summary>
        public double Area { get; set; }
        public IPoint Centroid { get; set; }
        /// <summary>
        /// No parts or segments are kept: the count stays at 0, get_Geometry returns null and added
        /// items are dropped.
        /// </summary>
        public int GeometryCount { get; set; }
        public IGeometry get_Geometry(int index) { return default(IGeometry); }
        public void AddGeometry(IGeometry inGeometry, object before = null, object after = null) { }
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { }
        public void RemoveGeometries(int index, int count) { }
        public void AddSegment(ISegment inSegment, object before = null, object after = null) { }
        public void AddSegment(ISegment inSegment, ref object before, ref object after) { }
        public void AddSegmentCollection(ISegmentCollection segments) { }
        public IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension) { return default(IPoint); }
        public bool ZAware { get; set; }
    }
    public class PathClass : PointsGeometry, IPath, IPointCollection, ISegmentCollection, IZAware, IClone
    {
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPath; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        /// <summary>
        /// Length and Envelope are plain properties that start at 0 and null and hide the computed
        /// ones in PointsGeometry. Adding segments does nothing.
        /// </summary>
        public double Length { get; set; }
        public bool IsClosed { get; set; }
        public void GetSubcurve(double fromDistance, double toDistance, bool asRatio, out ICurve outSubcurve) { outSubcurve = default(ICurve); }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint, ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide) { }
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint) { }
        public ISpatialReference SpatialReference { get; set; }
        public IEnvelope Envelope { get; set; }
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
        public void AddSegment(ISegment inSegment, object before = null, object after = null) { }
        public void AddSegment(ISegment inSegment, ref object before, ref object after) { }
        public void AddSegmentCollection(ISegmentCollection segments) { }
        public bool ZAware { get; set; }
    }
    public class MultipointClass : PointsGeometry, IMultipoint, IPointCollection, ITopologicalOperator, IZAware, IClone
    {
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryMultipoint; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public ISpatialReference SpatialReference { get; set; }
        /// <summary>
        /// Envelope starts as null and hides the computed one in PointsGeometry, whereas ArcObjects
        /// returns the points' extent.
        /// </summary>
        public IEnvelope Envelope { get; set; }
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
        public IGeometry Buffer(double distance) { return default(IGeometry); }
        public void Simplify() { }
        public IGeometry Union(IGeometry other) { return default(IGeometry); }
        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension) { return default(IGeometry); }
        public IGeometry Difference(IGeometry other) { return default(IGeometry); }
        public void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom) { leftGeom = default(IGeometry); rightGeom = default(IGeometry); }
        public void Clip(IEnvelope clipperEnvelope) { }
        public void ConstructUnion(IEnumGeometry geometries) { }
        public bool ZAware { get; set; }
    }
    public class GeometryBagClass : IGeometry, IGeometryCollection, IEnumGeometry, IClone
    {
        private readonly List<IGeometry> _geometries = new List<IGeometry>();
        private int _position;
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryBag; } }
        public int GeometryCount { get { return _geometries.Count; } }
        public int Count { get { return _geometries.Count; } }
        public IGeometry get_Geometry(int index) { return _geometries[index]; }
        /// <summary>
        /// Both overloads ignore before and after and append the geometry, whereas ArcObjects
        /// inserts it at the given position.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, object before = null, object after = null) { _geometries.Add(inGeometry); }
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { _geometries.Add(inGeometry); }
        public void RemoveGeometries(int index, int count) { _geometries.RemoveRange(index, count); }
        public IGeometry Next() { return _position < _geometries.Count ? _geometries[_position++] : null; }
        public void Reset() { _position = 0; }
        public bool IsEmpty { get { return _geometries.Count == 0; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public ISpatialReference SpatialReference { get; set; }
        public IEnvelope Envelope { get; set; }
        public void Project(ISpatialReference newReferenceSystem) { }
        public void QueryEnvelope(IEnvelope outEnvelope) { }
    }
}
