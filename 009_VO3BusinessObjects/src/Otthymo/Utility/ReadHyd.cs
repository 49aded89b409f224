namespace VO3.BusinessObjects.Otthymo.Utility
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using COtthymo = VO3.BusinessObjects.COtthymo;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.CustomEditors;
    using VO3.BusinessObjects.Data;
    using VO3.BusinessObjects.Metadata;
    using VO3.BusinessObjects.Properties;
    using ThirdParty.Logger;

    /// <summary>
    /// Read Hyd Uitility Glyph
    /// </summary>
    [DataContract(Name = "Read")]
    [GlyphGroup(GlyphGroupType.Utility)]
    public class ReadHyd : Glyph
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadHyd"/> class.
        /// </summary>
        public ReadHyd()
        {
        }

        /// <summary>
        /// Gets or sets the outlet node.
        /// </summary>
        /// <value>
        /// The outlet's NHYD.
        /// </value>
        [Category("General")]
        [DisplayName("OUTLET")]
        [PropertyOrder(5)]
        [MergableProperty(false)]
        [IgnoreDataMember]
        [Description("The NHYD of the outlet node")]
        public virtual string Outlet
        {
            get
            {
                return OutletNode == null ? null : OutletNode.NHYD;
            }

            set
            {
                ConnectGlyphChildViaProperty<Glyph>(OutletNode, value, "Outlet");
            }
        }

        /// <summary>
        /// Gets the outlet node object.
        /// </summary>
        [Browsable(false)]
        public Glyph OutletNode
        {
            get
            {
                return ChildGlyphs.FirstOrDefault();
            }
        }

        /// <summary>
        /// Connecting rules for Child objects
        /// </summary>
        /// <remarks>
        /// ReadHyd cannot have parent links to anything
        /// <param name="childGlyph">Glyph to check child rules</param>
        /// <returns>true is this object can be a child otherwise false</returns>
        protected override bool ValidateParentLink(Glyph childGlyph)
        {
            // 'Read' cannot be a child of any other root node.
            return false;
        }

        /// <summary>
        /// Connecting rules for Parent objects
        /// </summary>
        /// <remarks>
        /// Utility Read can only have 1 child connected to it.
        /// </remarks>
        /// <param name="parentGlyph">Glyph to check parent rules</param>
        /// <returns>true is this object is allowed to be the parent</returns>
        protected override bool ValidateChildLink(Glyph parentGlyph)
        {
            // 'Read' can only have 1 child connections
            return (this.ChildGlyphs.Count == 0);
        }

        /// <summary>
        /// Gets or sets the file path and name.
        /// </summary>
        /// <remarks>
        /// This property defines the path and name of the file.
        /// </remarks>
        /// <value>The path name.</value>
        [Category("Parameter")]
        [DisplayName("FilePN")]
        [MergableProperty(true)]
        [Description("File Path and Name")]
        [FilePathEdit("Hydrograph Files (*.hyd)|*.hyd")]
        public virtual string FilePN
        {
            get
            {
                return _filePN;
            }

            set
            {
                SetModified(_filePN, value);
                _filePN = value;
                OnPropertyChanged("FilePN");
            }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <remarks>
        /// This property is a lookup property for presenting an error message
        /// in the property grid.
        /// </remarks>
        /// <param name="columnName">Name of the column to present an error notice for.</param>
        /// <value>The message.</value>
        public override string this[string columnName]
        {
            get
            {
                // create intial string
                string message = string.Empty;

                // check base class for errors first
                message += base[columnName];


                // Both file checks apply only when the active project type is OTTHYMO.
                if (string.IsNullOrEmpty(_filePN) && Project.ActiveProject.Type == VO3.BusinessObjects.ProjectType.Otthymo)
                {
                    // An empty path is reported as a missing file, and the existence check is
                    // skipped for it.
                    message += Resources.READ_E_FILEREQUIRED + "\n";
                }
                else if (!File.Exists(_filePN) && Project.ActiveProject.Type == VO3.BusinessObjects.ProjectType.Otthymo)
                {
                    message += Resources.READ_E_READFILE + "\n";
                }

                message = message.TrimEnd();

                // ErrorFlag is updated as a side effect of every validation lookup.
                ErrorFlag = !string.IsNullOrEmpty(message);

                // return error message lookup results
                return message;
            }
        }

        /// <summary>
        /// Generates the parameter list.
        /// </summary>
        /// <returns>
        /// An array of floats (type single)
        /// </returns>
        public override float[] GenerateParameters()
        {
            // Only the command code and NHYD are sent; the flow data is carried separately through
            // FlowIndex.
            List<float> list = new List<float>();

            // COMMAND
            list.Add(1f);

            // NHYD
            list.Add(Convert.ToInt32(NHYD));

            return list.ToArray();
        }

        /// <summary>
        /// Converts standard object (hydrograph/node) to OTTHYMO object
        /// </summary>
        /// <returns>equivalent Read</returns>
        public override Glyph ToContinuousOTTHYMO()
        {
            COtthymo.Utility.ReadHyd read = new COtthymo.Utility.ReadHyd();
            CopyBasicInformation(read);

            // The file is read here, during conversion, and its flows are saved to the project
            // database.
            read.FilePN = FilePN;

            // now read the file and import information.
            read.FlowIndex = ReadHydFile(FilePN);

            return read;
        }

        /// <summary>
        /// Reads the hyd file.
        /// </summary>
        /// <param name="hydFile">The hyd file.</param>
        /// <returns></returns>
        public int ReadHydFile(string hydFile)
        {
            // file doesnt exist, return in error
            if (!File.Exists(hydFile))
            {
                // On any failure, 1 is the fallback flow index, the same value as a successful
                // default.
                return 1;
            }

            // intialize the flowindex to 1, which is generally assumed to be correct, if something wrong, 1 should be returned
            int flowIndex = 1;

            try
            {
                // read each rin file line and check for parameters
                List<string> lines = new List<string>();
                using (TextReader tr = File.OpenText(hydFile))
                {
                    string line;
                    while ((line = tr.ReadLine()) != null)
                    {
                        // Blank lines are dropped before parsing, so the header positions below
                        // count only non-empty lines.
                        if (line.ToString() != "" )
                            lines.Add(line.ToString());
                    }
                }

                // Lines[2] and [3] are read below but only two lines are guaranteed, so a
                // three-line file throws and is caught, returning 1.
                if(lines.Count < 2)
                {
                    return 1;
                }

                // first line has the NHYD
                int nHyd = Convert.ToInt32(lines[0]);
                string name = lines[1];
                int timeStep = Convert.ToInt32(lines[2]);
                double area = Convert.ToDouble(lines[3]);

                // rest of the lines have flow data
                List<FlowTimeSeries> flowSeries = new List<FlowTimeSeries>();
                // A fixed start time is used; each ordinate is placed timeStep minutes after the
                // previous one.
                DateTime date = new DateTime(2000, 1, 1);             
                for (int i = 4; i < lines.Count; i++)
                {
                    // A line reading "-1" ends the ordinates, matching the terminator written by
                    // StoreHyd.
                    if (lines[i] == "-1")
                    {
                        break;
                    }

                    flowSeries.Add(new FlowTimeSeries() {
                        DateTime = date,
                        Value = Convert.ToDouble(lines[i])
                    });
                    date = date.AddMinutes(timeStep);
                }

                // read the flow data.
                FlowGroup fg;
                // Flows go into the first existing flow group; a group is created only when the
                // project has none.
                if (Project.ActiveProject.FlowGroups.Count == 0)
                {
                    fg = new FlowGroup("ReadHydFlowData", "Created Flow data through project conversion");
                    Project.ActiveProject.FlowGroups.Add(fg);
                }
                else
                {
                    fg = Project.ActiveProject.FlowGroups.FirstOrDefault();
                }

                flowIndex = fg.CreateFlow(flowSeries);
                // This saves the whole project context, not just the new flow.
                Project.ActiveProject.DBContext.SaveChanges();
            }
            catch (Exception e)
            {
                // Parse and database errors are only logged, and the caller gets the default index
                // 1.
                Logger.Log.Debug(e);
            }

            return flowIndex;
        }

        /// <summary>
        /// Local file var
        /// </summary>
        [DataMember]
        private string _filePN;
    }
}
