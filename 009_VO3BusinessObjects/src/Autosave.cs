/*
 * Keeps an autosave copy of the current Project and restores it on request. The Singleton getter
 * builds the only instance and wires a DispatcherTimer to the Settings.Singleton autosave interval
 * and switch through one-way bindings. Binding changes fire static callbacks that reconfigure the
 * timer. Each tick hands Save back to the dispatcher from a short-lived thread. Save rotates the
 * previous autosave into a backup file. Load offers recovery from the main file, then the backup,
 * and calls Clear to delete both when nothing is recovered.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Threading;

namespace VO3.BusinessObjects
{
    public class Autosave : DependencyObject
    {
        /// <summary>
        /// Tick interval is in minutes; the timer raises Tick on the dispatcher of the thread that
        /// created it.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        private static Autosave _singleton;
        private string _autosaveFile;
        private string _autosaveBackupFile;
        /// <summary>
        /// Kept in a field so the handler subscribed to the timer can be referred to later.
        /// </summary>
        private EventHandler _timerTickEventHandler;
        /// <summary>
        /// The last helper thread started by Tick; checked so that only one save is pending at a
        /// time.
        /// </summary>
        private Thread _thread;

        /// <summary>
        /// Both paths are fixed when the instance is built; the argument selects the backup path.
        /// </summary>
        private Autosave() {
            _autosaveFile = VALRENO.Functions.GetAutoSave(false);
            _autosaveBackupFile = VALRENO.Functions.GetAutoSave(true);
        }

        public static Autosave Singleton
        {
            get
            {
                // Created lazily on first access, and CreateTimer runs only for that first
                // instance, so the bindings and Tick handler are attached once.
                if (_singleton == null) {
                    _singleton = new Autosave();
                    _singleton.CreateTimer();
                }
                return _singleton;
            }
        }

        public Project Project { get; set; }

        public bool TimerEnabled
        {
            get { return (bool)GetValue(TimerEnabledProperty); }
            set { SetValue(TimerEnabledProperty, value); }
        }
        /// <summary>
        /// Bound to Settings.Singleton.AutosaveEnabled in CreateTimer; each change runs
        /// TimerEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty TimerEnabledProperty =
            DependencyProperty.Register("TimerEnabled", typeof(bool), typeof(Autosave), new PropertyMetadata(TimerEnabledChanged));

        public int TimerInterval
        {
            get { return (int)GetValue(TimerIntervalProperty); }
            set { SetValue(TimerIntervalProperty, value); }
        }
        public static readonly DependencyProperty TimerIntervalProperty =
            DependencyProperty.Register("TimerInterval", typeof(int), typeof(Autosave), new PropertyMetadata(TimerIntervalChanged));

        /// <summary>
        /// Ignores the event arguments and rereads the interval from Settings, converting the value
        /// as minutes.
        /// </summary>
        private static void TimerIntervalChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            Singleton._timer.Interval = TimeSpan.FromMinutes(Settings.Singleton.AutosaveInterval);
        }
        private static void TimerEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            Singleton._timer.IsEnabled = Settings.Singleton.AutosaveEnabled;
        }

        /// <summary>
        /// The bindings must exist before the timer is configured, because the two reads below take
        /// their values from the bound properties.
        /// </summary>
        private void CreateTimer()
        {
            var binding = new Binding();
            binding.Source = Settings.Singleton;
            binding.Path = new PropertyPath("AutosaveInterval");
            binding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(this, TimerIntervalProperty, binding);

            binding = new Binding();
            binding.Source = Settings.Singleton;
            binding.Path = new PropertyPath("AutosaveEnabled");
            binding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(this, TimerEnabledProperty, binding);

            // For example, an AutosaveInterval of 5 gives a tick every five minutes.
            _timer.Interval = TimeSpan.FromMinutes(TimerInterval);
            _timerTickEventHandler = Tick;
            _timer.Tick += _timerTickEventHandler;
            _timer.IsEnabled = TimerEnabled;
        }

        private void Tick(object sender, EventArgs args)
        {
            // A tick that arrives while the previous helper thread is still alive is skipped.
            if (_thread == null || !_thread.IsAlive) {
                _thread = new Thread(unused =>
                {
                    // Dispatcher.Invoke blocks until Save has run, so the helper thread stays
                    // alive for the whole save at Background priority.
                    Dispatcher.Invoke(DispatcherPriority.Background, new EventHandler((invokeSender, invokeArgs) => Save()), new object[] { sender, args }, null);
                }) {
                    Priority = ThreadPriority.BelowNormal
                };
                _thread.Start();
            }
        }

        /// <summary>
        /// Pushes the current Settings values onto the timer directly, without going through the
        /// bindings.
        /// </summary>
        public void ApplySettings()
        {
            Singleton._timer.Interval = TimeSpan.FromMinutes(Settings.Singleton.AutosaveInterval);
            Singleton._timer.IsEnabled = Settings.Singleton.AutosaveEnabled;
        }

        /// <summary>
        /// Does nothing without a Project; any failure is logged at debug level and swallowed, so a
        /// failed autosave never reaches the caller.
        /// </summary>
        public void Save()
        {
            try
            {
                if (Project != null)
                {
                    // The existing autosave is copied over the backup first, so the backup always
                    // holds the save before the one being written.
                    if (File.Exists(_autosaveFile)) {
                        File.Copy(_autosaveFile, _autosaveBackupFile, true);
                    }
                    Project.AutoSave(_autosaveFile);
                }
            }
            catch (Exception error)
            {
                ThirdParty.Logger.Logger.Log.Debug(error);
            }
        }

        public Project Load()
        {
            Project project = null;
            if (File.Exists(_autosaveFile))
            {
                // The user is asked only when an autosave file exists; answering No leaves project
                // null, and the files are cleared below.
                if (MessageBox.Show(Properties.Resources.VO3_Q_RECOVERY, Properties.Resources.VO3_RECOVERY, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        project = Project.Open(_autosaveFile, true, false);
                        // The backup is tried only when opening the main file returns null; an
                        // exception skips it and goes to the log.
                        if (project == null && File.Exists(_autosaveBackupFile)) {
                            project = Project.Open(_autosaveBackupFile, true, false);
                        }
                        if (project == null) {
                            MessageBox.Show(Properties.Resources.VO3_E_RECOVERY, Properties.Resources.VO3_RECOVERY, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    catch (Exception error)
                    {
                        ThirdParty.Logger.Logger.Log.Debug(error);
                    }
                }
                // Declining, failing to open either file, or an exception all lead to both
                // autosave files being deleted.
                if (project == null) {
                    Clear();
                }
            }
            return project;
        }

        public void Clear()
        {
            try
            {
                // The backup is deleted only when the main file exists; File.Delete does not throw
                // for a missing backup.
                if (File.Exists(_autosaveFile))
                {
                    File.Delete(_autosaveFile);
                    File.Delete(_autosaveBackupFile);
                }
            }
            catch (Exception error)
            {
                ThirdParty.Logger.Logger.Log.Debug(error);
            }
        }
    }
}
