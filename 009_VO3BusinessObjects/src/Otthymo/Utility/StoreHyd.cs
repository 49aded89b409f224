namespace VO3.BusinessObjects.Otthymo.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using VALRENO.Common.Metadata;
    using global::GIS.BusinessObjects.Attributes;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.CustomEditors;
    using VO3.BusinessObjects.Metadata;
    using VO3.BusinessObjects.Schema;
    using COtthymo = VO3.BusinessObjects.COtthymo;

    /// <summary>
    /// Otthymo Store Hydrograph utility object.
    /// </summary>
    [DataContract(Name = "Store")]
    [GlyphGroup(GlyphGroupType.Utility)]
    public class StoreHyd : Glyph
    {
        /// <summary>
        /// Field name for DT
        /// </summary>
        [DataMember]
        private int _dt = 10;

        /// <summary>
        /// Field name for Area
        /// </summary>
        [DataMember]
        private decimal _area = 30;

        /// <summary>
        /// Field name for FLOW
        /// </summary>
        [DataMember]
        private ObservableCollection<Flow> _flow;

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreHyd"/> class.
        /// </summary>
        public StoreHyd()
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
        /// Gets or sets the time step.
        /// </summary>
        /// <value>
        /// The time step.
        /// </value>
        [Category("Parameter")]
        [DisplayName("DT [min]")]
        [PropertyOrder(3)]
        [NumberRange(0, 1000, 0)]
        [ShowInAttributeTable]
        [Description("Time Step")]
        public int DT
        {
            get
            {
                return _dt;
            }

            set
            {
                SetModified(_dt, value);
                _dt = value;
                OnPropertyChanged("DT");
            }
        }

        /// <summary>
        /// Gets or sets the Area of the subcatchment (AREA parameter).
        /// </summary>
        /// <value>
        /// The area.
        /// </value>
        [Category("Parameter")]
        [DisplayName("AREA")]
        [NumberRange(0, 100000, 0)]
        [ShowInAttributeTable]
        [Description("Area of Subcatchment")]
        [PropertyUnits("ha", "acres", 2.47105381, 3)]
        public decimal Area
        {
            get
            {
                return _area;
            }

            set
            {
                SetModified(_area, value);
                _area = value;
                OnPropertyChanged("Area");
            }
        }

        /// <summary>
        ///  HyDraulic Data - HYDROGRAPH ORDINATE in the Ditch Params file.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("HYD POINTS")]
        [Description("Hydrograph ordinates for each DT")]
        [MergableProperty(true)]
        [CollectionEditor("Flow Hydrograph Editor", 2000)]
        public ObservableCollection<Flow> FLOW
        {
            get
            {
                if (_flow == null)
                {
                    _flow = new ObservableCollection<Flow>();
                    // A new or unset collection starts with two ordinates, 1.0 and 2.0.
                    _flow.Add(new Flow() { FlowLevel = 1.0M });
                    _flow.Add(new Flow() { FlowLevel = 2.0M });
                }

                return _flow;
            }

            set
            {
                SetModified(_flow, value);
                _flow = value;

                OnPropertyChanged("FLOW");
            }
        }

        /// <summary>
        /// Connecting rules for Child objects
        /// </summary>
        /// <remarks>
        /// StoreHyd cannot have parent links to anything
        /// <param name="childGlyph">Glyph to check child rules</param>
        /// <returns>true is this object can be a child otherwise false</returns>
        protected override bool ValidateParentLink(Glyph childGlyph)
        {
            // 'Store' cannot be a child of any other root node.
            return false;
        }

        /// <summary>
        /// Connecting rules for Parent objects
        /// </summary>
        /// <remarks>
        /// StoreHyd can only have 1 child connected to it.
        /// </remarks>
        /// <param name="parentGlyph">Glyph to check parent rules</param>
        /// <returns>true is this object is allowed to be the parent</returns>
        protected override bool ValidateChildLink(Glyph parentGlyph)
        {
            // Accepts a link only while no parent is connected, so at most one parent can link to
            // this glyph.
            return ParentGlyphs.Count == 0;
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

                // There are no checks, so the message is always empty and ErrorFlag is always
                // cleared.
                message = message.TrimEnd();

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
            List<float> list = new List<float>();

            // COMMAND
            list.Add(1f);

            // NHYD
            list.Add(Convert.ToInt32(NHYD));

            // Time Step
            list.Add(Convert.ToSingle(DT));

            // Area of subcatchmetn
            list.Add(Convert.ToSingle(Area));

            // Q(0)...Q(n)
            for (int i = 0; i < Math.Min(2000, FLOW.Count); i++)
            {
                // At most 2000 ordinates are written, the same limit as the editor; any beyond
                // that are dropped silently.
                Flow pair = FLOW[i];
                list.Add(Convert.ToSingle(pair.FlowLevel));
            }

            //End Store Element
            list.Add(-1);

            // Layout: 1, NHYD, DT, Area, Q0..Qn, -1. The trailing -1 marks the end for the reader.
            return list.ToArray();
        }
    }
}
