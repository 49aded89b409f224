/*
 * Holds model-wide settings: a start and end date, the rain, flow and temperature format codes, an
 * evaporation table, a decay rate and sediment settings, each kept in a serialized field with a
 * default. Every setter reports the change through SetModified and OnPropertyChanged, except those
 * of the three collection properties. GenerateParameters flattens the settings into a list in a
 * fixed order and adds an optional group only when its flag is set. PopulateProperties walks a
 * parameter list in that same order with a running index and reads an optional group only when the
 * value before it turns it on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    [DataContract]
    public class Start : Glyph
    {
        /// <summary>
        /// These initializers run only for objects built by the constructor. DataContractSerializer
        /// does not run them, so a deserialized object holds the stored values.
        /// </summary>
        [DataMember]
        private DateTime _startDate = new DateTime(1965, 2, 1); // Default
        [DataMember]
        private DateTime _endDate = new DateTime(1997, 12, 31); // Default
        [DataMember]
        private int _iRain = 9; // Default
        [DataMember]
        private int _rainFileFormat = 1; // Default
        [DataMember]
        private int _iFlow = 99; // Default
        [DataMember]
        private RainTempDataFormat _iPForm = RainTempDataFormat.AES; // Default
        [DataMember]
        private RainTempDataFormat _iTForm = RainTempDataFormat.AES; // Default
        /// <summary>
        /// This field has no initializer, so a new object starts with the enum's default value.
        /// </summary>
        [DataMember]
        private ICase _iCase;
        [DataMember]
        private decimal _cPan = 1; // Default
        [DataMember]
        private ObservableCollection<Evaporation> _evap;
        [DataMember]
        private bool _ifDeca;
        /// <summary>
        /// The decay rate is written and read only while IFDECA is true, so this default lasts
        /// until a list with the flag set is read.
        /// </summary>
        [DataMember]
        private decimal _decayK = 3.6m; // Default
        [DataMember]
        private bool _ifSedt;
        [DataMember]
        private ObservableCollection<SEDSETS> _sedSet;
        [DataMember]
        private ObservableCollection<SEDDISS> _sedDis;
        #region Output Parameters
        // These properties should not be editable by the user
        // They are determined by the Rainfall and Temperature (if present) file contents

        [Browsable(false)]
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                // SetModified is called with the old and new values before the field is
                // overwritten.
                SetModified(this, "StartDate", _startDate, value);
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        [Browsable(false)]
        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                SetModified(this, "EndDate", _endDate, value);
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }

        [Browsable(false)]
        public int IRAIN
        {
            get
            {
                return _iRain;
            }
            set
            {
                SetModified(this, "IRAIN", _iRain, value);
                _iRain = value;
                OnPropertyChanged("IRAIN");
            }
        }

        [Browsable(false)]
        public int RainFileFormat
        {
            get
            {
                return _rainFileFormat;
            }
            set
            {
                SetModified(this, "StormType", _rainFileFormat, value);
                _rainFileFormat = value;
                OnPropertyChanged("StormType");
            }
        }

        [Browsable(false)]
        public int IFLOW
        {
            get
            {
                return _iFlow;
            }
            set
            {
                SetModified(this, "IFLOW", _iFlow, value);
                _iFlow = value;
                OnPropertyChanged("IFLOW");
            }
        }

        [Browsable(false)]
        public RainTempDataFormat IPFORM
        {
            get
            {
                return _iPForm;
            }
            set
            {
                SetModified(this, "IPFORM", _iPForm, value);
                _iPForm = value;
                OnPropertyChanged("IPFORM");
            }
        }

        [Browsable(false)]
        public RainTempDataFormat ITFORM
        {
            get
            {
                return _iTForm;
            }
            set
            {
                SetModified(this, "IFTFORM", _iTForm, value);
                _iTForm = value;
                OnPropertyChanged("IFTFORM");
            }
        }

        #endregion



        [Browsable(false)]
        public ICase ICASE
        {
            get
            {
                return _iCase;
            }
            set
            {
                SetModified(this, "ICASE", _iCase, value);
                _iCase = value;
                OnPropertyChanged("ICASE");
            }
        }

        [Browsable(false)]
        public decimal CPAN
        {
            get
            {
                return _cPan;
            }
            set
            {
                SetModified(this, "CPAN", _cPan, value);
                _cPan = value;
                OnPropertyChanged("CPAN");
            }
        }

        [Browsable(false)]
        public ObservableCollection<Evaporation> EVAP
        {
            get
            {
                // The evaporation table starts with twelve monthly values in calendar order.
                // PopulateProperties replaces them in the same JAN to DEC order.
                if (_evap == null)
                {
                    _evap = new ObservableCollection<Evaporation>();
                    _evap.Add(new Evaporation("JAN", 0));
                    _evap.Add(new Evaporation("FEB", 1.1m));
                    _evap.Add(new Evaporation("MAR", 2.5m));
                    _evap.Add(new Evaporation("APR", 19.1m));
                    _evap.Add(new Evaporation("MAY", 66.2m));
                    _evap.Add(new Evaporation("JUN", 106.9m));
                    _evap.Add(new Evaporation("JUL", 150));
                    _evap.Add(new Evaporation("AUG", 99.6m));
                    _evap.Add(new Evaporation("SEP", 77.2m));
                    _evap.Add(new Evaporation("OCT", 55.4m));
                    _evap.Add(new Evaporation("NOV", 22.7m));
                    _evap.Add(new Evaporation("DEC", 4.3m));
                }
                return _evap;
            }
            set
            {
                _evap = value;
            }
        }

        [Browsable(false)]
        public bool IFDECA
        {
            get
            {
                return _ifDeca;
            }
            set
            {
                SetModified(this, "IFDECA", _ifDeca, value);
                _ifDeca = value;
                OnPropertyChanged("IFDECA");
            }
        }

        /// <summary>
        /// Daily Reduction
        /// </summary>
        [Browsable(false)]
        public decimal DECAYK
        {
            get
            {
                return _decayK;
            }
            set
            {
                SetModified(this, "DECAYK", _decayK, value);
                _decayK = value;
                OnPropertyChanged("DECAYK");
            }
        }

        [Browsable(false)]
        public bool IFSEDT
        {
            get
            {
                return _ifSedt;
            }
            set
            {
                SetModified(this, "IFSEDT", _ifSedt, value);
                _ifSedt = value;
                OnPropertyChanged("IFSEDT");
            }
        }

        [Browsable(false)]
        public ObservableCollection<SEDSETS> SEDSET
        {
            get
            {
                // The list starts with five defaults, and PopulateProperties reads exactly five
                // values back into it.
                if (_sedSet == null)
                {
                    _sedSet = new ObservableCollection<SEDSETS>();
                    _sedSet.Add(new SEDSETS() { SEDSET = 0.05m });
                    _sedSet.Add(new SEDSETS() { SEDSET = 0.1m });
                    _sedSet.Add(new SEDSETS() { SEDSET = 0.2m });
                    _sedSet.Add(new SEDSETS() { SEDSET = 0.25m });
                    _sedSet.Add(new SEDSETS() { SEDSET = 0.3m });
                }
                return _sedSet;
            }
            set
            {
                _sedSet = value;
            }
        }

        [Browsable(false)]
        public ObservableCollection<SEDDISS> SEDDIS
        {
            get
            {
                // Like SEDSET, this list starts with five defaults and is refilled with exactly
                // five values.
                if (_sedDis == null)
                {
                    _sedDis = new ObservableCollection<SEDDISS>();
                    _sedDis.Add(new SEDDISS() { SEDDIS = 0.1m });
                    _sedDis.Add(new SEDDISS() { SEDDIS = 0.15m });
                    _sedDis.Add(new SEDDISS() { SEDDIS = 0.46m });
                    _sedDis.Add(new SEDDISS() { SEDDIS = 0.2m });
                    _sedDis.Add(new SEDDISS() { SEDDIS = 0.09m });
                }
                return _sedDis;
            }
            set
            {
                _sedDis = value;
            }
        }

        public Start()
        {
        }

        public override float[] GenerateParameters()
        {
            Builder.Clear();
            Parameters.Clear();

            // Flag for using IG1 and IG2
            if (StartDate == DateTime.MinValue)
            {
                // DateTime.MinValue marks the case with no fixed period. A single -1 is written in
                // place of both dates, and PopulateProperties turns a negative first value back
                // into MinValue and MaxValue.
                ProcessProperty("IGY1", -1);
            }
            else
            {
                // Both dates are written only here. PopulateProperties expects six values for
                // them: year, month and day for each.
                ProcessProperty("IG1", StartDate);
                ProcessProperty("IG2", EndDate);
            }

            // IRAIN
            ProcessProperty(GetPropertyName(() => IRAIN));

            // StormType
            ProcessProperty(GetPropertyName(() => RainFileFormat));

            // IFLOW
            ProcessProperty(GetPropertyName(() => IFLOW));

            // The temperature flag comes from the scenario, not from this object. Its form value
            // is written only when temperature data exists, and the reader takes the flag to know
            // whether it follows.
            if ((Scenario as ScenarioQualhymo).Temperature != null)
            {
                // Scenario must be a ScenarioQualhymo here, or the cast yields null and reading
                // Temperature throws.
                Parameters.Add(1);
                ProcessProperty(GetPropertyName(() => ITFORM));
            }
            else
            {
                Parameters.Add(0);
            }

            // ICASE
            ProcessProperty(GetPropertyName(() => ICASE));

            // CPAN
            if (ICASE != ICase.NotUsed)
            {
                // CPAN and the twelve EVAP values are written only when ICASE is not NotUsed.
                // PopulateProperties reads these thirteen values only when the ICASE code is 1.
                ProcessProperty(GetPropertyName(() => CPAN));
                ProcessProperty(GetPropertyName(() => EVAP));
            }

            // IFDECA
            ProcessProperty(GetPropertyName(() => IFDECA));

            // The flag is always written, and DECAYK follows it only when it is set, so the reader
            // can tell whether to take one more value.
            if (IFDECA)
            {
                // DECAYK
                ProcessProperty(GetPropertyName(() => DECAYK));
            }

            // IFSEDT
            ProcessProperty(GetPropertyName(() => IFSEDT));

            // When sediment is on, the five SEDSET values come before the five SEDDIS values,
            // which is the order the reader uses.
            if (IFSEDT)
            {
                // SEDSET
                ProcessProperty(GetPropertyName(() => SEDSET));

                // SEDDIS
                ProcessProperty(GetPropertyName(() => SEDDIS));
            }

            // A final 0 always closes the list.
            Parameters.Add(0);

            return Parameters.ToArray();
        }

        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {
            // Example: [65, 2, 1, 97, 12, 31, 9, 1, 99, 0, 0, 0, 0] sets 1965-02-01 to 1997-12-31,
            // IRAIN 9, RainFileFormat 1 and IFLOW 99. The temperature flag is 0, so ITFORM stays
            // as it was. ICASE is NotUsed, and decay and sediment are off.
            int idx = 0;
            try
            {
                int year1, month1, day1, year2, month2, day2;

                // Read Delimiter
                int delimiter = Convert.ToInt32(parameters[idx++]);
                // A non-negative first value is the start year, so the date block takes six
                // values. A negative value takes one value and marks an open period.
                if (delimiter >= 0)
                {
                    year1 = delimiter;
                    month1 = Convert.ToInt32(parameters[idx++]);
                    day1 = Convert.ToInt32(parameters[idx++]);

                    year2 = Convert.ToInt32(parameters[idx++]);
                    month2 = Convert.ToInt32(parameters[idx++]);
                    day2 = Convert.ToInt32(parameters[idx++]);
                    try
                    {
                        // Years are stored as two digits: 51 to 99 map to the 1900s and 00 to 50
                        // to the 2000s, so 65 becomes 1965 and 05 becomes 2005. If a date is
                        // out of range, both dates keep their previous values. If the start date
                        // is valid and the end date is not, only the start date changes.
                        StartDate = new DateTime(year1 + (year1 > 50 ? 1900 : 2000), month1, day1);
                        EndDate = new DateTime(year2 + (year2 > 50 ? 1900 : 2000), month2, day2);
                    }
                    catch
                    {
                        // Ignore error
                    }
                }
                else
                {
                    // MinValue and MaxValue stand for an open period. GenerateParameters checks
                    // the start date for MinValue to write the -1 marker again.
                    StartDate = DateTime.MinValue;
                    EndDate = DateTime.MaxValue;
                }

                IRAIN = Convert.ToInt32(parameters[idx++]);
                RainFileFormat = Convert.ToInt32(parameters[idx++]);
                IFLOW = Convert.ToInt32(parameters[idx++]);
                // The temperature flag says whether the form value follows.
                if (Convert.ToInt32(parameters[idx++]) != 0)
                {
                    // A code of 1 maps to AES and any other code to HEC. When the temperature flag
                    // is 0, no value is read and ITFORM keeps its previous setting.
                    ITFORM = Convert.ToInt32(parameters[idx++]) == 1 ? RainTempDataFormat.AES : RainTempDataFormat.HEC;
                }
                // Only a code of 1 counts as Used; any other value turns evaporation off and skips
                // its thirteen values.
                ICASE = Convert.ToInt32(parameters[idx++]) == 1 ? ICase.Used : ICase.NotUsed;

                if (ICASE == ICase.Used)
                {
                    CPAN = parameters[idx++];
                    // On first access the getter builds the default table, and Clear then discards
                    // it before the twelve values are read.
                    EVAP.Clear();
                    EVAP.Add(new Evaporation("JAN", parameters[idx++]));
                    EVAP.Add(new Evaporation("FEB", parameters[idx++]));
                    EVAP.Add(new Evaporation("MAR", parameters[idx++]));
                    EVAP.Add(new Evaporation("APR", parameters[idx++]));
                    EVAP.Add(new Evaporation("MAY", parameters[idx++]));
                    EVAP.Add(new Evaporation("JUN", parameters[idx++]));
                    EVAP.Add(new Evaporation("JUL", parameters[idx++]));
                    EVAP.Add(new Evaporation("AUG", parameters[idx++]));
                    EVAP.Add(new Evaporation("SEP", parameters[idx++]));
                    EVAP.Add(new Evaporation("OCT", parameters[idx++]));
                    EVAP.Add(new Evaporation("NOV", parameters[idx++]));
                    EVAP.Add(new Evaporation("DEC", parameters[idx++]));
                }
                // Any nonzero code sets the flag. When it is zero, DECAYK keeps its previous value
                // and no value is consumed.
                IFDECA = Convert.ToBoolean(Convert.ToInt32(parameters[idx++]));
                if (IFDECA)
                {
                    DECAYK = parameters[idx++];
                }
                // When sediment is on, ten values are consumed: five for SEDSET, then five for
                // SEDDIS. When it is off, both lists keep their previous contents.
                IFSEDT = Convert.ToBoolean(Convert.ToInt32(parameters[idx++]));
                if (IFSEDT)
                {
                    SEDSET.Clear();
                    SEDSET.Add(new SEDSETS() { SEDSET = parameters[idx++] });
                    SEDSET.Add(new SEDSETS() { SEDSET = parameters[idx++] });
                    SEDSET.Add(new SEDSETS() { SEDSET = parameters[idx++] });
                    SEDSET.Add(new SEDSETS() { SEDSET = parameters[idx++] });
                    SEDSET.Add(new SEDSETS() { SEDSET = parameters[idx++] });

                    SEDDIS.Clear();
                    SEDDIS.Add(new SEDDISS() { SEDDIS = parameters[idx++] });
                    SEDDIS.Add(new SEDDISS() { SEDDIS = parameters[idx++] });
                    SEDDIS.Add(new SEDDISS() { SEDDIS = parameters[idx++] });
                    SEDDIS.Add(new SEDDISS() { SEDDIS = parameters[idx++] });
                    SEDDIS.Add(new SEDDISS() { SEDDIS = parameters[idx++] });
                }
            }
            catch (Exception ex)
            {
                // A short list makes an index read throw. The exception is logged at debug level
                // and rethrown, and the properties already set stay changed.
                ThirdParty.Logger.Logger.Log.Debug(ex);
                throw;
            }
        }
    }
}
