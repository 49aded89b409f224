/*
 * A mass storm's file gives a cumulative rainfall curve, which this type turns into an intensity
 * series scaled by a total precipitation depth and optionally split onto a finer user time step.
 * ReadStormFile stores the curve through OriginalValues, which is kept only as compressed bytes.
 * That setter, like the TotalPrecipitation and UserTimeStep setters, runs UpdateStormValue, which
 * rebuilds DataValues from a fresh copy of the curve. Export writes the cumulative curve back out,
 * and ConvertToStorm hands it on together with the total depth.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using VALRENO;
using System.IO;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;
using System.Windows;
using System.Windows.Controls.WpfPropertyGrid;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Data;
using ThirdParty.Logger;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace VO3.BusinessObjects.Otthymo.DesignStorms
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.Otthymo.DesignStorm")]
    public class MassStorm : DesignStorm
    {
        [DataMember]
        private byte[] _originalSerializedData;

        [DataMember]
        private decimal _totalPrecipitation;

        [DataMember]
        private decimal _userTimeStep;

        [Category("Parameter")]
        [DisplayName("PTOT [mm]")]
        [Description("Total Precipitation of Mass Storm")]
        [NumberRange(0d, 1000d, 0d)]
        [PropertyOrder(10)]
        public decimal TotalPrecipitation
        {
            get { return this._totalPrecipitation; }
            set 
            {
                // The recompute runs only on a real change, and only after the field holds the new
                // value that UpdateStormValue reads.
                bool updateStormValue = false;
                if (this._totalPrecipitation != value)
                {
                    updateStormValue = true;
                }
                this.SetModified(this._totalPrecipitation, value);
                this._totalPrecipitation = value;
                if (updateStormValue)
                {
                    this.UpdateStormValue();
                }
                this.OnPropertyChanged("TotalPreciptation");
                }
        }

        [Category("Parameter")]
        [DisplayName("SDT [min]")]
        [Description("Description of Design Storm")]
        [NumberRange(1d, 1000d, 0d)]
        [PropertyOrder(11)]
        public decimal UserTimeStep
        {
            get { return this._userTimeStep; }
            set
            {
                // As for the total depth, only a changed value triggers the recompute.
                bool updateStormValue = false;
                if (this._userTimeStep != value)
                {
                    updateStormValue = true;
                }
                this.SetModified(this._userTimeStep, value);
                this._userTimeStep = value;
                if (updateStormValue)
                {
                    this.UpdateStormValue();
                }
                this.OnPropertyChanged("UserTimeStep");
            }
        }

        [Category("Storm Data")]
        [DisplayName("DDT [min]")]
        [Description("Storm's time increment from File")]
        [ReadOnly(true)]
        [PropertyOrder(12)]
        public override decimal TimeStep
        {
            // Shown read-only as the file's step (DDT), separate from the editable UserTimeStep;
            // setting it passes through to the base setter.
            get { return base.TimeStep; }
            set { base.TimeStep = value; }
        }

        [Browsable(false)]
        public List<DataValue> OriginalValues
        {
            // Each read deserializes a new list, so changing items of the returned list leaves the
            // stored curve unchanged; assign the list back to store changes.
            get { return Functions.CompressedDeserialize<List<DataValue>>(this.OriginalSerializedData); }
            set
            {
                this.OriginalSerializedData = Functions.CompressedSerialize<List<DataValue>>(value);
                // Storing new values always triggers a recompute of DataValues.
                this.UpdateStormValue();
            }
        }

        [Browsable(false)]
        public byte[] OriginalSerializedData
        {
            get { return this._originalSerializedData; }
            set { this._originalSerializedData = value; }
        }

        [Browsable(false)]
        public static string Extension
        {
            get { return ".mst"; }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MassStorm"/> class.
        /// </summary>
        /// <param name="name">The file name.</param>
        /// <param name="description"></param>
        /// <param name="rainGauge">The rain gauge tied to this storm.</param>
        public MassStorm(string name, string description, RainGauge rainGauge)
            : base(name, description, rainGauge)
        {
            // Defaults go straight to the fields, so construction does not run UpdateStormValue
            // before any curve exists.
            this._totalPrecipitation = 65m;
            this._userTimeStep = 10;
        }

 #endregion

        /// <summary>
        /// Exports this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Export(string filepath = "")
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            bool successful = false;
            try
            {
                saveFileDialog.Title = Resources.MASSSTORM_EXPORT;
                saveFileDialog.Filter = "Mass Storm Files (*.mst)|*.mst";
                // A non-empty path skips the dialog; with an empty path, the file is written only
                // if the user confirms the dialog.
                if (!string.IsNullOrEmpty(filepath) || saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filepath = string.IsNullOrEmpty(filepath) ? saveFileDialog.FileName : filepath;
                    using (StreamWriter writer = new StreamWriter(filepath))
                    {
                        // This is the layout ReadStormFile expects for a storm that is not a
                        // ReadStorm: description, time step, count, the cumulative values, and
                        // then the -1 end marker.
                        writer.WriteLine(Description);
                        writer.WriteLine(TimeStep);
                        writer.WriteLine(NumberOfIncrements);
                        foreach (DataValue value in OriginalValues)
                        {
                            writer.WriteLine(value.Value);
                        }
                        writer.WriteLine("-1");
                    }
                }
                // Also reached when the dialog is cancelled, so only an exception while writing
                // returns false.
                successful = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return successful;
        }

        #region Method

        /// <summary>
        /// Creates a new mass storm.
        /// </summary>
        /// <returns></returns>
        public static MassStorm Create(RainGauge rainGauge)
        {
            return new MassStorm(Resources.DESIGNSTORM_NEW, Resources.DESIGNSTORM_NEW, rainGauge);
        }

        public static MassStorm Create()
        {
            return new MassStorm(Resources.DESIGNSTORM_NEW, Resources.DESIGNSTORM_NEW, null);
        }

        /// <summary>
        /// Restores the original DataValues based on storm information from the .mst file.
        /// </summary>
        public void ResetOriginalStormValue()
        {
            // Cleared first, so a zero or negative user step leaves no data; otherwise DataValues
            // gets an independent copy of the curve made by a serialize and deserialize round
            // trip.
            this.DataValues = null;
            if (this.UserTimeStep > 0)
            {
                this.DataValues = Functions.CompressedDeserialize<List<DataValue>>(Functions.CompressedSerialize<List<DataValue>>(this.OriginalValues));
            }
        }

        /// <summary>
        /// Updates the storm value.
        /// </summary>
        private void UpdateStormValue()
        {
            // File step in hours, the divisor that turns the fraction of the total falling in one
            // step into depth per hour.
            decimal precipitationTimeStepReduction = this.TimeStep / 60.0m;
            try
            {
                this.ResetOriginalStormValue();
                List<DataValue> originalValues = this.OriginalValues;
                // Sized by the values read, not by the header count, which a file may not match.
                int numberOfIncrements = originalValues.Count;
                decimal[] dataValuesForStorm = new decimal[numberOfIncrements];

                if (this._userTimeStep > 0)
                {
                    decimal userTimeStepHours = this._userTimeStep / 60.0m;
                    // The intensity for step j is the rise of the curve over that step times the
                    // total, divided by the file step in hours; index 0 stays 0. Example: a
                    // 10-minute file step (1/6 h), curve 0, 0.1, 0.3 and total 65 give 0, 39 and
                    // 78.
                    for (int j = 1; j < originalValues.Count; j++)
                    {
                        dataValuesForStorm[j] = (Convert.ToDecimal(originalValues[j].Value) - Convert.ToDecimal(originalValues[j - 1].Value)) * this._totalPrecipitation / precipitationTimeStepReduction;
                    }//Loop to initialize dataValues

                    // The user step in hours is compared here with the file step in hours, and
                    // a near match sets the hour value to the file step.
                    if (Math.Abs(precipitationTimeStepReduction - userTimeStepHours) < 0.001m)
                    {
                        userTimeStepHours = precipitationTimeStepReduction;
                    }

                    numberOfIncrements--;   //Index has to be smaller than the numberOfIncrements  by one, or else array out of index.
                    // Estimated output length, rounded with +0.55. Above 400 the values stay at
                    // the file step.
                    int newNumberOfIncrements = Convert.ToInt32(Math.Floor(numberOfIncrements * precipitationTimeStepReduction / userTimeStepHours + 0.55m));
                    // Splitting needs at most 400 output steps, a user step shorter than the file
                    // step, and a ratio within 0.01 above a whole number, with 0.0001 added so
                    // that a ratio just below a whole number floors up. In the example, a 5-minute
                    // user step gives ratio 2 and floor(2*2+0.55)=4 steps.
                    if (newNumberOfIncrements <= 400 && userTimeStepHours < precipitationTimeStepReduction && Convert.ToDecimal(precipitationTimeStepReduction / userTimeStepHours - Math.Floor(precipitationTimeStepReduction / userTimeStepHours + 0.0001m)) < 0.01m)
                    {
                        //Act if the userTimeStep is smaller than the original one (reducing user time step to include more sub-dataValues). But it has to be integral dividable. Otherwise it going to cause problem later on in unitHydro.
                        // Each file step is split into whole user steps that keep its intensity,
                        // each stamped as ReadStormFile stamps a value.
                        int split = Convert.ToInt32(Math.Floor(precipitationTimeStepReduction / userTimeStepHours + 0.0001m));
                        originalValues = new List<DataValue>();
                        // Produces numberOfIncrements*split+1 points. Index (i+split-1)/split
                        // keeps point 0 on the zero start and maps each later group of split
                        // points to one file step. In the example: split 2, points at 0, 5, 10, 15
                        // and 20 minutes, with values 0, 39, 39, 78, 78.
                        for (int i = 0; i <= numberOfIncrements * split; i++)
                        {
                            // Minutes are the file step times i over split, rounded to a whole
                            // minute as in ReadStormFile.
                            int timeStepInMinutes = Convert.ToInt32(this.TimeStep * i / split);
                            originalValues.Add(new DataValue
                            {
                                DateTime = new DateTime(1, 1, 1 + timeStepInMinutes / 60 / 24, timeStepInMinutes / 60 % 24, timeStepInMinutes % 60, 0),
                                Value = Convert.ToSingle(dataValuesForStorm[(i + split - 1) / split])
                            });
                        }
                    }
                    else
                    {
                        //Act if the userTimeStep is longer or equal than the original Time Step.
                        for (int i = 0; i < numberOfIncrements + 1; i++)
                        {
                            // Intensities overwrite the curve values in place at the file's own
                            // time stamps, so a longer or non-dividing user step leaves the series
                            // on the file step.
                            originalValues[i].Value = Convert.ToSingle(dataValuesForStorm[i]);
                        }
                    }

                    // DataValues gets the intensity list, replacing the copy set by
                    // ResetOriginalStormValue.
                    this.DataValues = originalValues;
                }
            }
            catch (Exception ex)
            {
                // No intensities could be made (a zero file step, say), so the raw cumulative
                // fractions are not left in their place.
                this.DataValues = null;
                Logger.Log.Debug(ex);
            }
        }

        public override float[] GenerateParameters()
        {
            // Three values in order: total precipitation, user time step, and total precipitation
            // again.
            List<float> Parameters = new List<float>{Convert.ToSingle(this.TotalPrecipitation), Convert.ToSingle(this.UserTimeStep), Convert.ToSingle(this.TotalPrecipitation)};
            return Parameters.ToArray();
        }

        public override bool PopulateProperties(string parameter, Dictionary<string, string> stormMapping, string path)
        {
            bool successful = false;
            try
            {
                // Picks numbers out of the parameter text: the first is the total precipitation
                // and the second the user time step. Fewer than two matches throws, and the method
                // returns false. Example: the text 65.0 10 gives 65.0 and 10.
                Regex rg = new Regex("[0-9]+\\.?[0-9]+|\\.?[0-9]+");
                MatchCollection matches = rg.Matches(parameter);
                this.TotalPrecipitation = Convert.ToDecimal(matches[0].Value);
                this.UserTimeStep = Convert.ToDecimal(matches[1].Value);
                // The file name is the last non-empty line, after splitting on carriage return and
                // line feed, with double quotes removed.
                string[] fileName = parameter.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (fileName.Count() > 0)
                {
                    string name = fileName[fileName.Count() - 1].Replace(Environment.NewLine, "").Replace("\"","");
                    // A mapped name replaces the file name; if the result does not exist, the same
                    // file name is looked for in the folder given by path.
                    if (stormMapping.ContainsKey(name))
                    {
                        name = stormMapping[name];
                    }

                    FileInfo info = new FileInfo(name);
                    if (!info.Exists)
                    {
                        name = path + "\\" + info.Name;
                    }
                    // Set here, but ReadStormFile then replaces Name with the file name including
                    // its extension, and Description with the file's first line.
                    Name = System.IO.Path.GetFileNameWithoutExtension(name);
                    Description = name;
                    // The setters above already recomputed against the old curve; this read stores
                    // the new curve and recomputes again.
                    successful = this.ReadStormFile(name);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return successful;
        }

        public override VO3.BusinessObjects.Data.Storm ConvertToStorm()
        {
            // Passes on the cumulative curve, not the computed intensities, together with the file
            // step and the total depth.
            StormOtthymo storm = new StormOtthymo(this.Name, this.Description)
            {
                Type = StormFileType.Mass,
                DataSource = Storm.DataSourceType.Imported,
                TimeStep = this.TimeStep,
                TotalPercipitation = this.TotalPrecipitation
            };
            storm.SaveTimeSeries(this.OriginalValues, true);
            return storm;
        }
        #endregion
    }
}
