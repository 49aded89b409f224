/*
 * Serves as the common serializable base type of the infiltration models, deriving from
 * VALRENOObject and adding nothing of its own.
 */
using System.Runtime.Serialization;
using VALRENO;

namespace VO3.BusinessObjects.SWMM.Infiltration
{
    /// <summary>
    /// Base Infiltration Class
    /// </summary>
    [DataContract]
    public class BaseInfiltration : VALRENOObject
    {
        public BaseInfiltration()
        {
        }
    }
}
