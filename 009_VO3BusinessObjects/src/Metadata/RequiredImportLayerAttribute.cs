/*
 * Marker attribute with no data, so only its presence on a property or field can matter.
 */
using System;

namespace VO3.BusinessObjects.Metadata
{
    [System.AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RequiredImportLayerAttribute : Attribute
    {
        public RequiredImportLayerAttribute() : base()
        {
        }
    }
}
