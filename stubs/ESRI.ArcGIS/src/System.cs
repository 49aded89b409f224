// Stand-in for the ArcObjects runtime and system library (ESRI.ArcGIS, ESRI.ArcGIS.ADF, ESRI.ArcGIS.esriSystem, stdole):
// plain types with the members the parts call; no ArcGIS engine runs behind them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS
{
    /// <summary>Stands for a COM property with an index: x.Name[i] reads and writes through the owner's get_Name/set_Name.</summary>
    public class Indexed<TIndex, TValue>
    {
        private readonly Func<TIndex, TValue> _get;
        private readonly Action<TIndex, TValue> _set;

        public Indexed(Func<TIndex, TValue> get, Action<TIndex, TValue> set)
        {
            _get = get;
            _set = set;
        }

        public TValue this[TIndex index]
        {
            get { return _get(index); }
            set { if (_set != null) _set(index, value); }
        }
    }

    public enum ProductCode
    {
        Engine,
        Desktop,
        Server
    }

    public class RuntimeInfo
    {
        public string Path { get; set; }
        public string Version { get; set; }
    }

    public static class RuntimeManager
    {
        private static RuntimeInfo _activeRuntime = new RuntimeInfo { Path = AppDomain.CurrentDomain.BaseDirectory, Version = string.Empty };

        public static RuntimeInfo ActiveRuntime { get { return _activeRuntime; } }

        /// <summary>Binds to an installed ArcGIS runtime: none is installed here, so it fails.</summary>
        public static bool Bind(ProductCode code)
        {
            return false;
        }
    }
}

namespace ESRI.ArcGIS.ADF
{
    /// <summary>Releases the objects handed to it when disposed (plain objects need no release).</summary>
    public class ComReleaser : IDisposable
    {
        private readonly List<object> _objects = new List<object>();

        public void ManageLifetime(object o)
        {
            if (o != null) _objects.Add(o);
        }

        /// <summary>
        /// Only entries that implement IDisposable are disposed here, whereas the ADF ComReleaser
        /// hands each managed COM object to a Marshal COM release call.
        /// </summary>
        public void Dispose()
        {
            foreach (IDisposable d in _objects.OfType<IDisposable>()) d.Dispose();
            _objects.Clear();
        }
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public interface IUID
    {
        object Value { get; set; }
    }
    public interface UID : IUID
    {
    }
    public class UIDClass : UID, IUID
    {
        public object Value { get; set; }
    }

    public interface IClone
    {
        IClone Clone();
    }

    public interface IPropertySet
    {
        int Count { get; }
        void SetProperty(string Name, object Value);
        object GetProperty(string Name);
        void GetAllProperties(out object names, out object values);
    }
    public class PropertySetClass : IPropertySet
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public int Count { get { return _properties.Count; } }
        public void SetProperty(string Name, object Value) { _properties[Name] = Value; }
        /// <summary>
        /// A name that was never set gives null in this stub, while the ArcObjects property set
        /// raises an error for it.
        /// </summary>
        public object GetProperty(string Name) { object v; return _properties.TryGetValue(Name, out v) ? v : null; }
        public void GetAllProperties(out object names, out object values) { names = _properties.Keys.ToArray(); values = _properties.Values.ToArray(); }
    }

    public interface ISet
    {
        int Count { get; }
        void Add(object unk);
        void Reset();
        object Next();
    }
    public class SetClass : ISet
    {
        private readonly List<object> _items = new List<object>();
        private int _position;
        public int Count { get { return _items.Count; } }
        public void Add(object unk) { _items.Add(unk); }
        public void Reset() { _position = 0; }
        public object Next() { return _position < _items.Count ? _items[_position++] : null; }
    }

    public interface IVariantArray
    {
        int Count { get; }
        void Add(object Element);
    }
    public class VarArrayClass : IVariantArray
    {
        private readonly List<object> _items = new List<object>();
        public int Count { get { return _items.Count; } }
        public void Add(object Element) { _items.Add(Element); }
    }

    public interface ITrackCancel
    {
        bool Continue();
        void Cancel();
    }
    public class TrackCancelClass : ITrackCancel
    {
        private bool _cancelled;
        public bool Continue() { return !_cancelled; }
        public void Cancel() { _cancelled = true; }
    }

    public interface IName
    {
        object Open();
    }

    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeEngine = 10,
        esriLicenseProductCodeEngineGeoDB = 20,
        esriLicenseProductCodeArcServer = 30,
        esriLicenseProductCodeBasic = 40,
        esriLicenseProductCodeStandard = 50,
        esriLicenseProductCodeAdvanced = 60
    }
    /// <summary>
    /// Only the 3D Analyst and Spatial Analyst codes exist here; the ArcObjects enum lists many
    /// more extensions.
    /// </summary>
    public enum esriLicenseExtensionCode
    {
        esriLicenseExtensionCode3DAnalyst = 3,
        esriLicenseExtensionCodeSpatialAnalyst = 4
    }
    /// <summary>
    /// Only two of the ArcObjects licence statuses are defined here, so states such as checked out
    /// or unavailable can never be returned or compared against.
    /// </summary>
    public enum esriLicenseStatus
    {
        esriLicenseAvailable = 10,
        esriLicenseNotLicensed = 20,
    }
    public interface IAoInitialize
    {
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode ProductCode);
        esriLicenseStatus Initialize(esriLicenseProductCode ProductCode);
        esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode);
        bool IsExtensionCheckedOut(esriLicenseExtensionCode extensionCode);
        void Shutdown();
    }
    public interface AoInitialize : IAoInitialize
    {
    }
    /// <summary>The ArcGIS licence manager: no ArcGIS licence is installed here, so every product and extension is refused.</summary>
    public class AoInitializeClass : AoInitialize, IAoInitialize
    {
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode ProductCode) { return esriLicenseStatus.esriLicenseNotLicensed; }
        public esriLicenseStatus Initialize(esriLicenseProductCode ProductCode) { return esriLicenseStatus.esriLicenseNotLicensed; }
        public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode) { return esriLicenseStatus.esriLicenseNotLicensed; }
        public bool IsExtensionCheckedOut(esriLicenseExtensionCode extensionCode) { return false; }
        public void Shutdown() { }
    }

    /// <summary>
    /// Empty in this stub, unlike the ArcObjects enum, which names the states a job passes through.
    /// </summary>
    public enum esriJobStatus
    {
    }
}

namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }
        decimal Size { get; set; }
        bool Bold { get; set; }
    }
    public class StdFontClass : IFontDisp
    {
        public string Name { get; set; }
        public decimal Size { get; set; }
        public bool Bold { get; set; }
    }

    public interface IPictureDisp
    {
        int Handle { get; }
    }
}
