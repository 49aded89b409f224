/*
 * Models a cross-section as station/elevation points plus roughness, bank-station and modifier
 * values, all shown in a property grid under ordered categories. PopulateProperties fills the
 * object from tokenised records, where the type argument picks the layout: "NC" gives roughness,
 * "X1" gives the name, bank stations and modifiers, and "GR" gives the ground points. GetOrCreate
 * finds a transect in a scenario by name, or adds a new one, so that records about the same
 * transect can be applied to one object. Each setter reports the old and new value to SetModified
 * before it stores the value.
 */
using VALRENO;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects;
using VO3.BusinessObjects.CustomEditors;

namespace VO3.BusinessObjects.SWMM.Hydraulics
{
    [DataContract]
    [CategoryOrder("General", 1)]
    [CategoryOrder("Parameter", 2)]
    [CategoryOrder("Roughness", 3)]
    [CategoryOrder("Bank Stations", 4)]
    [CategoryOrder("Modifiers", 5)]
    [CategoryOrder("Misc", 6)]
    public class Transect : BaseDataObject
    {
        public Transect()
        {
        }

        public override string ToString()
        {
            // Returns Name, so lists and pickers show the transect's name.
            return Name;
        }

        [DataMember]
        private ObservableCollection<TransectDataEntry> _dataCollection;


        [Category("Parameter"), DisplayName("Station/Elevation Data Grid"), PropertyOrder(3)]
        [CollectionEditor("Transect Viewer", DisplayChart=true, ChartTitle="Transect", ChartXAxis="Station", ChartYAxis="Elevation", SortedColumnName="")]
        public ObservableCollection<TransectDataEntry> DataCollection
        {
            get
            {
                // The list is created the first time it is read, so repeated "GR" records always
                // have a list to append to.
                if (_dataCollection == null) { _dataCollection = new ObservableCollection<TransectDataEntry>(); }
                return _dataCollection;
            }
            set
            {
                SetModified(this, "DataCollection", _dataCollection, value);
                _dataCollection = value;
                OnPropertyChanged("DataCollection");
            }
        }

        [DataMember]
        private double _leftBank = 0.05;

        [Category("Roughness"), DisplayName("Left Bank"), PropertyOrder(1)]
        public double LeftBank
        {
            get { return _leftBank; }

            set
            {
                // Every setter in this class follows the same order: SetModified with the current
                // value, then the store, then the change notice.
                SetModified(this, "LeftBank", _leftBank, value);
                _leftBank = value;
                OnPropertyChanged("LeftBank");
            }
        }

        [DataMember]
        private double _rightBank = 0.05;

        [Category("Roughness"), DisplayName("Right Bank"), PropertyOrder(2)]
        public double RightBank
        {
            get { return _rightBank; }

            set
            {
                SetModified(this, "RightBank", _rightBank, value);
                _rightBank = value;
                OnPropertyChanged("RightBank");
            }
        }

        [DataMember]
        private double _channel = 0.035;

        [Category("Roughness"), DisplayName("Channel"), PropertyOrder(3)]
        public double Channel
        {
            get { return _channel; }

            set
            {
                SetModified(this, "Channel", _channel, value);
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        [DataMember]
        private double _left;

        [Category("Bank Stations"), DisplayName("Left"), PropertyOrder(1)]
        public double Left
        {
            get { return _left; }

            set
            {
                SetModified(this, "Left", _left, value);
                _left = value;
                OnPropertyChanged("Left");
            }
        }

        [DataMember]
        private double _right;

        [Category("Bank Stations"), DisplayName("Right"), PropertyOrder(2)]
        public double Right
        {
            get { return _right; }

            set
            {
                SetModified(this, "Right", _right, value);
                _right = value;
                OnPropertyChanged("Right");
            }
        }

        [DataMember]
        private double _stations;

        [Category("Modifiers"), DisplayName("Stations"), PropertyOrder(1)]
        public double Stations
        {
            get { return _stations; }

            set
            {
                SetModified(this, "Stations", _stations, value);
                _stations = value;
                OnPropertyChanged("Stations");
            }
        }

        [DataMember]
        private double _elevations;

        [Category("Modifiers"), DisplayName("Elevations"), PropertyOrder(2)]
        public double Elevations
        {
            get { return _elevations; }

            set
            {
                SetModified(this, "Elevations", _elevations, value);
                _elevations = value;
                OnPropertyChanged("Elevations");
            }
        }

        [DataMember]
        private double _meander;

        [Category("Modifiers"), DisplayName("Meander"), PropertyOrder(3)]
        public double Meander
        {
            get { return _meander; }

            set
            {
                SetModified(this, "Meander", _meander, value);
                _meander = value;
                OnPropertyChanged("Meander");
            }
        }

        public void PopulateProperties(string[] parameters, string type)
        {
            // Index 0 is skipped, so each layout reads its values starting at index 1.
            int i = 1;
            try
            {
                switch (type)
                {
                    // Reads three values: left bank at index 1, right bank at index 2, channel at
                    // index 3.
                    case "NC":
                        LeftBank = Convert.ToDouble(parameters[i++]);
                        RightBank = Convert.ToDouble(parameters[i++]);
                        Channel = Convert.ToDouble(parameters[i++]);
                        break;
                    // Reads the name from index 1, then number values from indices 2, 3, 4, 7, 8
                    // and 9. Stations is assigned from both index 2 and index 8.
                    case "X1":
                        Name = parameters[i++];
                        Stations = Convert.ToDouble(parameters[i++]);
                        Left = Convert.ToDouble(parameters[i++]);
                        Right = Convert.ToDouble(parameters[i++]);
                        // Indices 5 and 6 are stepped over without being read.
                        i++;
                        i++;
                        Meander = Convert.ToDouble(parameters[i++]);
                        Stations = Convert.ToDouble(parameters[i++]);
                        Elevations = Convert.ToDouble(parameters[i++]);
                        break;
                    case "GR":
                        // Tokens are read in pairs from index 1, and a leftover odd token is
                        // ignored. For example, ["GR","10","0","8","5"] adds (Elevation 10,
                        // Station 0) and (Elevation 8, Station 5).
                        for (int j = 1; j < parameters.Length - 1; j += 2)
                        {
                            // The first value of each pair is the elevation and the second is the
                            // station. Points are appended, so several "GR" records add to the
                            // same list.
                            DataCollection.Add(new TransectDataEntry() { Elevation = Convert.ToDouble(parameters[j]), Station = Convert.ToDouble(parameters[j + 1]) });
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Too few tokens or a bad number ends parsing. Properties set before the failure
                // keep their new values, and the error is only logged.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Returns the first transect in scenario.Transects whose Name exactly matches the given
        /// name. When none matches, it creates a transect with that name and adds it to the list.
        /// </summary>
        public static Transect GetOrCreate(string name, ScenarioSWMM scenario)
        {
            Transect transect = null;
            try
            {
                // When more than one transect has the same name, only the first one found is
                // returned.
                transect = scenario.Transects.Where(item => item.Name == name).FirstOrDefault();
                if (transect == null)
                {
                    // The new transect is added to the scenario right away, so a later call with
                    // the same name returns this same object.
                    transect = new Transect() { Name = name };
                    scenario.Transects.Add(transect);
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            // Returns null when the lookup itself throws, for example when scenario is null.
            return transect;
        }
    }
}
