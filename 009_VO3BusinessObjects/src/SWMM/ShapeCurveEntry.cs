/*
 * Holds one point of a shape curve as two ratios, depth over full depth and width over full depth,
 * with no unit metadata because both are ratios. X and Y forward to them for CurveEntryInterface.
 */
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM;
using System.ComponentModel;
using VALRENO;
using System.ComponentModel.DataAnnotations;
using VALRENO.Common.Metadata;
using VALRENO.Common;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class ShapeCurveEntry : VALRENOObject, CurveEntryInterface
    {
        private double _depthOverFullDepth;

        [DataMember]
        [DisplayName("Depth / Full Depth")]
        public double DepthOverFullDepth
        {
            get { return _depthOverFullDepth; }
            // The old ratio goes to SetModified before the assignment, then listeners are told the
            // value changed.
            set { SetModified(this, "DepthOverFullDepth", _depthOverFullDepth, value); _depthOverFullDepth = value; OnPropertyChanged("DepthOverFullDepth"); }
        }

        private double _widthOverFullDepth;

        [DataMember]
        [DisplayName("Width / Full Depth")]
        public double WidthOverFullDepth
        {
            get { return _widthOverFullDepth; }
            set { SetModified(this, "WidthOverFullDepth", _widthOverFullDepth, value); _widthOverFullDepth = value; OnPropertyChanged("WidthOverFullDepth"); }
        }

        /// <summary>
        /// Writes to X and Y pass through the ratio setters, so curve-editing code keeps the same
        /// tracking.
        /// </summary>
        [Browsable(false)]
        public double X
        {
            get { return DepthOverFullDepth; }
            set { DepthOverFullDepth = value; }
        }

        [Browsable(false)]
        public double Y
        {
            get { return WidthOverFullDepth; }
            set { WidthOverFullDepth = value; }
        }
    }
}
