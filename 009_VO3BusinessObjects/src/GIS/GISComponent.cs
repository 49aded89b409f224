/*
 * Keeps a GIS object's coordinate system as a serialized member; setting it records the change
 * through SetModified before storing the value, then raises a property-changed notification.
 */
using System.Runtime.Serialization;
using VALRENO;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;

namespace VO3.BusinessObjects.GIS
{
    [DataContract]
    public class GISComponent : VALRENOObject
    {
        [DataMember]
        protected BaseCoordinateSystem _coordinateSystem;
        public virtual BaseCoordinateSystem CoordinateSystem
        {
            get { return _coordinateSystem; }
            set
            {
                SetModified(this, "CoordinateSystem", _coordinateSystem, value);
                _coordinateSystem = value;
                OnPropertyChanged("CoordinateSystem");
            }
        }
    }
}
