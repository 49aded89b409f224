/*
 * An X, Y, Z value type whose fields serialize as data-contract members.
 */
using System.Runtime.Serialization;

namespace GIS.BusinessObjects
{
    [DataContract]
    public struct GenericPoint
    {
        [DataMember]
        public double X;
        [DataMember]
        public double Y;
        [DataMember]
        public double Z;
    }
}
