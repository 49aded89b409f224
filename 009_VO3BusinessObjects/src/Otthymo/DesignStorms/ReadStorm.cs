/*
 * In a read storm's file, rainfall intensities are listed directly after a units code, so the
 * values read are kept as DataValues with no conversion. The type adds the units header and writes
 * the same layout back in Export. PopulateProperties builds the storm from a quoted file name, and
 * ConvertToStorm produces a StormOtthymo carrying DataValues.
 */
namespace VO3.BusinessObjects.Otthymo.DesignStorms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using VALRENO;
    using System.Windows;
    using System.Windows.Controls.WpfPropertyGrid;
    using Properties;
    using ThirdParty.Logger;
    using VO3.BusinessObjects.Data;
    using System.Windows.Forms;

    /// <summary>
    /// General reading of storm file.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.Otthymo.DesignStorm")]
    public class ReadStorm : DesignStorm
    {
        /// <summary>
        /// Property that the unit of rainfall intensity will come in.
        /// </summary>
        [DataMember]
        private Unit _units;

        /// <summary>
        /// Read-only in the grid; ReadStormFile sets it from the file's first line, where 1 gives
        /// Imperial and any other integer gives Metric.
        /// </summary>
        [Category("Storm Data")]
        [DisplayName("Units")]
        [Description("1 indicates in/hr, 2 indicates mm/hr")]
        [ReadOnly(true)]
        [PropertyOrder(10)]
        public Unit Units
        {
            get { return this._units; }
            set 
            { 
                this.SetModified(this._units, value);
                this._units = value;
                this.OnPropertyChanged("Units");
            }
        }

        [Category("Storm Data")]
        [DisplayName("SDT [min]")]
        [Description("Storm's time increment")]
        [ReadOnly(true)]
        [PropertyOrder(10)]
        public override decimal TimeStep
        {
            // Overridden only to show the step read-only in this type's grid; get and set go to
            // the base.
            get { return base.TimeStep; }
            set { base.TimeStep = value; }
        }

        [Browsable(false)]
        public static string Extension
        {
            get { return ".stm"; }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadStorm"/> class.
        /// </summary>
        /// <param name="name">The storm name.</param>
        /// <param name="description">The storm description.</param>
        /// <param name="rainGauge">The rain gauge tied to this storm.</param>
        public ReadStorm(string name, string description, RainGauge rainGauge)
            : base(name, description, rainGauge)
        {
        }

        #endregion

        /// <summary>
        /// Exports this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Export(string filepath = "")
        {
            System.Windows.Forms.SaveFileDialog openFileDialog = new System.Windows.Forms.SaveFileDialog();
            bool successful = false;
            try
            {
                openFileDialog.Title = Resources.READSTORM_EXPORT;
                openFileDialog.Filter = "Read Storm Files (*.stm)|*.stm";
                // A given path skips the dialog; otherwise nothing is written unless the user
                // confirms the dialog.
                if (!string.IsNullOrEmpty(filepath) || openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    filepath = string.IsNullOrEmpty(filepath) ? openFileDialog.FileName : filepath;
                    using (StreamWriter writer = new StreamWriter(filepath))
                    {
                        // Writes the enum's numeric value, which reads back as Imperial only when
                        // that value is 1. The header order matches what ReadStormFile expects for
                        // a ReadStorm.
                        writer.WriteLine(Convert.ToInt32(this.Units));
                        writer.WriteLine(this.Description);
                        writer.WriteLine(this.TimeStep);
                        writer.WriteLine(this.NumberOfIncrements);
                        foreach (DataValue value in DataValues)
                        {
                            writer.WriteLine(value.Value);
                        }
                        // The end marker is written without a newline; the reader stops on it
                        // either way.
                        writer.Write("-1");
                    }
                }
                // A cancelled dialog still reaches this line; only a write error returns false.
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
        /// Creates a new storm with initialized values.
        /// </summary>
        /// <returns></returns>
        public static ReadStorm Create()
        {
            return new ReadStorm(Resources.DESIGNSTORM_NEW, Resources.DESIGNSTORM_NEW, null);
        }

        public static ReadStorm Create(string name)
        {
            // The given name serves as both name and description.
            return new ReadStorm(name, name, null);
        }

        public static ReadStorm Create(RainGauge rainGauge)
        {
            return new ReadStorm(Resources.DESIGNSTORM_NEW, Resources.DESIGNSTORM_NEW, rainGauge);
        }

        public override bool PopulateProperties(string parameter, Dictionary<string, string> stormMapping, string path)
        {
            bool successful = false;
            try
            {
                // The whole parameter is the file name once newlines and double quotes are
                // removed. A mapped name replaces it, and a name that does not exist is looked for
                // by file name in path.
                string name = parameter.Replace(Environment.NewLine, "").Replace("\"", "");
                if (stormMapping.ContainsKey(name))
                {
                    name = stormMapping[name];
                }

                FileInfo info = new FileInfo(name);
                if (!info.Exists)
                {
                    name = path + "\\" + info.Name;
                }
                // ReadStormFile later overwrites Name with the file name including its extension,
                // and Description with the file's description line.
                Name = System.IO.Path.GetFileNameWithoutExtension(name);
                Description = name;
                successful = this.ReadStormFile(name);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return successful;
        }

        public override VO3.BusinessObjects.Data.Storm ConvertToStorm()
        {
            StormOtthymo storm = new StormOtthymo(this.Name, this.Description)
            {
                Type = StormFileType.Read,
                DataSource = Storm.DataSourceType.Imported,
                TimeStep = this.TimeStep,
            };
            // Hands on the intensities exactly as read.
            storm.SaveTimeSeries(this.DataValues, true);
            return storm;
        }

        #endregion
    }
}
