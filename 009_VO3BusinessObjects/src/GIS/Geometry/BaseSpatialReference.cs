/*
 * Keeps a lazily created ArcObjects instance for spatial-reference wrappers. Subclasses override
 * CreateArcObject to build the instance and UpdateProperties to copy its values. The base runs
 * Define after the first creation and Redefine after each assignment, and by default both just
 * call UpdateProperties.
 */
using System;
using System.Runtime.Serialization;
using VALRENO;

namespace VO3.BusinessObjects.GIS.Geometry
{
    [DataContract]
    public class BaseSpatialReference : VALRENOObject
    {
        protected Object _arcObject;
        public Object ArcObject
        {
            get
            {
                if (_arcObject == null)
                {
                    // The field is set before Define runs, so Define can read ArcObject without
                    // creating a second instance.
                    _arcObject = CreateArcObject();
                    Define();
                }
                return _arcObject;
            }

            set
            {
                SetModified(this, "GISObject", _arcObject, value);
                _arcObject = value;
                Redefine();
                OnPropertyChanged("GISObject");
            }
        }
        
        
        public virtual Object CreateArcObject()
        {
            return null;
        }

        public virtual void UpdateProperties()
        {

        }

        public virtual void Define() 
        {
            UpdateProperties();
        }

        public virtual void Redefine()
        {
            UpdateProperties();
        }
    }
}
