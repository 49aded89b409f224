using VALRENO;
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// Interaction logic for SWMMOptions.xaml
    /// </summary>
    public partial class SWMMOptions : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members 

        RelayCommand _selectInterfaceFile = null;
        RelayCommand _deleteInterfaceFile = null;

        #endregion

        #region Properties

        public VO3.BusinessObjects.SWMM.Options Options { get; set; }

        public InterfaceFile SelectedInterfaceFile { get; set; }

        #endregion

        #region Constructors

        public SWMMOptions(VO3.BusinessObjects.SWMM.Options swmmOptions)
        {
            this.Options = swmmOptions;

            // Clone the current options.
            this.Options.BeginEdit();

            // Need to make a copy of the initial InterfaceFiles.
            Type[] knownTypes;

            knownTypes = new Type[] { this.Options.InterfaceFiles.GetType(), typeof(InterfaceFile) };

            Options.InterfaceFiles = VALRENO.Functions.CompressedDeserialize<dynamic>(VALRENO.Functions.CompressedSerialize<dynamic>(this.Options.InterfaceFiles, knownTypes), knownTypes) as System.Collections.ObjectModel.ObservableCollection<InterfaceFile>;

            OriginalLinkOffsets = this.Options.LinkOffsets;

            this.DataContext = this;
            InitializeComponent();
        }

        public LinkOffsets OriginalLinkOffsets { get; set; }

        #endregion

        #region Events

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {

#if SWMM
            // Copy the current options back
            this.Options.EndEdit();

            if (OriginalLinkOffsets != this.Options.LinkOffsets)
            {
                double offsetFactor = this.Options.LinkOffsets == VO3.BusinessObjects.SWMM.LinkOffsets.Depth ? -1.0d : 1.0d;
                foreach (BusinessObjects.SWMM.Hydraulics.Links.Link link in Scenario.ActiveScenario.Glyphs.OfType<BusinessObjects.SWMM.Hydraulics.Links.Link>())
                {
                    double inletOffset = (double?)link.GetPropertyValue("InletOffset") ?? 0.0d;
                    double outletOffset = (double?)link.GetPropertyValue("OutletOffset") ?? 0.0d;

                    if (link.FromNode != null)
                    {
                        inletOffset += link.FromNode.InvertEl * offsetFactor;
                    }

                    if (link.ToNode != null)
                    {
                        outletOffset += link.ToNode.InvertEl * offsetFactor;
                    }

                    link.SetPropertyValue("InletOffset", inletOffset);
                    link.SetPropertyValue("OutletOffset", outletOffset);
                }
            }
#endif
            DialogResult = true;
        }

        private void ComboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as ComboBox).GetBindingExpression(Selector.SelectedItemProperty).UpdateSource();
        }

        #endregion


        #region Commands

        public ICommand SelectInterfaceFileCommand
        {
            get
            {
                if (_selectInterfaceFile == null)
                {
                    _selectInterfaceFile = new RelayCommand(
                        param => this.SelectInterfaceFileExecute(param)
                        , param => this.SelectedInterfaceFile != null
                        );
                }
                return _selectInterfaceFile;
            }
        }

        void SelectInterfaceFileExecute(Object param)
        {
            try
            {
                if (SelectedInterfaceFile != null)
                {
                    Microsoft.Win32.FileDialog fd;
                    if (SelectedInterfaceFile.FileOption != InterfaceFileOption.SAVE)
                    {
                        fd = new Microsoft.Win32.OpenFileDialog();
                    }
                    else
                    {
                        fd = new Microsoft.Win32.SaveFileDialog();
                    }
                    fd.Title = "Select an interface file";
                    fd.Filter = (param as InterfaceFile).FileFilter;

                    if (fd.ShowDialog().Value)
                    {
                        SelectedInterfaceFile.FileName = fd.FileName;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DeleteInterfaceFileCommand
        {
            get
            {
                if (_deleteInterfaceFile == null)
                {
                    _deleteInterfaceFile = new RelayCommand(
                        param => this.DeleteInterfaceFileExecute()
                        , param => this.SelectedInterfaceFile != null
                        );
                }
                return _deleteInterfaceFile;
            }
        }

        void DeleteInterfaceFileExecute()
        {
            try
            {
                Options.InterfaceFiles.Remove(SelectedInterfaceFile);

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        #region Methods


        void UpdateValues()
        {
            BusinessObjects.Settings.Singleton.Save();
        }

        private void SwmmOption_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Options.CancelEdit();
        }

        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
