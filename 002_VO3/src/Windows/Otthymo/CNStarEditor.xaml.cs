/*
 * Shows, for one chosen hydrograph at a time, how its curve number CN and initial abstraction IA
 * become a converted CN₂* at a given rainfall depth. On OK it writes that converted value into the
 * Cn of every hydrograph passed in. The constructor calls BeginEdit on each hydrograph, OK calls
 * EndEdit on each after the rewrite, and closing the window calls CancelEdit on each.
 * UpdateCalculations stores every intermediate result in shared properties, so Precipitation, IA
 * and SelectedHydroGraph each rerun it and then raise change notices for those properties by hand.
 * Hovering over a result control shows its formula text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using VALRENO;
using VALRENO.Common;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.Properties;
using ThirdParty.Logger;

namespace VO3.Windows.Otthymo
{
    public partial class CNStarEditor : Window, INotifyPropertyChanged {
        #region CNStarEditor members.
        #region Event Handler.
        #region Implementations of INotifyPropertyChanged.
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Formula texts keyed by the Name of a control; Calculations_PreviewMouseMove looks up the
        /// hovered control here.
        /// </summary>
        private Dictionary<string, string> calculationDescriptions = new Dictionary<string, string>();
        #endregion
        #endregion

        #region Class Property.
        private double _precipitation;
        /// <summary>
        /// Rainfall depth P used by the Q and S* steps. A recompute runs only while a hydrograph is
        /// selected; otherwise the value is kept for the next recompute.
        /// </summary>
        public double Precipitation {
            get { return _precipitation; }
            set {
                _precipitation = value;
                if (_selectedHydrograph != null) {
                    UpdateCalculations(Convert.ToDouble(CN), Convert.ToDouble(IA));

                    // The result properties are plain auto-properties that raise no notice of
                    // their own, so each must be announced here for its binding to refresh.
                    OnPropertyChanged("CNAMC3");
                    OnPropertyChanged("S");
                    OnPropertyChanged("IAStar");
                    OnPropertyChanged("Q");
                    OnPropertyChanged("SStar");
                    OnPropertyChanged("CN3Star");
                    OnPropertyChanged("CN2Star");
                }
            }
        }

        /// <summary>
        /// A StandHyd keeps Cn in its LossMethod, and any other hydrograph is read by property
        /// name; with no selection this returns 0.
        /// </summary>
        public decimal CN {
            get {
                decimal cnValue = 0;
                if (_selectedHydrograph != null) {
                    if (_selectedHydrograph is StandHyd) {
                        cnValue = ((StandHyd) _selectedHydrograph).LossMethod.Cn;
                    }
                    else {
                        cnValue = Convert.ToDecimal(_selectedHydrograph.GetPropertyValue("Cn"));
                    }
                }
                return cnValue;
            }
        }

        /// <summary>
        /// Same lookup as CN, but writable: the setter writes straight into the selected hydrograph
        /// and then recomputes. Setting it with no selection does nothing.
        /// </summary>
        public decimal IA {
            get {
                decimal iaValue = 0;
                if (_selectedHydrograph != null) {
                    if (_selectedHydrograph is StandHyd) {
                        iaValue = ((StandHyd) _selectedHydrograph).LossMethod.Ia;
                    }
                    else {
                        iaValue = Convert.ToDecimal(_selectedHydrograph.GetPropertyValue("Ia"));
                    }
                }
                return iaValue;
            }
            set {
                if (_selectedHydrograph != null) {
                    if (_selectedHydrograph is StandHyd) {
                        ((StandHyd) _selectedHydrograph).LossMethod.Ia = value;
                    }
                    else {
                        _selectedHydrograph.SetPropertyValue("Ia", value);
                    }
                    // IA is read back after the write, so the recompute uses the value now stored
                    // on the hydrograph.
                    UpdateCalculations(Convert.ToDouble(CN), Convert.ToDouble(IA));

                    OnPropertyChanged("CNAMC3");
                    OnPropertyChanged("S");
                    OnPropertyChanged("IAStar");
                    OnPropertyChanged("Q");
                    OnPropertyChanged("SStar");
                    OnPropertyChanged("CN3Star");
                    OnPropertyChanged("CN2Star");
                }
            }
        }

        private List<HydroGraph> _hydrographs;
        public List<HydroGraph> HydroGraphs {
            get { return _hydrographs; }
        }

        private HydroGraph _selectedHydrograph;
        public HydroGraph SelectedHydroGraph {
            get { return _selectedHydrograph; }
            set {
                _selectedHydrograph = value;
                OnPropertyChanged("SelectedHydroGraph");
                // These names match the CN and IA properties, so those bindings refresh through
                // this notice.
                OnPropertyChanged("CN");
                OnPropertyChanged("IA");

                // The recompute must come before the notices below, so the bindings read the new
                // results.
                UpdateCalculations(Convert.ToDouble(CN), Convert.ToDouble(IA));

                OnPropertyChanged("CNAMC3");
                OnPropertyChanged("S");
                OnPropertyChanged("IAStar");
                OnPropertyChanged("Q");
                OnPropertyChanged("SStar");
                OnPropertyChanged("CN3Star");
                OnPropertyChanged("CN2Star");
            }
        }

        /// <summary>
        /// Results of the last UpdateCalculations call, in the order they are derived;
        /// AllElementsConvertible and bnOK_Click reuse them as scratch values.
        /// </summary>
        public double CNAMC3 { get; set; }
        public double S { get; set; }
        public double IAStar { get; set; }
        public double Q { get; set; }
        public double SStar { get; set; }
        public double CN3Star { get; set; }
        public double CN2Star { get; set; }
        #endregion

        #region Class Constructor.
        /// <summary>
        /// The formula texts are filled before InitializeComponent. Any exception is only logged,
        /// which can leave the window partly set up.
        /// </summary>
        public CNStarEditor(List<HydroGraph> hydroGraphs) {
            try {
                BindingErrorTraceListener.SetTrace();
                _hydrographs = hydroGraphs;

                foreach (HydroGraph element in _hydrographs) {
                    element.BeginEdit();
                }
                CreateCalculationDescriptions();
                InitializeComponent();
            }
            catch (Exception ex) {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        #region Class Method.
        #region Private Method.
        /// <summary>
        /// Runs on every close, including the one caused by bnOK_Click setting DialogResult, and by
        /// then bnOK_Click has already called EndEdit on each hydrograph.
        /// </summary>
        private void CNStarCalc_Closing(object sender, CancelEventArgs e) {
            try {
                foreach (HydroGraph element in _hydrographs) {
                    element.CancelEdit();
                }

                DialogResult = true;
            }
            catch (Exception ex) {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Runs the CN* chain for one CN/IA pair and the current Precipitation, storing each step
        /// in the result properties and returning CN₂* as a decimal (0 if NaN). Each step is
        /// rounded to two places before the next uses it, and CN₂* is rounded to a whole number
        /// with ties to even. Example: CN 80, IA 5, P 50 gives CN₃ 90.2, S 27.6, IA* 5.52 (band
        /// above 90), Q 27.45, S* 28.77, CN₃* 89.83 and CN₂* 79.
        /// </summary>
        private decimal UpdateCalculations(double cn, double ia) {
            try {
                // A CN of 0 makes CN₃ 0, so S becomes infinite and the rest of the chain ends in
                // NaN.
                CNAMC3 = Math.Round(23 * cn / (10 + 0.13 * cn), 2);
                S = Math.Round(254 * 100 / CNAMC3 - 254, 2);

                // Bands test the rounded CN₃, so exactly 70, 80 or 90 falls in the lower band; a
                // NaN CN₃ matches no band and IAStar keeps its previous value.
                if (CNAMC3 <= 70) {
                    IAStar = Math.Round(0.075 * S, 2);
                }
                else if (70 < CNAMC3 && CNAMC3 <= 80) {
                    IAStar = Math.Round(0.1 * S, 2);
                }
                else if (80 < CNAMC3 && CNAMC3 <= 90) {
                    IAStar = Math.Round(0.15 * S, 2);
                }
                else if (CNAMC3 > 90) {
                    IAStar = Math.Round(0.2 * S, 2);
                }

                Q = Math.Round(Math.Pow((Precipitation - IAStar), 2)/(Precipitation - IAStar + S), 2);
                // S* uses the hydrograph's own IA, not IA*, against the Q just found.
                SStar = Math.Round(Math.Pow((Precipitation - ia), 2)/Q - Precipitation + ia, 2);
                CN3Star = Math.Round(254*100/(SStar + 254), 2);
                CN2Star = Math.Round(10*CN3Star/(23 - 0.13*CN3Star), MidpointRounding.ToEven);
            }
            catch (Exception ex) {
                Logger.Log.Debug(ex);
            }
            // The conversion sits after the try, so when a step throws and is logged, the return
            // still uses whatever CN2Star holds.
            return Convert.ToDecimal(!double.IsNaN(CN2Star) ? CN2Star : 0);
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so this runs once, from the constructor.
        /// </summary>
        private void CreateCalculationDescriptions() {
            calculationDescriptions.Add("_tbCN", "Current CN Value");
            calculationDescriptions.Add("_tbCNAMC3", "CN₃ =          23CN₂" + Environment.NewLine + "            -----------------" + Environment.NewLine + "               10 + 0.13CN₂");
            calculationDescriptions.Add("_tbS", "S =        25400       -   254" + Environment.NewLine + "            ---------" + Environment.NewLine + "               CN3");
            calculationDescriptions.Add("_tbIA", "Current IA Value");
            calculationDescriptions.Add("_tbIAStar",
                "CN3 <= 70                         IA*=0.075S" + Environment.NewLine +
                "70 < CN3 <= 80                 IA*=0.1S" + Environment.NewLine +
                "80 < CN3 <= 90                 IA*=0.15S" + Environment.NewLine +
                "90 > CN3                            IA*=0.2S"
                );
            calculationDescriptions.Add("_tbQ", "Q =          (P - IA*)²" + Environment.NewLine + "            ---------------" + Environment.NewLine + "             (P - IA* + S)");
            calculationDescriptions.Add("_tbSStar", "S* =       (P - IA)²      - P + IA" + Environment.NewLine + "            ----------" + Environment.NewLine + "                 Q");
            calculationDescriptions.Add("_tbCN3Star", "CN₃* =     25400" + Environment.NewLine + "          -------------" + Environment.NewLine +"            (S* + 254)");
            calculationDescriptions.Add("_tbCN2Star", "CN₂* =     10 CN₃*" + Environment.NewLine + "          -------------" + Environment.NewLine + "            23-0.13CN₃*");
        }

        /// <summary>
        /// Checks that every element gives a finite CN2*, then restores the shown values.
        /// </summary>
        private bool AllElementsConvertible() {
            bool allValid = true;
            foreach (HydroGraph element in _hydrographs) {
                decimal cnValue = element is StandHyd ? ((StandHyd) element).LossMethod.Cn : Convert.ToDecimal(element.GetPropertyValue("Cn"));
                decimal iaValue = element is StandHyd ? ((StandHyd) element).LossMethod.Ia : Convert.ToDecimal(element.GetPropertyValue("Ia"));
                // Each call overwrites the shared result properties, so CN2Star here is this
                // element's result; with no selection the last element's values remain afterwards.
                UpdateCalculations(Convert.ToDouble(cnValue), Convert.ToDouble(iaValue));
                if (double.IsNaN(CN2Star) || double.IsInfinity(CN2Star)) {
                    allValid = false;
                }
            }
            if (_selectedHydrograph != null) {
                UpdateCalculations(Convert.ToDouble(CN), Convert.ToDouble(IA));
            }
            return allValid;
        }
        #endregion

        #region Publick Method.
        public void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                var e = new PropertyChangedEventArgs(name);
                handler(this, e);
            }
        }
        #endregion
        #endregion

        #region UI Event Handler.
        #region Calculations Event Handler.
        /// <summary>
        /// Fires on each mouse move over a control; a name with no entry leaves the previous
        /// description in place.
        /// </summary>
        private void Calculations_PreviewMouseMove(object sender, MouseEventArgs e) {
            if (sender is FrameworkElement) {
                string controlName = string.Empty;

                controlName = ((FrameworkElement) sender).Name;
                if (calculationDescriptions.ContainsKey(controlName)) {
                    _tbDescription.Text = calculationDescriptions[controlName];
                }
            }
        }
        #endregion

        #region CNStarCalc Event Handler.
        /// <summary>
        /// Raised once after all hydrographs have been rewritten; not raised when the check fails.
        /// </summary>
        public event EventHandler onModifiedCNCheckChanged;

        private void bnOK_Click(object sender, RoutedEventArgs e) {
            try {
                // This check covers the currently shown result and each element computed in the
                // loop below.
                if (double.IsNaN(CN2Star) || double.IsInfinity(CN2Star) || !AllElementsConvertible()) {
                    MessageBox.Show(VO3.Properties.Resources.CNSTAREDITOR_E_CN2STARNOTANUMBER, Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
                else {
                    // Each element's own CN and IA go through the chain again; the returned CN₂*
                    // replaces its Cn and the element is flagged IsCNStar.
                    foreach (HydroGraph element in _hydrographs) {
                        decimal cnValue = 0;
                        decimal iaValue = 0;

                        if (element is StandHyd) {
                            cnValue = ((StandHyd) element).LossMethod.Cn;
                            iaValue = ((StandHyd) element).LossMethod.Ia;

                            ((StandHyd) element).LossMethod.Cn = UpdateCalculations(Convert.ToDouble(cnValue), Convert.ToDouble(iaValue));
                            ((StandHyd) element).LossMethod.IsCNStar = true;
                        }
                        else {
                            cnValue = Convert.ToDecimal(element.GetPropertyValue("Cn"));
                            iaValue = Convert.ToDecimal(element.GetPropertyValue("Ia"));

                            element.SetPropertyValue("Cn", UpdateCalculations(Convert.ToDouble(cnValue), Convert.ToDouble(iaValue)));
                            element.SetPropertyValue("IsCNStar", true);
                        }

                        // The note is joined to earlier Comments3 text with |; null or empty text
                        // gets no separator.
                        if (element.Comments3 != null && element.Comments3.Length > 0) {
                            element.Comments3 += "|";
                        }
                        element.Comments3 = element.Comments3 + string.Format("The CN is converted to CN* on {0:yyyy-MM-dd} with total rainfall volume of {1} mm", DateTime.Now, Precipitation);
                        // Commits this element's changes before DialogResult closes the window and
                        // Closing calls CancelEdit.
                        element.EndEdit();
                    }

                    if (onModifiedCNCheckChanged != null) {
                        onModifiedCNCheckChanged(this, new EventArgs());
                    }

                    DialogResult = true;
                }
            }
            catch (Exception ex) {
                Logger.Log.Debug(ex);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
