/*
 * Builds a fixed set of WPF context menus, one per kind of storm-library tree item, and hands out
 * the matching one when a binding converts an item. The constructor creates every menu once and
 * then appends Export and Remove entries to most of them, so the same menu instance is returned
 * for every item of that kind. Each menu entry's command calls a small handler that passes an
 * operation code to Execute, which raises OnLibraryOperationExecuted. The listener receives only
 * the operation and, for the existing-group entries, the chosen RainGroup. Setting Scenario and
 * refreshing the rain-group list change the shared menus in place, so every item of that kind sees
 * the change.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Globalization;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using StormLibrary.BusinessObjects;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;

namespace StormLibrary.BusinessObjects
{
	/// <summary>
	/// The attribute names StormLibraryItem as the source type, but Convert casts to
	/// StormLibraryBase, and any value that cast rejects yields no menu.
	/// </summary>
	[ValueConversion(typeof(StormLibraryItem), typeof(System.Windows.Controls.ContextMenu))]
	public class StormLibraryContextMenuConverter : IValueConverter
	{
		/// <summary>
		/// Read by updateExistingRainGroupsMenu, which lists this project's RainGroups; while it is
		/// null that refresh does nothing.
		/// </summary>
		private Project _project;
		/// <summary>
		/// Compared with null in the Scenario setter to decide whether the rain-gauge menu gets its
		/// scenario entry.
		/// </summary>
		private Scenario _scenario;
		/// <summary>
		/// All menus are built here, before any binding calls Convert, so Convert can return them
		/// without null checks.
		/// </summary>
		public StormLibraryContextMenuConverter()
		{
			// Entries appear in the order added, and the Separator objects split them into visual
			// sections; Export and Remove are appended later by AddEditMenus.
			GroupContextMenu = new ContextMenu();
			// Each DelegateCommand is built from an action only, with no can-execute predicate, so
			// Prism treats the entry as always enabled.
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New SubGroup", Command = new DelegateCommand(OnAddSubGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/subgroup.png")) } });
			GroupContextMenu.Items.Add(new Separator());
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Rain Gauge", Command = new DelegateCommand(OnAddRainGauge), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/raingauge.png")) } });
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Flow Gauge", Command = new DelegateCommand(OnAddFlowGauge), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/temperaturegauge.png")) } });
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Temperature Gauge", Command = new DelegateCommand(OnAddTemperatureGauge), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/temperaturegauge.png")) } });
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Evaporation Gauge", Command = new DelegateCommand(OnAddEvaporationGauge), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/evaporationgauge.png")) } });	
			GroupContextMenu.Items.Add(new Separator());
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New IDF", Command = new DelegateCommand(OnAddIDF), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/idf16.png")) } });
			GroupContextMenu.Items.Add(new Separator());
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Design Storm - Manual Input", Command = new DelegateCommand(OnAddDesignStormManualInput), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/manualdesign16.png")) } });
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Design Storm - From Single Storm File", Command = new DelegateCommand(OnReadDesignStormFromSingleFile), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/readstorm16.png")) } });
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Design Storm - From Multiple Storm Files", Command = new DelegateCommand(OnReadDesignStormFromMultipleFiles), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/readstorm16.png")) } });
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New Chicago", Command = new DelegateCommand(OnAddChicagoInGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/chicago16.png")) } });
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add New MASS Design Storm from Mass Curve file", Command = new DelegateCommand(OnAddMASSDesignStormFromFile), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/mass16.png")) } });

			GroupContextMenu.Items.Add(new Separator());
			// This entry raises AddtoModelAutomatically, and the listener does the work; per its
			// tooltip it creates rain groups and runs named after the design storms.
			GroupContextMenu.Items.Add(new MenuItem() { Header = "Add All Design Storms to Project", ToolTip = "New rain groups and simulation runs will be created with the name of the design storms.", Command = new DelegateCommand(OnAddtoModelAutomatically), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });


			// The "Add to Current Scenario" entry is not created here; the Scenario setter appends
			// it later, after Export and Remove.
			RainGaugeContextMenu = new ContextMenu();
			RainGaugeContextMenu.Items.Add(new MenuItem() { Header = "Add New IDF Group...", Command = new DelegateCommand(OnAddIDF), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/idf16.png")) } });
			RainGaugeContextMenu.Items.Add(new Separator());
			RainGaugeContextMenu.Items.Add(new MenuItem() { Header = "Add New Measured Storm - From RainFall File", Command = new DelegateCommand(OnAddMoniteredStormFromDataCurrent), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/monitoredstorm16.png")) } });

			// The flow and temperature menus use the same icon resource; only the command differs.
			FlowGaugeContextMenu = new ContextMenu();
			FlowGaugeContextMenu.Items.Add(new MenuItem() { Header = "Add New Flow From File...", Command = new DelegateCommand(OnAddMonitoredFlowFromFile), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/monitoredtemperature.png")) } });
		
			TemperatureGaugeContextMenu = new ContextMenu();
			TemperatureGaugeContextMenu.Items.Add(new MenuItem() { Header = "Add New Measured Temperature From File...", Command = new DelegateCommand(OnAddMonitoredTemperatureFromFile), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/monitoredtemperature.png")) } });

			EvaporationGaugeContextMenu = new ContextMenu();
			EvaporationGaugeContextMenu.Items.Add(new MenuItem() { Header = "Add New Measured Evaporation From File...", Command = new DelegateCommand(OnAddMonitoredEvaporationFromFile), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/monitoredgroundwater.png")) } });
			GroundwaterGaugeContextMenu = new ContextMenu();
			GroundwaterGaugeContextMenu.Items.Add(new MenuItem() { Header = "Add Groundwater Elevation From File...", Command = new DelegateCommand(OnAddMonitoredGroundwaterFromFile), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/monitoredgroundwater.png")) } });

			// Commands on this menu act on a whole IDF group, as opposed to the single-curve menu
			// below.
			IDFGroupContextMenu = new ContextMenu();
			IDFGroupContextMenu.Items.Add(new MenuItem() { Header = "Add New IDF Curve", Command = new DelegateCommand(OnAddIDFCurve), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/idfcurve16.png")) } });
			IDFGroupContextMenu.Items.Add(new Separator());
			// OnAddChichagoFromIDF raises AddChicagoFromIDF; the handler name and the operation
			// name are spelled differently.
			IDFGroupContextMenu.Items.Add(new MenuItem() { Header = "Create Chicago Design Storms", ToolTip = "Creat Chicago design storm for each IDF curve in the group. These design storms would have same peak ratio and time step.", Command = new DelegateCommand(OnAddChichagoFromIDF), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/chicago16.png")) } });
			IDFGroupContextMenu.Items.Add(new MenuItem() { Header = "Create SCS Type II Design Storms", ToolTip = "Create SCS Type II design storm for each IDF curve in the group. The total rainfall volume will be determined by the IDF curve and given duration, which is limit to 6hr, 12hr and 24hr. ", Command = new DelegateCommand(OnAddSCSFromIDF), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/scs.png")) } });
			IDFGroupContextMenu.Items.Add(new MenuItem() { Header = "Create AES Design Storms", ToolTip = "Create AES design storm for each IDF curve in the group. The total rainfall volume will be determined by the IDF curve and given duration, which is limit to 1hr.", Command = new DelegateCommand(OnAddAESFromIDF), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/aes.png")) } });
		

			// This menu is not passed to AddEditMenus, so its only entry is this Remove and it has
			// no Export.
			IDFCurveContextMenu = new ContextMenu();
			IDFCurveContextMenu.Items.Add(new MenuItem() { Header = "Remove", Command = new DelegateCommand(OnRemove), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/remove.png")) } });

			// Before any rain-group refresh the items are: Add to model, Separator, Duplicate,
			// then Separator, Export and Remove from AddEditMenus. updateExistingRainGroupsMenu
			// depends on index 1 being the Separator here.
			DesignStormContextMenu = new ContextMenu();
			DesignStormContextMenu.Items.Add(new MenuItem() { Header = "Add to model...", Command = new DelegateCommand(OnAdd2RainGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });
			DesignStormContextMenu.Items.Add(new Separator());
			// Duplicate on this menu and on the water-quality menu both raise the same Duplicate
			// operation; the listener must tell the item kinds apart.
			DesignStormContextMenu.Items.Add(new MenuItem() { Header = "Duplicate", Command = new DelegateCommand(OnDupliate), ToolTip = "Create a new design storm by duplicating current design storm", Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/duplicate.png")) } });
	
			// Both entries on this menu use the add-to-model icon.
			MonitoredStormContextMenu = new ContextMenu();
			MonitoredStormContextMenu.Items.Add(new MenuItem() { Header = "Export to SWMHYMO Houly AES File...", Command = new DelegateCommand(OnExportToSWMHYMOHourlyAES), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });
			MonitoredStormContextMenu.Items.Add(new Separator());
			MonitoredStormContextMenu.Items.Add(new MenuItem() { Header = "Add to model...", Command = new DelegateCommand(OnAdd2RainGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });

			FlowContextMenu = new ContextMenu();
			// "Add to model..." on the flow, temperature, evaporation and groundwater menus calls
			// OnAdd2RainGroup, which raises AddtoExistingGroup with no RainGroup attached.
			FlowContextMenu.Items.Add(new MenuItem() { Header = "Add to model...", Command = new DelegateCommand(OnAdd2RainGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });
		

			MonitoredTemperatureContextMenu = new ContextMenu();
			MonitoredTemperatureContextMenu.Items.Add(new MenuItem() { Header = "Add to model...", Command = new DelegateCommand(OnAdd2RainGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });
			
			MonitoredEvaporationContextMenu = new ContextMenu();
			MonitoredEvaporationContextMenu.Items.Add(new MenuItem() { Header = "Add to model...", Command = new DelegateCommand(OnAdd2RainGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });
			
			MonitoredGroundwaterContextMenu = new ContextMenu();
			MonitoredGroundwaterContextMenu.Items.Add(new MenuItem() { Header = "Add to model...", Command = new DelegateCommand(OnAdd2RainGroup), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });
		
			// The water-quality menu is also left out of AddEditMenus; it carries its own Remove
			// and has no Export or separator.
			WaterQualityContextMenu = new ContextMenu();
			// Unlike the other "Add to model..." entries, this one raises AddWaterQualityToModel.
			WaterQualityContextMenu.Items.Add(new MenuItem() { Header = "Add to model...", Command = new DelegateCommand(OnAddWaterQualityToModel), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/add2model.png")) } });
			WaterQualityContextMenu.Items.Add(new MenuItem() { Header = "Duplicate", Command = new DelegateCommand(OnDupliate), ToolTip = "Create a new water quality by duplicating current water quality", Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/duplicate.png")) } });
			WaterQualityContextMenu.Items.Add(new MenuItem() { Header = "Remove", Command = new DelegateCommand(OnRemove), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/remove.png")) } });
		
			// Must run after every menu above exists, because it reads these properties; it places
			// Export and Remove after the kind-specific entries.
			AddEditMenus();
		}

		/// <summary>
		/// Applies the common Export and Remove entries to thirteen of the fifteen menus;
		/// IDFCurveContextMenu and WaterQualityContextMenu are not in the list.
		/// </summary>
		private void AddEditMenus()
		{
			AddEditMenus(GroupContextMenu);
			AddEditMenus(RainGaugeContextMenu);
			AddEditMenus(FlowGaugeContextMenu);
			AddEditMenus(TemperatureGaugeContextMenu);
			AddEditMenus(EvaporationGaugeContextMenu);
			AddEditMenus(GroundwaterGaugeContextMenu);

			AddEditMenus(IDFGroupContextMenu);
			AddEditMenus(DesignStormContextMenu);
			AddEditMenus(MonitoredStormContextMenu);
			AddEditMenus(FlowContextMenu);
			AddEditMenus(MonitoredTemperatureContextMenu);
			AddEditMenus(MonitoredEvaporationContextMenu);
			AddEditMenus(MonitoredGroundwaterContextMenu);
		}

		/// <summary>
		/// Appends a Separator, Export and Remove to the given menu, in that order. Each call
		/// creates new MenuItem objects, because a WPF element can sit in only one items
		/// collection.
		/// </summary>
		private void AddEditMenus(ContextMenu menu)
		{
			// The separator is skipped for an empty menu so it never starts with a divider; every
			// menu passed from the constructor already has items.
			if (menu.Items.Count > 0)
			{
				menu.Items.Add(new Separator());
			}
			menu.Items.Add(new MenuItem() { Header = "Export", Command = new DelegateCommand(OnExport), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/export.png")) } });
			menu.Items.Add(new MenuItem() { Header = "Remove", Command = new DelegateCommand(OnRemove), Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri("pack://application:,,,/StormLibrary;component/image/remove.png")) } });
		}

		/// <summary>
		/// Single outlet for every menu command; a subscriber must attach before the user opens a
		/// menu or clicks are lost.
		/// </summary>
		public event LibraryOperationExecutedEventHandler OnLibraryOperationExecuted;
		/// <summary>
		/// Wraps the operation and the optional RainGroup in event args and raises the event.
		/// Example: clicking Duplicate on a design storm calls OnDupliate, which calls
		/// Execute(Duplicate), and subscribers receive (Duplicate, null).
		/// </summary>
		private void Execute(LibraryOperationType operation, RainGroup rain=null)
		{
			// With no subscribers the event is null; the check makes a click do nothing instead of
			// throwing NullReferenceException.
			if (OnLibraryOperationExecuted != null)
			{
				OnLibraryOperationExecuted.Invoke(this, new LibraryOperationExecutedEventArgs(operation, rain));
			}
		}

		/// <summary>
		/// The handlers from here on each map one menu action to one LibraryOperationType and carry
		/// no other logic, so one operation code can back several entries.
		/// </summary>
		private void OnAddSubGroup()
		{
			Execute(LibraryOperationType.AddSubGroup);
		}
		private void OnAddRainGauge()
		{
			Execute(LibraryOperationType.AddRainGauge);
		}
		private void OnAddFlowGauge()
		{
			Execute(LibraryOperationType.AddFlowGauge);
		}
		private void OnAddTemperatureGauge()
		{
			Execute(LibraryOperationType.AddTemperatureGauge);
		}
		private void OnAddEvaporationGauge()
		{
			Execute(LibraryOperationType.AddEvaporationGauge);
		}
		private void OnAddGroundwaterGauge()
		{
			Execute(LibraryOperationType.AddGroundwaterGauge);
		}
		private void OnAddIDF()
		{
			Execute(LibraryOperationType.AddIDF);
		}
		private void OnAddIDFCurve()
		{
			Execute(LibraryOperationType.AddIDFCurve);
		}
		/// <summary>
		/// Used only by the entry the Scenario setter adds to the rain-gauge menu.
		/// </summary>
		private void OnAddRainGaugeToScenario()
		{
			Execute(LibraryOperationType.AddRainGaugetoScenario);
		}
		/// <summary>
		/// The handler and the operation name spell "Monitored" differently; both names are used as
		/// they stand.
		/// </summary>
		private void OnAddMoniteredStormFromDataCurrent()
		{
			Execute(LibraryOperationType.AddMonitoredStormFromDataCurrent);
		}
		private void OnAddMonitoredFlowFromFile()
		{
			Execute(LibraryOperationType.AddMonitoredFlowFromFile);
		}
		private void OnAddMonitoredTemperatureFromFile()
		{
			Execute(LibraryOperationType.AddMonitoredTemperatureFromFile);
		}
		private void OnAddMonitoredEvaporationFromFile()
		{
			Execute(LibraryOperationType.AddMonitoredEvaporationFromFile);
		}
		private void OnAddMonitoredGroundwaterFromFile()
		{
			Execute(LibraryOperationType.AddMonitoredGroundwaterFromFile);
		}
		private void OnImportMonitoredFromDataCurrent()
		{
			Execute(LibraryOperationType.ImportMonitoredStormFromDataCurrent);
		}
		private void OnReadDesignStormFromSingleFile()
		{
			Execute(LibraryOperationType.ReadDesignStormFromSingleFile);
		}
		private void OnReadDesignStormFromMultipleFiles()
		{
			Execute(LibraryOperationType.ReadDesignStormFromMultipleFiles);
		}
		private void OnAddMASSDesignStormFromFile()
		{
			Execute(LibraryOperationType.AddMASSDesignStormFromFile);
		}
		private void OnAddChichagoFromIDF()
		{
			Execute(LibraryOperationType.AddChicagoFromIDF);
		}
		private void OnAddSCSFromIDF()
		{
			Execute(LibraryOperationType.AddSCSFromIDF);
		}
		private void OnAddAESFromIDF()
		{
			Execute(LibraryOperationType.AddAESFromIDF);
		}
		private void OnAddDesignStormManualInput()
		{
			Execute(LibraryOperationType.AddDesignStormManualInput);
		}
		private void OnAddMonitoredStormManualInput()
		{
			Execute(LibraryOperationType.AddMonitoredStormManualInput);
		}
		private void OnAddWaterQualityToModel()
		{
			Execute(LibraryOperationType.AddWaterQualityToModel);
		}
		private void OnAddChicagoInGroup()
		{
			Execute(LibraryOperationType.AddChicagoInGroup);
		}
		private void OnAddChicagoFromIDFCurve()
		{
			Execute(LibraryOperationType.AddChicagoFromIDFCurve);
		}
		private void OnExport()
		{
			Execute(LibraryOperationType.Export);
		}
		private void OnDupliate()
		{
			Execute(LibraryOperationType.Duplicate);
		}

		/// <summary>
		/// Shared by the Remove entries from AddEditMenus, the IDF-curve menu and the water-quality
		/// menu.
		/// </summary>
		private void OnRemove()
		{
			Execute(LibraryOperationType.Remove);
		}
		/// <summary>
		/// Despite its name, this raises AddtoExistingGroup with no RainGroup, so the listener must
		/// pick or create the target group itself.
		/// </summary>
		private void OnAdd2RainGroup()
		{
			Execute(LibraryOperationType.AddtoExistingGroup);
		}

		/// <summary>
		/// Raises the event first so the listener can add the new group to Project.RainGroups, then
		/// rebuilds the submenu from that list.
		/// </summary>
		private void OnCreateNewRainGroup()
		{
			Execute(LibraryOperationType.CreateNewRainGroup);
			// The submenu is rebuilt after the event returns, so it reflects whatever the
			// subscribers changed.
			updateExistingRainGroupsMenu();
		}

		/// <summary>
		/// Called by the submenu entries built in updateExistingRainGroupsMenu; Prism passes each
		/// entry's CommandParameter in as the RainGroup.
		/// </summary>
		private void OnAddtoExistingGroup(RainGroup rain)
		{
			Execute(LibraryOperationType.AddtoExistingGroup, rain);
			updateExistingRainGroupsMenu();
		}
		
		private void OnExportToSWMHYMOHourlyAES()
		{
			Execute(LibraryOperationType.ExportToSWMHYMOHourlyAES);
		}

		/// <summary>
		/// Raises the bulk operation offered on the group menu.
		/// </summary>
		private void OnAddtoModelAutomatically()
		{
			Execute(LibraryOperationType.AddtoModelAutomatically);
		}


		/// <summary>
		/// A plain stored reference; setting it does not refresh any menu.
		/// </summary>
		public Project Project
		{
			get { return _project; }
			set
			{
				_project = value;
			}
		}

		/// <summary>
		/// Besides storing the value, the setter may add an entry to the shared rain-gauge menu.
		/// </summary>
		public Scenario Scenario
		{
			get { return _scenario; }
			set
			{
				// The entry is added only when no scenario is stored yet and the incoming one
				// reports HasGIS. A scenario first set without GIS stores a non-null value, so a
				// later GIS scenario does not pass this check.
				if (_scenario == null && value != null && value.HasGIS)
				{
					// Appended after the Export and Remove entries that the constructor added.
					RainGaugeContextMenu.Items.Add(new Separator());
					RainGaugeContextMenu.Items.Add(new MenuItem() { Header = "Add to Current Scenario", Command = new DelegateCommand(OnAddRainGaugeToScenario) });

					
				}
				// Stored even when it is null or lacks GIS.
				_scenario = value;
			}
		}

		/// <summary>
		/// Holds the "Add To An Existing Storm" submenu while it is in the design-storm menu; null
		/// until the first refresh that finds at least one RainGroup.
		/// </summary>
		MenuItem _existingRainsGroupMenuItem;
		/// <summary>
		/// Keeps the design-storm menu's submenu in step with Project.RainGroups: creates it at
		/// index 1 on the first refresh with groups, and refills it with one entry per group on
		/// each refresh.
		/// </summary>
		private void updateExistingRainGroupsMenu()
		{
			// Without a project there is no group list to read, so the menu is left as it is.
			if (Project == null) return;
			// With no groups there is nothing to offer, so the submenu is taken out of the menu if
			// it was inserted.
			if (Project.RainGroups.Count == 0)
			{
				if (_existingRainsGroupMenuItem != null)
				{
					// Index 1 is where the insert below puts the submenu, directly after "Add to
					// model...".
					DesignStormContextMenu.Items.RemoveAt(1);
				}
				return;
			}
			// Inserted once; later refreshes reuse the same MenuItem and only replace its
			// children.
			if (_existingRainsGroupMenuItem == null)
			{
				_existingRainsGroupMenuItem = new MenuItem() { Header = "Add To An Existing Storm" };
				// Example: with one group, the menu becomes Add to model, Add To An Existing
				// Storm, Separator, Duplicate, and so on.
				DesignStormContextMenu.Items.Insert(1, _existingRainsGroupMenuItem);
			}
			// Cleared before refilling so groups removed from the project drop out and none are
			// listed twice.
			_existingRainsGroupMenuItem.Items.Clear();
			foreach (RainGroup g in Project.RainGroups)
			{
				// Each entry gets its own DelegateCommand<RainGroup> with the group as
				// CommandParameter, so a click reaches OnAddtoExistingGroup with that group.
				_existingRainsGroupMenuItem.Items.Add(new MenuItem() { Header = g.Name, Command = new DelegateCommand<RainGroup>(OnAddtoExistingGroup), CommandParameter = g });
			}
		}


		/// <summary>
		/// Each menu property is set once in the constructor, and the same instance serves every
		/// item of that kind.
		/// </summary>
		public ContextMenu GroupContextMenu { get; private set; }
		public ContextMenu RainGaugeContextMenu { get; private set; }

		public ContextMenu FlowGaugeContextMenu { get; private set; }
		public ContextMenu TemperatureGaugeContextMenu { get; private set; }
		public ContextMenu EvaporationGaugeContextMenu { get; private set; }
		public ContextMenu GroundwaterGaugeContextMenu { get; private set; }

		public ContextMenu IDFGroupContextMenu { get; private set; }
		public ContextMenu IDFCurveContextMenu { get; private set; }
		public ContextMenu DesignStormContextMenu { get; private set; }
		public ContextMenu MonitoredStormContextMenu { get; private set; }
		public ContextMenu FlowContextMenu { get; private set; }
		public ContextMenu MonitoredTemperatureContextMenu { get; private set; }
		public ContextMenu MonitoredEvaporationContextMenu { get; private set; }
		public ContextMenu MonitoredGroundwaterContextMenu { get; private set; }
		public ContextMenu WaterQualityContextMenu { get; private set; }
		
		/// <summary>
		/// Checks the item's runtime type in a fixed order and returns the first matching menu, so
		/// for a type that matches more than one check the earlier check wins.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The `as` cast turns null and any object that is not a StormLibraryBase into null.
			StormLibraryBase item = value as StormLibraryBase;
			// Returning null gives the bound element no context menu.
			if (item == null) return null;
			if (item is Group)
			{
				return GroupContextMenu;
			}
			if (item is RainGauge)
			{
				return RainGaugeContextMenu;
			}
			if (item is FlowGauge)
			{
				return FlowGaugeContextMenu;
			}
			if (item is TemperatureGauge)
			{
				return TemperatureGaugeContextMenu;
			}
			if (item is EvaporationGauge)
			{
				return EvaporationGaugeContextMenu;
			}
			if (item is GroundwaterGauge)
			{
				return GroundwaterGaugeContextMenu;
			}
			if (item is IDFGroup)
			{
				return IDFGroupContextMenu;
			}
			// Design storms are checked before monitored storms; a type matching both would get
			// the design-storm menu.
			if (item is DesignStorm)
			{
				return DesignStormContextMenu;
			}
			if (item is MonitoredStorm)
			{
				return MonitoredStormContextMenu;
			}
			if (item is MonitoredFlow)
			{
				return FlowContextMenu;
			}
			if (item is MonitoredTemperature)
			{
				return MonitoredTemperatureContextMenu;
			}
			if (item is MonitoredEvaporation)
			{
				return MonitoredEvaporationContextMenu;
			}
			if (item is MonitoredGroundwater)
			{
				return MonitoredGroundwaterContextMenu;
			}
			// Checked after IDFGroup, so an item matching both shows the group menu.
			if (item is IDFCurve)
			{
				return IDFCurveContextMenu;
			}
			if (item is WaterQuality)
			{
				return WaterQualityContextMenu;
			}
			// Library kinds without a case above also get no menu.
			return null; 
		}

		/// <summary>
		/// The converter works one way only; a binding that tries to write a menu back to the item
		/// gets NotSupportedException.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
