/*
 * Offers the user a newer version that the caller passes in. The window's view model builds
 * display strings for the running and the offered versions. On request it fills a release-notes
 * text, chosen by comparing the running entry assembly's version with the offered one. The Now
 * handler opens the download link through the program registered for HTML files and otherwise
 * hands the link to the operating system; the Later handler just closes. When the Reminder flag
 * turns on, the offered version's numbers are written to reminder.xml in the config folder, and
 * the file is created if it does not exist.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using VALRENO;
using System.Reflection;
using VALRENO.Common;
using ThirdParty.Logger;
using System.Diagnostics;

namespace VO3.Windows
{
    public partial class VOUpgrade : Window
    {
        private VOUpgradeViewModel _viewModel;
        /// <summary>
        /// The version passed in is the newer version on offer. It is forwarded to the view model,
        /// which supplies the displayed data.
        /// </summary>
        public VOUpgrade(Version _version) : base()
        {
            this.InitializeComponent();
            // Bindings in the XAML resolve against this instance, so any bound text, the Reminder
            // flag and the MoreDetails command all act on it.
            this.DataContext = new VOUpgradeViewModel(_version);
            _viewModel = new VOUpgradeViewModel(_version);
        }

        /// <summary>
        /// Opens the download link in the program registered for HTML files when one can be found,
        /// otherwise through Process.Start alone, then closes the window.
        /// </summary>
        private void _btnNow_Click(object sender, RoutedEventArgs e)
        {
            // Reads the default value of the command registered for opening HTML files. The key is
            // opened read-only and may be missing, in which case Value stays null.
            RegistryKey myKey = Registry.ClassesRoot.OpenSubKey("htmlfile\\shell\\open\\command", false);
            string Value = myKey == null ? null : myKey.GetValue(null, null) as string;
            // When the registered command starts with a quoted executable path, path[1] is the
            // text between the first two quotes.
            string[] path = Value == null ? new string[0] : Value.Split('"');
            // Split returns a single element when there are no quotes, so an unquoted or missing
            // command falls through to the plain launch. Example: "X" -a splits into an empty
            // string, X, and " -a", so X is started.
            if (path.Length > 1)
            {
                // Starts the registered executable directly, with the download link as its
                // argument.
                Process.Start(path[1], VO3.Properties.Resources.VO3_DOWNLOADLINK);
            }
            else
            {
                // Passes the link to Process.Start by itself, leaving the operating system to
                // choose the program that opens it.
                Process.Start(VO3.Properties.Resources.VO3_DOWNLOADLINK);
            }
            // The window closes after either launch path. An exception from Process.Start is not
            // caught here, so it propagates before Close is reached.
            this.Close();
        }

        /// <summary>
        /// Closes without touching the reminder file, which is only written from the view model's
        /// Reminder setter.
        /// </summary>
        private void _btnLater_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }

    /// <summary>
    /// Holds what the upgrade window binds to: two display strings built from the offered and
    /// running versions, the offered Version itself for comparisons, a release-notes text filled on
    /// demand, and the Reminder flag that saves the reminder choice.
    /// </summary>
    public class VOUpgradeViewModel : ViewModelBase
    {
        public string _details;

        /// <summary>
        /// Change notification is raised only when the text actually changes, so repeated
        /// MoreDetails calls that pick the same notes do not refresh the view.
        /// </summary>
        public string Details
        {
            get
            {
                return _details;
            }
            set
            {
                if (this._details == value)
                {
                    return;
                }
                this._details = value;
                this.OnPropertyChanged("Details");
            }
        }

        /// <summary>
        /// Set once in the constructor as "VO" followed by the running entry assembly's version.
        /// Example: a version of 5.1.2003.0 gives VO5.1.2003.0.
        /// </summary>
        public string CurrentClientVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Same format as CurrentClientVersion, but built from the version passed to the
        /// constructor.
        /// </summary>
        public string AvailableVOVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as a Version so that OpenMoreDetails and ReminderLater can read its Major, Minor
        /// and Build numbers directly.
        /// </summary>
        public Version NewVersion
        {
            get;
            set;
        }

        #region Commands
        private RelayCommand _moreDetails;

        /// <summary>
        /// More Details Command
        /// </summary>
        public System.Windows.Input.ICommand MoreDetails
        {
            get
            {
                // Created on first access and cached, so every binding receives the same command
                // instance. The command parameter is ignored.
                if (_moreDetails == null)
                {
                    _moreDetails = new RelayCommand(param => this.OpenMoreDetails());
                }

                return _moreDetails;
            }
        }
        #endregion

        private bool _isChecked;
        /// <summary>
        /// Only a change to true triggers a write of reminder.xml. Setting it back to false updates
        /// the field but writes nothing.
        /// </summary>
        public bool Reminder
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Because an unchanged value is ignored, setting true twice in a row writes the
                // file only once.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    if (_isChecked)
                    {
                        ReminderLater();
                    }
                }
            }
        }

        /// <summary>
        /// Precondition: _version must not be null, because its ToString is called here before
        /// anything else.
        /// </summary>
        public VOUpgradeViewModel(Version _version)
            : base()
        {
            this.AvailableVOVersion = "VO" + _version.ToString();
            // The running version comes from the entry assembly, which is the executable that
            // started the process, not necessarily the assembly that holds this class.
            Version currentversion = Assembly.GetEntryAssembly().GetName().Version;
            this.CurrentClientVersion = "VO" + currentversion.ToString();
            this.NewVersion = _version;
        }

        /// <summary>
        /// Fills Details with release notes chosen by comparing the running and offered versions,
        /// with the tests checked in order. A running major below 5 gets the longest list. A major
        /// of exactly 5 with a lower minor than the offered one gets a shorter list. The same major
        /// and minor with a lower build gets only the newest entry. Any other combination,
        /// including a running version equal to or newer than the offered one, leaves Details as it
        /// was.
        /// </summary>
        public void OpenMoreDetails()
        {
            // Without an offered version there is nothing to compare against, so Details is left
            // untouched.
            if (this.NewVersion == null)
            {
                return;
            }
            // The version is read again rather than parsed back from CurrentClientVersion, which
            // holds only display text.
            Version currentversion = Assembly.GetEntryAssembly().GetName().Version;
            //if the current version is less than 5.
            if (currentversion.Major < 5)
            {
               // Example: a running version of 4.2 takes this branch whatever NewVersion is,
               // because only the running major is tested here.
               this.Details= "v5.0.2028" + Environment.NewLine +
                    "1.Deleted DataMember for availableproperties and coordinateunit fields." + Environment.NewLine +
                    "v5.0.2027" + Environment.NewLine +
                    "1.Add code to handle NodeLocked License." + Environment.NewLine +
                    "v5.0.2026" + Environment.NewLine +
                    "1.When user tries to call paste command on parameter table, Added condition to check StandHyd Parameter LgiType doesn't accepts other values than defined in Enum." + Environment.NewLine +
                    "v5.0.2025" + Environment.NewLine +
                    "1.Add version number to output file so the review agency knows it's using the latest version. This is a request from Northfield Consulting." + Environment.NewLine +
                    "v5.0.2024" + Environment.NewLine +
                    "1.Remove the two length check for continuous route channel" + Environment.NewLine +
                    "2.Revise how continous route channel parameters are transfered to engine to exclude the second length." + Environment.NewLine +
                    "v5.0.2023" + Environment.NewLine +
                    "1.Change the engine for RouteChannel to avoid throw not converge warning for very small outflow.This is for Sam Rivers from Delta Partners." + Environment.NewLine +
                    "2.Add natural sort to add to model window in Climate Library.This is for Lee Hart from Omega Design." + Environment.NewLine +
                    "v5.0.2022" + Environment.NewLine +
                    "1.Fix the bug where some of the parameters is not carried over from single-event model to continuous model.This is reported by Kim Lane from Riverbend Authority. " + Environment.NewLine +
                    "v5.0.2021" + Environment.NewLine +
                    "1. Update the continuous model engine dll to propertyl run models covering long time period (51 years hourly run). The dll is based on the latest wetland branch but still using the old APIs." + Environment.NewLine +
                    "v5.0.2020" + Environment.NewLine +
                    "1. Change the floating point comilation setting of single-event engine to avoid NaN in detailed output file." + Environment.NewLine +
                    "v5.0.2019" + Environment.NewLine +
                    "1. Change how the RouteReservoir rating curve is ordered to avoid misleading. This is for Max Grey from Harbor Consulting. " + Environment.NewLine +
                    "2. Add one more check to the rating curve to make sure the discharge is correct." + Environment.NewLine +
                    "v5.0.2018" + Environment.NewLine +
                    "1. Add support to IDF equation of i = A * t ^ B where t is in hour." + Environment.NewLine +
                    "2. Update the single-event engine to fix the bug in RoutePipe.The two length change for RouteChannel impace the result of RoutePipe. This is fixed by add a parameter to function CMPTT.This is identified by Bluecrest Design." + Environment.NewLine +
                    "v5.0.2017" + Environment.NewLine +
                    "1. Add the Mass Curve of Lakeview Municipality to DesignStrom AES. This is for Summit Technical Ltd." + Environment.NewLine +
                    "2. Change the new AES storm window to add Mass Curve preview." + Environment.NewLine +
                    "v5.0.2016" + Environment.NewLine +
                    "1. Add the customer time step to Mass Storm and enable edition in Climate Library and Storm Viewer." + Environment.NewLine +
                    "2. Enable the Modify Storm in Storm Viewer. " + Environment.NewLine +
                    "3. Assign the customer time step to Mass Storm when importing from VO2 project." + Environment.NewLine +
                    "v5.0.2015" + Environment.NewLine +
                    "1. Fix the bug which would cause messy time step in the single-event engine.The SDT in single-event engine may be override by readhyd and custom rainfall data. So the rainfall data must be read for each hydrograph before running the command to reset the SDT. This bug was reported by Alex Moore from Harbor Consulting." + Environment.NewLine +
                    "2. fix the non-working file path for readhyd and readstorm when importing a VO2 project. It will search in the project folder where the VO2 project is located.If the same file name is found, it will be assigned to readhyd and read storm." + Environment.NewLine +
                    "v5.0.2014" + Environment.NewLine +
                    "1. Add customised the NTP server for Ridgeway Group." + Environment.NewLine +
                    "v5.0.2013" + Environment.NewLine +
                    "1. Improve Climate Library to avoid freezing the system. It may caused by the storm library created by previous version.In this version, it will try to delete all database files and create the default database." + Environment.NewLine +
                    "2. Fix the bug in A, B, C fitting. " + Environment.NewLine +
                    "3. Maintain Chicago storm parameters when it's added to the model. These parameters will be shown in detail output. " + Environment.NewLine +
                    "v5.0.2012" + Environment.NewLine +
                    "Fix the bug in License Manager message.When all licenses are checked out, the message is shown as expired.It should be All in use.This was reported by Hillcrest Township (Jordan)." + Environment.NewLine +
                    "v5.0.2011" + Environment.NewLine +
                    "Fix two bugs reported by Cedar Works." + Environment.NewLine +
                    "1. The read storm description is not showing in detail output." + Environment.NewLine +
                    "2. The simulation number is all 0 in detail output. The simulation run name was add." + Environment.NewLine +
                    "v5.0.2010 is just for internal use." + Environment.NewLine +
                    "v5.0.2009" + Environment.NewLine +
                    "1. Fix bug in Resource Library to correctly import and export time series data.This prepares for the standard climate data." + Environment.NewLine +
                    "2. Allow to add the cloud licence file in the License Manager.There is no need to manually copy the license file to the installation folder. The demo license file is not longer supported.The hardware id tab is also removed. " + Environment.NewLine +
                    "v5.0.2008" + Environment.NewLine +
                    "1. New cloud-based licensing system." + Environment.NewLine +
                    "v5.0.2007" + Environment.NewLine +
                    "1. Fix the time step of ChannelRouting when the time stpe is larger than 60min. " + Environment.NewLine +
                    "2. Unify the software name as Visual OTTHYMO instead of VH Suite. " + Environment.NewLine +
                    "3. Restore the original NasHyd. Don't change the time step. " + Environment.NewLine +
                    "v5.0.2006" + Environment.NewLine +
                    "1. Add second length for RouteChannel" + Environment.NewLine +
                    "2. Improve the cross-section editor for RouteChannel" + Environment.NewLine +
                    "3. Add multiple storm files" + Environment.NewLine +
                    "1. Fix the bug where the total precipitation of MASS storm is not copied when added to the project." + Environment.NewLine +
                    "1. Fix the bug where the cutomized property editor doesn't work." + Environment.NewLine +
                    "2. Add function to create Chicago design storm based on IDF group." + Environment.NewLine +
                    "1. Beta version integrated all bug fixes from VO4." + Environment.NewLine +
                    "2. Fix the bug where the read design storm data can't be saved to Resource Library" + Environment.NewLine +
                    "3. Enable the paste function for duration-rainfall intensity for IDF" + Environment.NewLine +
                    "4. Rename VO3.exe to VO.exe and make necessary changes to use the assembly." + Environment.NewLine +
                    "5. Update the help system" + Environment.NewLine +
                    "Beta version with continuous functions to be sent to few clents.The RouteWetland command is removed temporarily." + Environment.NewLine +
                    "VO5 DEMO without continuous functions.It's essensically the 4.0.2010. Mainly for VO 2.3/2.4/3.0 users." + Environment.NewLine +
                    "VO 5.1.2000" + Environment.NewLine +
                    "1. Added wetland command to continuous model." + Environment.NewLine +
                    "2.Added scenario comparison button to compare different scenarios." + Environment.NewLine +
                    "3.Added wetland water balance results." + Environment.NewLine +
                    "4. Added Nodelock License." + Environment.NewLine +
                    "5. Resolved bugs for copy paste commands from one scenario to another." + Environment.NewLine +
                    "VO 5.1.2001" + Environment.NewLine +
                    "1. Check for previous stormlibrary file if installing VO5 for firsttime" + Environment.NewLine +
                    "2. Bug fix for timestep change when user drag drop raindata from climate libraray to project manager." + Environment.NewLine +
                    "3. Consider enddatetime while running DRMT Single. Bug fix for missing last row data after generating DRMT for catchments." + Environment.NewLine +
                    "4. Fix for Unable to see monitoredstorm data when duplication of Raingroup or storm" + Environment.NewLine +
                    "5. Remember last selected Hyterograph data in plotcalibration window." + Environment.NewLine +
                    "VO 5.1.2002" + Environment.NewLine +
                    "1. Removed DataMember for a field so user can save changes made in PlotCalibration" + Environment.NewLine +
                    "VO 5.1.2003" + Environment.NewLine +
                    "1. Include changes in RouteChannel.";
                // Returning keeps a later branch from replacing this text.
                return;
            }

            // Example: running 5.0.x against an offered 5.1.y matches here, and the build is never
            // looked at. The offered major is not checked either, so running 5.0 against an
            // offered 6.1 also lands here.
            if (currentversion.Major == 5 && currentversion.Minor < this.NewVersion.Minor)
            {
                this.Details = "VO 5.0" + Environment.NewLine +
                    "1. Code to handle NodeLocked License." + Environment.NewLine +
                    "2.Version number to output file so the review agency knows it's using the latest version" + Environment.NewLine + 
                    "VO 5.1.2000" + Environment.NewLine +
                    "1. Added wetland command to continuous model."+ Environment.NewLine +
                    "2.Added scenario comparison button to compare different scenarios."+ Environment.NewLine +
                    "3.Added wetland water balance results."+ Environment.NewLine +
                    "4. Added Nodelock License."+ Environment.NewLine +
                    "5. Resolved bugs for copy paste commands from one scenario to another." + Environment.NewLine +
                    "VO 5.1.2001" + Environment.NewLine + 
                    "1. Check for previous stormlibrary file if installing VO5 for firsttime" + Environment.NewLine + 
                    "2. Bug fix for timestep change when user drag drop raindata from climate libraray to project manager." + Environment.NewLine + 
                    "3. Consider enddatetime while running DRMT Single. Bug fix for missing last row data after generating DRMT for catchments." + Environment.NewLine + 
                    "4. Fix for Unable to see monitoredstorm data when duplication of Raingroup or storm" + Environment.NewLine + 
                    "5. Remember last selected Hyterograph data in plotcalibration window." + Environment.NewLine + 
                    "VO 5.1.2002" + Environment.NewLine + 
                    "1. Removed DataMember for a field so user can save changes made in PlotCalibration" + Environment.NewLine + 
                    "VO 5.1.2003" + Environment.NewLine + 
                    "1. Include changes in RouteChannel.";
                return;
            }

            // Example: running 5.1.2001 against an offered 5.1.2003 reaches this test, because the
            // minors are equal and the previous test failed, and it matches on the lower build.
            if (currentversion.Major == this.NewVersion.Major && currentversion.Minor == this.NewVersion.Minor && currentversion.Build < this.NewVersion.Build)
            {
                // Only the newest entry is shown, because the running version already shares the
                // offered version's major and minor.
                this.Details = "VO 5.1.2003" + Environment.NewLine +
                    "1. Include changes in RouteChannel.";
                return;
            }
        }

        /// <summary>
        /// Saves the reminder choice, together with the offered version's major, minor and build
        /// numbers, in reminder.xml under the config folder. Any failure while loading, parsing or
        /// writing is caught and only logged, so the caller gets no signal that the file was not
        /// written.
        /// </summary>
        public void ReminderLater()
        {
            try
            {
                // The file name is appended directly, so the string from GetConfigFolder must
                // already end with a path separator for the file to land inside that folder.
                String filename = VALRENO.Functions.GetConfigFolder() + "reminder.xml";
                // An existing file is edited in place. Only the VO/Reminder, VO/Major, VO/Minor
                // and VO/Build elements already present are updated, and missing ones are not
                // added.
                if (File.Exists(filename))
                {
                    XmlDocument doc = new XmlDocument();
                    //Load the VO configuration into the XmlDocument Object
                    doc.Load(filename);
                    //Load the node that controls if the user wants to "Reminder"
                    XmlNode node = doc.SelectSingleNode("VO/Reminder");
                    if (node != null)
                    {
                        // Reminder is true whenever this runs from the setter, so the stored text
                        // is the Boolean's string form, True.
                        node.InnerText = this.Reminder.ToString();
                    }
                    //Load the MajorVersion of the node that the user is being reminded of
                    XmlNode majorNode = doc.SelectSingleNode("VO/Major");
                    if (majorNode != null)
                    {
                        // NewVersion must be non-null here. A null throws, the exception is
                        // logged, and the file is not saved, because Save is never reached.
                        majorNode.InnerText = this.NewVersion.Major.ToString();
                    }
                    //Load the MinorVersion of the node that the user is being reminded of
                    XmlNode minorNode = doc.SelectSingleNode("VO/Minor");
                    if (minorNode != null)
                    {
                        minorNode.InnerText = this.NewVersion.Minor.ToString();
                    }
                    //Load the Build of the node that the user is being reminded of
                    XmlNode buildNode = doc.SelectSingleNode("VO/Build");
                    if (buildNode != null)
                    {
                        // Build is -1 when the Version was created with only a major and a minor,
                        // and that value would be stored as it is.
                        buildNode.InnerText = this.NewVersion.Build.ToString();
                    }
                    //Save the XmlDocument Object
                    doc.Save(filename);
                }
                else
                {
                    //Write the XML header of the file VO
                    XmlTextWriter textWriter = new XmlTextWriter(filename, null);
                    //The rest of the code is to write the file if it does not exist
                    textWriter.WriteStartDocument();
                    // A new file gets a VO root with the four child elements that the update
                    // branch looks for, so a later call can find and update each one.
                    textWriter.WriteStartElement("VO");

                    // The empty namespace keeps the element out of any namespace, so the
                    // unprefixed XPath lookups in the update branch can match it.
                    textWriter.WriteStartElement("Reminder", "");
                    textWriter.WriteString(this.Reminder.ToString());
                    textWriter.WriteEndElement();

                    textWriter.WriteStartElement("Major", "");
                    textWriter.WriteString(this.NewVersion.Major.ToString());
                    textWriter.WriteEndElement();

                    textWriter.WriteStartElement("Minor", "");
                    textWriter.WriteString(this.NewVersion.Minor.ToString());
                    textWriter.WriteEndElement();

                    textWriter.WriteStartElement("Build", "");
                    textWriter.WriteString(this.NewVersion.Build.ToString());
                    textWriter.WriteEndElement();

                    textWriter.WriteEndDocument();
                    // Closing flushes the writer and releases the file, so a later call can load
                    // it.
                    textWriter.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }
    }
}
