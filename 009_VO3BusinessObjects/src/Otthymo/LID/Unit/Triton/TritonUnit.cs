using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VO3.BusinessObjects.Schema;


namespace VO3.BusinessObjects.Otthymo.LID.Unit.Triton
{
    /// <summary>
    /// A Triton / Pentair type base class
    /// </summary>
    public class TritonUnit : global::VO3.BusinessObjects.Otthymo.LID.Triton
    {
        /// <summary>
        /// The units actual Chamber Length
        /// </summary>
        [RecordSave(Hsp2Variable = "CHLNGTH", Schema = "")]
        [Category("Dimensions"), DescriptionAttribute("The effective lengths of chamber, which will differ depending on the manifolding system.  It is the sa\r\nme as the gross length of the unit.\r\nUnit: m ")]
        public virtual decimal ChamberLength { get; set; }


        /// <summary>
        /// The end cap length.
        /// </summary>
        [RecordSave(Hsp2Variable = "ENDCAPLN", Schema = "")]
        public virtual decimal EndCapLength { get; set; }


        /// <summary>
        /// A additional layer covering around the outside of the storage stack
        /// </summary>
        [RecordSave(Hsp2Variable = "ENDSTONE", Schema = "")]
        public virtual decimal EndStone { get; set; }


        /// <summary>
        /// Side Stone / 
        /// <c>SS</c> is the thickness of a rock layer around the sides of the storage stack
        /// </summary>
        [RecordSave(Hsp2Variable = "SIDESTON", Schema = "")]
        public virtual decimal SideStone { get; set; }


        /// <summary>
        /// Leg Distance / 
        /// <c>LS</c> is the storage length under the legs, i.e. the wide portion of the unit
        /// </summary>
        [RecordSave(Hsp2Variable = "LEGDISTA", Schema = "")]
        public virtual decimal LegDistance { get; set; }


        /// <summary>
        /// This getter-only auto-property has no initializer, so it is null in this class. Each of
        /// C10Unit, M6Unit and S22Unit overrides only its own table, so for example
        /// C10ElevationLookup is null on an M6Unit.
        /// </summary>
        public virtual Dictionary<double, StorageEndCap> C10ElevationLookup { get; }

        /// <summary>
        /// Returns null for every unit except C10Unit. A null result can therefore also mean the
        /// method was called on the wrong model.
        /// </summary>
        public virtual StorageEndCap getC10StorageValue(double elevation) { return null; }
        public virtual Dictionary<double, StorageEndCap> M6ElevationLookup { get; }

        public virtual StorageEndCap getM6StorageValue(double elevation) { return null; }
        public virtual Dictionary<double, StorageEndCap> S22ElevationLookup { get; }

        public virtual StorageEndCap getS22StorageValue(double elevation) { return null; }

        /// <summary>
        /// C10Unit, M6Unit and S22Unit override neither this property nor getS29StorageValue, so
        /// both give null for them.
        /// </summary>
        public virtual Dictionary<double, StorageEndCap> S29StorageValue { get; }

        public virtual StorageEndCap getS29StorageValue(double elevation) { return null; }

        #region Constructors

        public TritonUnit()
        { }
        #endregion
    }
}
