/*
 * Describes how an LID control is applied to a subcatchment. It adds two settings to the inherited
 * placement values: whether outflow returns to the pervious area, and an optional detailed report
 * file. CreateLIDUsage fills an instance from an input line that is already split into tokens,
 * finding the control by name in the scenario. Each setter records the change through SetModified
 * before it raises PropertyChanged.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows.Controls;
using VO3.BusinessObjects.LID;
using VO3.BusinessObjects.CustomEditors;
using ESRI.ArcGIS.Geodatabase;

namespace VO3.BusinessObjects.SWMM.Hydrology
{
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.SWMM.Hydrology", Name = "LIDUsage")]
    public class LIDUsage : BusinessObjects.LID.LIDUsageBase
    {
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        private bool _sendOutflow;

        [DisplayName("Send Outflow to Pervious Area"),
        Description("Whether the outflow from the LID is returned onto the subcatchment's pervious area rather " +
                    "than going to the outlet."),
        System.Windows.Controls.WpfPropertyGrid.PropertyOrder(9)]
        public bool SendOutflowToPerviousArea
        {
            get { return _sendOutflow; }
            set
            {
                this.SetModified(this, "SendOutflowToPerviousArea", this._sendOutflow, value);
                _sendOutflow = value;
                this.OnPropertyChanged("SendOutflowToPerviousArea");
            }
        }

        private string _detailedReportFile;
        [DisplayName("Detailed Report File (Optional)"),
        Description("Optional name of a file to which detailed time series results for the LID will be written. " +
                    "Enclose the name in double quotes if it contains spaces and include the full path if it " +
                    "is different than the SWMM input file path."),
        System.Windows.Controls.WpfPropertyGrid.PropertyOrder(10)]
        public string DetailedReportFile
        {
            get { return _detailedReportFile; }
            set
            {
                this.SetModified(this, "DetailedReportFile", _detailedReportFile, value);
                this._detailedReportFile = value;
                this.OnPropertyChanged("DetailedReportFile");

            }
        }

        public LIDUsage()
        { }

        /// <summary>
        /// Reads tokens by position. Index 0 is not read, 1 names the control, 2 to 6 are numbers
        /// converted with the current culture, 7 is the outflow flag and the optional 8 is the
        /// report file. A bad number or a short array is logged, and the object is still returned
        /// with the values set before the failure.
        /// </summary>
        public static LIDUsage CreateLIDUsage(string[] parameters, ScenarioSWMM scenario)
        {
            var lidUsage = new LIDUsage();
            try
            {
                // The name match is exact and case-sensitive. An unknown name leaves LID null and
                // raises no error.
                lidUsage.LID = scenario.LIDControls.Where(item => item.Name == parameters[1]).FirstOrDefault();
                lidUsage.NumberofReplicateUnits = Convert.ToInt32(parameters[2]);
                lidUsage.AreaOfEachUnit = Convert.ToDecimal(parameters[3]);
                lidUsage.TopWidthOfOverlandFlowSurface = Convert.ToDecimal(parameters[4]);
                lidUsage.PercentInitiallySaturated = Convert.ToDecimal(parameters[5]);
                lidUsage.PercentOfImperviousAreaTreated = Convert.ToDecimal(parameters[6]);
                // Only the token "1" turns the flag on. "0", "yes" or any other text leaves it
                // false.
                lidUsage.SendOutflowToPerviousArea = parameters[7] == "1";
                if (parameters.Length > 8)
                {
                    // Quotes are stripped from both ends, so "\"lid out.txt\"" becomes lid
                    // out.txt.
                    lidUsage.DetailedReportFile = parameters[8].Trim('"');
                }
            }
            catch (Exception exc)
            {
                ThirdParty.Logger.Logger.Log.Debug(exc);
            }
            return lidUsage;
        }
    }
}
