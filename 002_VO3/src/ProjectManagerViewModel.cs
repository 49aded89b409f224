/*
 * Drives the project tree pane: it sorts a project's scenarios, rain, flow, climate,
 * water-quality, run and comparison data under fixed header nodes, and turns tree gestures into
 * changes to the project. The Project property follows the main view model's CurrentProject
 * through a binding, and each new project closes every document pane, rebuilds the header views
 * and opens a scenario. Drag and drop from the storm library creates or fills data groups. The
 * add, edit, duplicate, delete and default-scenario commands open dialogs or change project
 * collections. Most of these paths end with SaveChanges on the project's DBContext and then
 * RefreshTreeviewCollection, so the sorted and filtered views pick up the change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Prism.Commands;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.SWMM;
using VO3.Windows;
using VO3.Windows.RainGaugeManagement;
using VO3.Windows.SWMM;
using VALRENO;
using VALRENO.Common;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using StormLibrary.BusinessObjects;

namespace VO3
{
    /// <summary>
    /// Tree pane view model that also acts as the GongSolutions drop target for the tree. The
    /// header wrappers below are built once and kept for the life of the pane. The drag, drop and
    /// command code often compares a tree parameter to them by reference (param == _rainGroup) to
    /// tell a click on a header from a click on an item inside that header.
    /// </summary>
    public class ProjectManagerViewModel : PaneViewModel, IDropTarget
    {   //将所有项目分类显示
        #region Private Fields
        /// <summary>
        /// Header nodes shown at the top of the tree. SetupTreeViewCollection gives each one a new
        /// Collection view for every project, but the header objects themselves never change. That
        /// keeps the reference comparisons in DragOver, Drop and ExecutedAddItemCommand valid
        /// across project switches.
        /// </summary>
        private ProjectCollectionWrapper _scenarioGroup;
        private ProjectCollectionWrapper _rainGroup;
        private ProjectCollectionWrapper _flowGroup;
        private ProjectCollectionWrapper _temperatureGroup;
        private ProjectCollectionWrapper _evaporationGroup;
        private ProjectCollectionWrapper _groundwaterGroup;
        private ProjectCollectionWrapper _runGroup;
        private ProjectCollectionWrapper _inflowGroup;
        private ProjectCollectionWrapper _scenarioComparison;
        private ProjectCollectionWrapper _waterquality;

        #endregion // Private Fields

        #region Project

        /// <summary>
        /// Backing store for the CLR Project property. The dependency property below is only a
        /// binding target, so this field holds the live project.
        /// </summary>
        private Project _project;
        /// <summary>
        /// The only purpose of this registration is to give the constructor's binding a target.
        /// When CurrentProject changes, ProjectChanged copies the new value into the CLR Project
        /// property, and that property's setter does the real work.
        /// </summary>
        public static DependencyProperty ProjectProperty = DependencyProperty.Register("Project", typeof(Project), typeof(ProjectManagerViewModel), new FrameworkPropertyMetadata(new PropertyChangedCallback(ProjectChanged)));
        /// <summary>
        /// The as-casts mean that a bound value which is not a Project reaches the setter as null.
        /// </summary>
        private static void ProjectChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as ProjectManagerViewModel).Project = args.NewValue as Project;
        }
        public Project Project
        {
            get
            {
                return _project;
            }
            set
            {
                // Assigning the project that is already set returns here. Re-raising the same
                // project therefore does not close panes or rebuild the tree.
                if (_project == value) return;
                _project = value;
                OnPropertyChanged("Project");
                // Panes that belong to the old project are closed before the tree is rebuilt and
                // before a scenario of the new project is opened. Otherwise the old panes would
                // stay among the document panes next to the new one.
                CloseAllDockableWindows();
                this.SetupTreeViewCollection();
                // The project's DefaultScenario is used first. If none is set, the first entry of
                // Scenarios is used. DisplayScenario then adds the scenario to the project if it
                // is missing, and opens or activates its pane.
                DisplayScenario(_project.DefaultScenario ?? _project.Scenarios.FirstOrDefault());
            }
        }

        #endregion Project

        #region TreeviewCollection

        /// <summary>
        /// Created lazily on first read. After that it is cleared and refilled in place, never
        /// replaced, so a bound tree keeps the same collection instance.
        /// </summary>
        private ObservableCollection<ProjectCollectionWrapper> _treeviewCollection;

        /// <summary>
        /// Root items of the tree. It holds only header wrappers, and SetupTreeViewCollection
        /// decides which headers appear for the current project type.
        /// </summary>
        public ObservableCollection<ProjectCollectionWrapper> TreeviewCollection
        {
            get
            {
                if (_treeviewCollection == null)
                    _treeviewCollection = new ObservableCollection<ProjectCollectionWrapper>();
                return _treeviewCollection;
            }
        }
        #endregion

        /// <summary>
        /// 将所有内容按照不同种类存储
        /// </summary>
        public ProjectManagerViewModel()
        {
            // Title and IconSource are inherited from PaneViewModel and describe the pane's tab.
            Title = Properties.Resources.PROJECTMANAGERVIEWMODEL_TITLE;
            IconSource = new Uri(@"/VO;component/Images/DiagramDesigner/16x16/ScenarioManager.png", UriKind.RelativeOrAbsolute);

            // Runs and Inflow Group start collapsed and every other header starts expanded.
            // Collection stays null until SetupTreeViewCollection assigns a view.
            // RefreshTreeviewCollection skips null collections, so headers that have no view yet
            // are harmless.
            _scenarioGroup = new ProjectCollectionWrapper() { Header = "Drainage Network Scenarios", IsExpanded = true, IconSource = "pack://application:,,,/VO;component/Images/Scenario.png" };
            _rainGroup = new ProjectCollectionWrapper() { Header = "Rain Data", IsExpanded = true, Collection = null, IconSource = "pack://application:,,,/VO;component/Images/Operation/rain.png" };
            _flowGroup = new ProjectCollectionWrapper() { Header = "Flow Data", IsExpanded = true, Collection = null, IconSource = "pack://application:,,,/VO;component/Images/Operation/flow.png" };
            _temperatureGroup = new ProjectCollectionWrapper() { Header = "Temperature Data", IsExpanded = true, Collection = null, IconSource = "pack://application:,,,/VO;component/Images/Operation/temperature.png" };
            _evaporationGroup = new ProjectCollectionWrapper() { Header = "Evaporation Data", IsExpanded = true, Collection = null, IconSource = "pack://application:,,,/VO;component/Images/StormLibrary/evaporationgauge.png" };
            _groundwaterGroup = new ProjectCollectionWrapper() { Header = "Groundwater Data", IsExpanded = true, Collection = null, IconSource = "pack://application:,,,/VO;component/Images/StormLibrary/groundwatergauge.png" };
            _runGroup = new ProjectCollectionWrapper() { Header = "Runs", Collection = null, IconSource = "pack://application:,,,/VO;component/Images/Simulation/play.png" };
            _inflowGroup = new ProjectCollectionWrapper() { Header = "Inflow Group", Collection = null, IconSource = "pack://application:,,,/VO;component/Images/MicroDrainage/FlowPath.png" };
            _scenarioComparison = new ProjectCollectionWrapper() { Header = " Scenario Comparison", IsExpanded = true, IconSource = "pack://application:,,,/VO;component/Images/StormLibrary/Compare_Scenario.png" };
            _waterquality = new ProjectCollectionWrapper() { Header = "Water Quality Data", IsExpanded = true, Collection = null, IconSource = "pack://application:,,,/VO;component/Images/StormLibrary/waterquality.png" };

            // Binds ProjectProperty to VO3MainViewModel.Singleton.CurrentProject. From here on, a
            // change of the current project in the main view model flows through ProjectChanged
            // into the Project setter with no further calls.
            BindingOperations.SetBinding(this, ProjectManagerViewModel.ProjectProperty,
               new Binding("CurrentProject") { Source = VO3MainViewModel.Singleton });
        }

        #region drag_drop

        /// <summary>
        /// Decides during a drag whether the hovered node accepts the item. The rules here must
        /// match the ones in Drop, because Drop repeats each check before it acts. An accepted drop
        /// sets a highlight adorner plus an effect (Move for scenarios, Copy for library data) and
        /// returns at once.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Scenario drags are tested before the project-type check, so they work in every
            // project type.
            if (dropInfo.Data is Scenario)
            {
                // A scenario may land on the scenarios header, on empty space (a null target), or
                // on another scenario. A scenario target is refused when target.IsChildOf(dragged)
                // returns true.
                if (dropInfo.TargetItem == _scenarioGroup || dropInfo.TargetItem == null ||
                    (dropInfo.TargetItem is Scenario && !(dropInfo.TargetItem as Scenario).IsChildOf(dropInfo.Data as Scenario)))
                {
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    dropInfo.Effects = DragDropEffects.Move;
                    return;
                }
            }

            // Library data (storms, flows, temperatures, evaporation, groundwater, water quality)
            // is accepted only in Otthymo and All projects. Every other project type gets
            // DragDropEffects.None in the else branch.
            if (Project.Type == ProjectType.Otthymo || Project.Type == ProjectType.All)
            {
                #region Storm Header && Item

                if (dropInfo.Data is IStorm)
                {
                    // A storm may be dropped on the rain header or on a rain group whose
                    // AssignByName is false. Groups with AssignByName set to true never accept a
                    // dropped storm.
                    if ((dropInfo.TargetItem is RainGroup && (dropInfo.TargetItem as RainGroup).AssignByName == false) || dropInfo.TargetItem == _rainGroup)
                    {
                        {
                            if (dropInfo.TargetItem == _rainGroup)
                            {
                                // Hovering over the header opens it, so the user can see the
                                // groups and pick a specific one.
                                _rainGroup.IsExpanded = true;
                            }
                            else
                            {
                                RainGroup rainGroup = dropInfo.TargetItem as RainGroup;
                                // A hovered group opens only while it holds fewer than 20 storms.
                                // A group with 19 storms opens; a group with 20 or more keeps its
                                // current state, so large lists do not unfold under the cursor.
                                if (rainGroup.Storms.Count < 20) rainGroup.IsExpanded = true;
                            }
                            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                            dropInfo.Effects = DragDropEffects.Copy;
                            return;
                        }
                    }
                }

                #endregion

                if (dropInfo.Data is MonitoredFlow)
                {
                    #region Flow Header
                    // Same rule as for storms: flow header, or a flow group whose AssignByName is
                    // false. Groups with more than 19 flows are not opened on hover.
                    if ((dropInfo.TargetItem is FlowGroup && (dropInfo.TargetItem as FlowGroup).AssignByName == false) || dropInfo.TargetItem == _flowGroup)
                    {
                        {
                            if (dropInfo.TargetItem == _flowGroup)
                            {
                                _flowGroup.IsExpanded = true;
                            }
                            else
                            {
                                FlowGroup flowGroup = dropInfo.TargetItem as FlowGroup;
                                if (flowGroup.Flows.Count < 20) flowGroup.IsExpanded = true;
                            }
                            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                            dropInfo.Effects = DragDropEffects.Copy;
                            return;
                        }
                    }
                    #endregion
                }

                if (dropInfo.Data is MonitoredTemperature)
                {
                    #region Temperature Header
                    // Same header-or-unassigned-group rule and the same limit of 20 items, applied
                    // to temperature groups.
                    if ((dropInfo.TargetItem is TemperatureGroup && (dropInfo.TargetItem as TemperatureGroup).AssignByName == false) || dropInfo.TargetItem == _temperatureGroup)
                    {
                        {
                            if (dropInfo.TargetItem == _temperatureGroup)
                            {
                                _temperatureGroup.IsExpanded = true;
                            }
                            else
                            {
                                TemperatureGroup temperatureGroup = dropInfo.TargetItem as TemperatureGroup;
                                if (temperatureGroup.Temperatures.Count < 20) temperatureGroup.IsExpanded = true;
                            }
                            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                            dropInfo.Effects = DragDropEffects.Copy;
                            return;
                        }
                    }
                    #endregion
                }

                if (dropInfo.Data is MonitoredEvaporation)
                {
                    #region Evaporation Header
                    // Same header-or-unassigned-group rule and the same limit of 20 items, applied
                    // to evaporation groups.
                    if ((dropInfo.TargetItem is EvaporationGroup && (dropInfo.TargetItem as EvaporationGroup).AssignByName == false) || dropInfo.TargetItem == _evaporationGroup)
                    {
                        {
                            if (dropInfo.TargetItem == _evaporationGroup)
                            {
                                _evaporationGroup.IsExpanded = true;
                            }
                            else
                            {
                                EvaporationGroup evaporationGroup = dropInfo.TargetItem as EvaporationGroup;
                                if (evaporationGroup.Evaporations.Count < 20) evaporationGroup.IsExpanded = true;
                            }
                            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                            dropInfo.Effects = DragDropEffects.Copy;
                            return;
                        }
                    }
                    #endregion
                }

                if (dropInfo.Data is MonitoredGroundwater)
                {
                    #region Groundwater Header
                    // Same header-or-unassigned-group rule and the same limit of 20 items, applied
                    // to groundwater groups.
                    if ((dropInfo.TargetItem is GroundwaterGroup && (dropInfo.TargetItem as GroundwaterGroup).AssignByName == false) || dropInfo.TargetItem == _groundwaterGroup)
                    {
                        {
                            if (dropInfo.TargetItem == _groundwaterGroup)
                            {
                                _groundwaterGroup.IsExpanded = true;
                            }
                            else
                            {
                                GroundwaterGroup groundwaterGroup = dropInfo.TargetItem as GroundwaterGroup;
                                if (groundwaterGroup.Groundwaters.Count < 20) groundwaterGroup.IsExpanded = true;
                            }
                            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                            dropInfo.Effects = DragDropEffects.Copy;
                            return;
                        }
                    }
                    #endregion
                }

                #region WaterQuality Header
                // Library water quality data is accepted on the water-quality header or on any
                // project water quality item. There is no AssignByName test and no auto-expand
                // here.
                if (dropInfo.Data is StormLibrary.BusinessObjects.WaterQuality)
                {
                    if (dropInfo.TargetItem is BusinessObjects.Data.WaterQuality || dropInfo.TargetItem == _waterquality)
                    {
                        {
                            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                            dropInfo.Effects = DragDropEffects.Copy;
                            return;
                        }
                    }
                }

                #endregion
            }
            else
            {
                // Non-Otthymo and non-All projects refuse every drag except the scenario moves
                // handled above.
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Runs the drop that DragOver allowed. Each branch repeats its DragOver condition before
        /// changing the project. Confirmation and creation of a group happen before the item is
        /// attached, and the group and item are saved through Project.DBContext.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is Scenario)
            {
                // Same scenario condition as in DragOver, repeated because Drop can be reached
                // without a preceding DragOver check.
                if (dropInfo.TargetItem == _scenarioGroup || dropInfo.TargetItem == null ||
                    (dropInfo.TargetItem is Scenario && !(dropInfo.TargetItem as Scenario).IsChildOf(dropInfo.Data as Scenario)))
                {
                    // If the target is the header or empty space, `as Scenario` yields null, so
                    // ChangeScenarioParent receives null as the new parent. A scenario target is
                    // passed as the new parent.
                    this.Project.ChangeScenarioParent(dropInfo.Data as Scenario, dropInfo.TargetItem as Scenario);
                    // The scenario view filters to scenarios without a ParentScenario. Refreshing
                    // re-runs that filter, so a scenario that just gained or lost a parent appears
                    // or disappears at the root.
                    this.RefreshTreeviewCollection();
                    return;
                }
            }

            if (Project.Type == ProjectType.Otthymo || Project.Type == ProjectType.All)
            {
                #region Storm Header && Item
                if (dropInfo.Data is IStorm)
                {
                    if ((dropInfo.TargetItem is RainGroup && (dropInfo.TargetItem as RainGroup).AssignByName == false) || dropInfo.TargetItem == _rainGroup)
                    {
                        #region RainHeader
                        IStorm s = dropInfo.Data as IStorm;
                        // A null rainGroup means the drop hit the rain header rather than a group.
                        // In that case a new group is created from the storm below.
                        RainGroup rainGroup = dropInfo.TargetItem as RainGroup;
                        if (rainGroup == null)
                        {
                            // Only Yes continues. No, Cancel and closing the box all abandon the
                            // drop, and the tree is not refreshed.
                            if (MessageBox.Show("Do you wish to create a new rain group?", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                                return;
                            // The new group takes the storm's name. On a clash the loop appends "
                            // - n" to the current candidate, so the suffixes stack. For example,
                            // with "Storm A" and "Storm A - 0" both taken, the candidates are
                            // "Storm A - 0" and then "Storm A - 0 - 1".
                            string newRainGroupName = s.Name;
                            int count = 0;
                            while (Project.RainGroups.Count(item => item.Name.Equals(newRainGroupName)) > 0)
                            {
                                newRainGroupName = string.Format("{0} - {1}", newRainGroupName, count++);
                            }

                            // The new group is added to Project.RainGroups first, and then the
                            // storm is attached to it in the try block.
                            rainGroup = new RainGroup(newRainGroupName, string.Format("Created with storm {0}", s.Name));
                            Project.RainGroups.Add(rainGroup);
                        }

                        try
                        {
                            // Add2RainGroup receives the project type along with the target group.
                            // Any exception it throws is caught below and shown to the user.
                            s.Add2RainGroup(this.Project.Type, rainGroup);
                            // Both the header and the target group are opened, so the storm just
                            // added is visible.
                            _rainGroup.IsExpanded = true;
                            rainGroup.IsExpanded = true;
                            // The group and storm are saved only after the attach succeeds. An
                            // exception skips this call.
                            Project.DBContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            // Errors are reported in a warning box, and the return skips the final
                            // tree refresh.
                            MessageBox.Show(ex.Message, StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }

                        #endregion
                    }
                }
                #endregion

                #region Flow Header

                if (dropInfo.Data is MonitoredFlow)
                {
                    // Same acceptance rule as in DragOver: flow header, or a flow group whose
                    // AssignByName is false.
                    if ((dropInfo.TargetItem is FlowGroup && (dropInfo.TargetItem as FlowGroup).AssignByName == false) || dropInfo.TargetItem == _flowGroup)
                    {
                        #region FlowHeader
                        FlowGroup flowGroup = dropInfo.TargetItem as FlowGroup;
                        if (flowGroup == null)
                        {
                            if (MessageBox.Show("Do you wish to create a new flow group?", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                                return;
                            // A group created from the header is named after the flow's gauge
                            // (FlowGauge.Name), not after the flow. Name clashes get the same
                            // stacked " - n" suffixes as rain groups.
                            string newFlowGroupName = (dropInfo.Data as MonitoredFlow).FlowGauge.Name;

                            int count = 0;
                            while (Project.FlowGroups.Count(item => item.Name.Equals(newFlowGroupName)) > 0)
                            {
                                newFlowGroupName = string.Format("{0} - {1}", newFlowGroupName, count++);
                            }

                            // The description uses the flow's own name, while the group name comes
                            // from its gauge.
                            flowGroup = new FlowGroup(newFlowGroupName, string.Format("Created with storm {0}", (dropInfo.Data as MonitoredFlow).Name));
                            Project.FlowGroups.Add(flowGroup);
                        }

                        try
                        {
                            (dropInfo.Data as MonitoredFlow).Add2FlowGroup(this.Project.Type, flowGroup);
                            // Header and group are opened before saving, so the dropped flow is
                            // shown.
                            _flowGroup.IsExpanded = true;
                            flowGroup.IsExpanded = true;
                            Project.DBContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }

                        #endregion
                    }
                }
                #endregion

                #region Temperature Header

                if (dropInfo.Data is MonitoredTemperature)
                {
                    // Same acceptance rule as DragOver: temperature header, or a temperature group
                    // whose AssignByName is false.
                    if ((dropInfo.TargetItem is TemperatureGroup && (dropInfo.TargetItem as TemperatureGroup).AssignByName == false) || dropInfo.TargetItem == _temperatureGroup)
                    {
                        #region TemperatureHeader
                        TemperatureGroup temperatureGroup = dropInfo.TargetItem as TemperatureGroup;
                        if (temperatureGroup == null)
                        {
                            if (MessageBox.Show("Do you wish to create a new temperature group?", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                                return;
                            // The new group takes the temperature record's name. Clashes get
                            // stacked " - n" suffixes.
                            string newTemperatureGroupName = (dropInfo.Data as MonitoredTemperature).Name;

                            int count = 0;
                            while (Project.TemperatureGroups.Count(item => item.Name.Equals(newTemperatureGroupName)) > 0)
                            {
                                newTemperatureGroupName = string.Format("{0} - {1}", newTemperatureGroupName, count++);
                            }

                            temperatureGroup = new TemperatureGroup(newTemperatureGroupName, string.Format("Created with storm {0}", (dropInfo.Data as MonitoredTemperature).Name));
                            Project.TemperatureGroups.Add(temperatureGroup);
                        }

                        try
                        {
                            (dropInfo.Data as MonitoredTemperature).Add2TemperatureGroup(this.Project.Type, temperatureGroup);
                            // The header and the target group are opened before the save.
                            _temperatureGroup.IsExpanded = true;
                            temperatureGroup.IsExpanded = true;
                            Project.DBContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        #endregion
                    }
                }
                #endregion

                #region Evaporation Header

                if (dropInfo.Data is MonitoredEvaporation)
                {
                    // Same acceptance rule as DragOver: evaporation header, or an evaporation
                    // group whose AssignByName is false.
                    if ((dropInfo.TargetItem is EvaporationGroup && (dropInfo.TargetItem as EvaporationGroup).AssignByName == false) || dropInfo.TargetItem == _evaporationGroup)
                    {
                        #region EvaporationHeader
                        EvaporationGroup evaporationGroup = dropInfo.TargetItem as EvaporationGroup;
                        if (evaporationGroup == null)
                        {
                            if (MessageBox.Show("Do you wish to create a new evaporation group?", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                                return;
                            // The new group takes the evaporation record's name. Clashes get
                            // stacked " - n" suffixes.
                            string newEvaporationGroupName = (dropInfo.Data as MonitoredEvaporation).Name;

                            int count = 0;
                            while (Project.EvaporationGroups.Count(item => item.Name.Equals(newEvaporationGroupName)) > 0)
                            {
                                newEvaporationGroupName = string.Format("{0} - {1}", newEvaporationGroupName, count++);
                            }

                            evaporationGroup = new EvaporationGroup(newEvaporationGroupName, string.Format("Created with storm {0}", (dropInfo.Data as MonitoredEvaporation).Name));
                            Project.EvaporationGroups.Add(evaporationGroup);
                        }

                        try
                        {
                            (dropInfo.Data as MonitoredEvaporation).Add2EvaporationGroup(this.Project.Type, evaporationGroup);
                            // The header and the target group are opened before the save.
                            _evaporationGroup.IsExpanded = true;
                            evaporationGroup.IsExpanded = true;
                            Project.DBContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        #endregion
                    }
                }
                #endregion

                #region WaterQuality Header
                if (dropInfo.Data is StormLibrary.BusinessObjects.WaterQuality)
                {
                    // Dropping on the header creates a new project water quality entry. Dropping
                    // on an existing entry adds to that entry.
                    if (dropInfo.TargetItem is BusinessObjects.Data.WaterQuality || dropInfo.TargetItem == _waterquality)
                    {
                        #region WaterQualityHeader
                        BusinessObjects.Data.WaterQuality waterQuality = dropInfo.TargetItem as BusinessObjects.Data.WaterQuality;
                        // Unlike the group branches, there is no confirmation prompt here. A
                        // header drop always creates a new entry with a unique name built by the
                        // stacked " - n" rule.
                        if (waterQuality == null)
                        {
                            string newWaterQualityName = (dropInfo.Data as StormLibrary.BusinessObjects.WaterQuality).Name;

                            int count = 0;
                            while (Project.WaterQualitys.Count(item => item.Name.Equals(newWaterQualityName)) > 0)
                            {
                                newWaterQualityName = string.Format("{0} - {1}", newWaterQualityName, count++);
                            }

                            waterQuality = new BusinessObjects.Data.WaterQuality(newWaterQualityName, string.Format("Created with WaterQuality {0}", (dropInfo.Data as StormLibrary.BusinessObjects.WaterQuality).Name));
                            Project.WaterQualitys.Add(waterQuality);
                        }

                        try
                        {
                            StormLibrary.BusinessObjects.WaterQuality qua = dropInfo.Data as StormLibrary.BusinessObjects.WaterQuality;
                            // The library data is attached first and checked afterwards. The check
                            // can remove the entry that was just filled.
                            qua.Add2WaterQuality(this.Project.Type, waterQuality);
                            // Land use is compared only when the project has two or more entries.
                            // The very first entry is accepted as it is and becomes the reference.
                            if (Project.WaterQualitys.Count > 1)
                            {
                                // The dropped data must have as many WaterQualityLandUse rows as
                                // entry [0], and ValidateLandUse must pass. For example, if entry
                                // [0] has 4 land uses and the dropped data has 3, the entry is
                                // removed.
                                if (Project.WaterQualitys[0].WaterQualityLandUse.Count != qua.WaterQualityLandUse.Count || !waterQuality.ValidateLandUse(Project, waterQuality))
                                {
                                    // The entry is taken out of Project.WaterQualitys before the
                                    // message is shown. SaveChanges below still runs in either
                                    // case.
                                    Project.WaterQualitys.Remove(waterQuality);
                                    MessageBox.Show("LandUse data must be same for all Water Quality Data", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                            }
                            Project.DBContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        #endregion
                    }
                }
                #endregion

                #region Groundwater Header

                if (dropInfo.Data is MonitoredGroundwater)
                {
                    // Same acceptance rule as DragOver: groundwater header, or a groundwater group
                    // whose AssignByName is false.
                    if ((dropInfo.TargetItem is GroundwaterGroup && (dropInfo.TargetItem as GroundwaterGroup).AssignByName == false) || dropInfo.TargetItem == _groundwaterGroup)
                    {
                        #region GroundwaterHeader
                        GroundwaterGroup groundwaterGroup = dropInfo.TargetItem as GroundwaterGroup;
                        if (groundwaterGroup == null)
                        {
                            if (MessageBox.Show("Do you wish to create a new groundwater group?", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                                return;
                            // The new group takes the groundwater record's name. Clashes get
                            // stacked " - n" suffixes.
                            string newGroundwaterGroupName = (dropInfo.Data as MonitoredGroundwater).Name;

                            int count = 0;
                            while (Project.GroundwaterGroups.Count(item => item.Name.Equals(newGroundwaterGroupName)) > 0)
                            {
                                newGroundwaterGroupName = string.Format("{0} - {1}", newGroundwaterGroupName, count++);
                            }

                            groundwaterGroup = new GroundwaterGroup(newGroundwaterGroupName, string.Format("Created with groundwater {0}", (dropInfo.Data as MonitoredGroundwater).Name));
                            Project.GroundwaterGroups.Add(groundwaterGroup);
                        }

                        try
                        {
                            (dropInfo.Data as MonitoredGroundwater).Add2GroundwaterGroup(this.Project.Type, groundwaterGroup);
                            // The header and the target group are opened before the save.
                            _groundwaterGroup.IsExpanded = true;
                            groundwaterGroup.IsExpanded = true;
                            Project.DBContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        #endregion
                    }
                }
                #endregion
            }
            // Reached after a successful library drop, and also when no branch matched. Early
            // returns from a declined prompt or a caught exception skip this refresh.
            this.RefreshTreeviewCollection();
        }

        #endregion

        #region ConfirmNameEditOnEnterCommand

        /// <summary>
        /// Each command below is created lazily and cached in its field, so repeated bindings
        /// receive the same command instance.
        /// </summary>
        VALRENO.Common.RelayCommand _confirmRenameItemCommand = null;

        public VALRENO.Common.RelayCommand ConfirmRenameItemCommand
        {
            get
            {
                if (_confirmRenameItemCommand == null)
                    _confirmRenameItemCommand = new VALRENO.Common.RelayCommand(ExecutedConfirmRenameItemCommand, CanConfirmRenameItem);
                return _confirmRenameItemCommand;
            }
        }

        /// <summary>
        /// Ends an in-place rename (bound to Enter) by clearing IsEditingName. Parameters that are
        /// not IEditableItem are ignored.
        /// </summary>
        public void ExecutedConfirmRenameItemCommand(object param)
        {
            if (param is IEditableItem)
                (param as IEditableItem).IsEditingName = false;
        }

        /// <summary>
        /// Always true, so the confirm command is never disabled. The execute method filters the
        /// parameter type itself.
        /// </summary>
        public bool CanConfirmRenameItem(object param)
        {
            return true;
        }
        #endregion ConfirmNameEditOnEnterCommand 

        #region RenameItemCommand

        VALRENO.Common.RelayCommand _renameItemCommand = null;

        public VALRENO.Common.RelayCommand RenameItemCommand
        {
            get
            {
                if (_renameItemCommand == null)
                    _renameItemCommand = new VALRENO.Common.RelayCommand(ExecutedRenameItemCommand, CanRenameItem);
                return _renameItemCommand;
            }
        }

        /// <summary>
        /// Starts in-place renaming by setting IsEditingName on the clicked item.
        /// </summary>
        public void ExecutedRenameItemCommand(object param)
        {
            if (param is IEditableItem)
                (param as IEditableItem).IsEditingName = true;
        }

        /// <summary>
        /// Rename is enabled only for items that implement IEditableItem. Headers and other objects
        /// leave the command disabled.
        /// </summary>
        public bool CanRenameItem(object param)
        {
            return param is IEditableItem;
        }

        #endregion RenameItemCommand

        #region AddItemCommand

        VALRENO.Common.RelayCommand _addItemCommand = null;

        public VALRENO.Common.RelayCommand AddItemCommand
        {
            get
            {
                if (_addItemCommand == null)
                    _addItemCommand = new VALRENO.Common.RelayCommand(ExecutedAddItemCommand, CanAddItem);

                return _addItemCommand;
            }
        }
        //添加Item
        public void ExecutedAddItemCommand(object param)
        {
            // Chooses an action by parameter. Headers are matched by reference and items by type.
            // After any branch the context's changes are rejected, the active scenario's run
            // change is raised and the tree is refreshed. All of this runs inside one try block.
            try
            {
                // All five climate and flow data headers, and their groups, only open the modal
                // storm library. Data reaches the project from there through drag and drop.
                if (param == _rainGroup || param is RainGroup)
                {
                    openStormLibrary();
                }
                else if (param == _flowGroup || param is FlowGroup)
                {
                    openStormLibrary();
                }
                else if (param == _temperatureGroup || param is TemperatureGroup)
                {
                    openStormLibrary();
                }
                else if (param == _evaporationGroup || param is EvaporationGroup)
                {
                    openStormLibrary();
                }
                else if (param == _groundwaterGroup || param is GroundwaterGroup)
                {
                    openStormLibrary();
                }
                else if (param == _runGroup || param is RunGroupSWMM)
                {
                    // A new SWMM run group is tied to the active scenario and given a unique name
                    // before the editor opens.
                    RunGroupSWMM rg = new BusinessObjects.Data.RunGroupSWMM();
                    rg.Scenario = Scenario.ActiveScenario;
                    rg.SetUniqueRunName();
                    SWMRunEditor runEditor = new SWMRunEditor(rg) { Owner = Application.Current.MainWindow };
                    // ShowDialog returns a nullable bool. Only true adds and saves the run group,
                    // so a cancelled editor leaves the project unchanged.
                    if (runEditor.ShowDialog().Value == true)
                    {
                        Project.RunGroups.Add(rg);
                        Project.DBContext.SaveChanges();
                    }
                }
                else if (param == _inflowGroup || param is TimeSeriesGroup)
                {
                    TimeSeriesGroup tsg = new BusinessObjects.TimeSeriesGroup();
                    // The inflow editor works on an empty TimeSeriesGroup. The group joins
                    // Project.Inflows only on OK, and is saved right away.
                    CollectionEdit inflowDialog = new CollectionEdit(tsg, "TimeSeriesCollection", null, true, true, true)
                    {
                        Title = "Inflow Editor",
                        Owner = Application.Current.MainWindow
                    };
                    if (inflowDialog.ShowDialog().Value == true)
                    {
                        Project.Inflows.Add(tsg);
                        Project.DBContext.SaveChanges();
                    }
                }

                else if (param == _scenarioComparison || param is ScenarioComparisons)
                {
                    // Creating a comparison happens entirely inside this dialog. Its result is not
                    // read here.
                    Windows.COtthymo.NewScenarioComparison fm = new Windows.COtthymo.NewScenarioComparison();
                    fm.Owner = Application.Current.MainWindow;
                    fm.ShowDialog();
                }
                else if (param == _waterquality || param is BusinessObjects.Data.WaterQuality)
                {
                    openStormLibrary();
                }
                else
                {
                    // Fallback for the scenario header, for scenario items and for a null
                    // parameter: it opens the scenario creation dialog. A confirmed dialog leads
                    // to DisplayScenario, which adds the scenario to the project if needed and
                    // activates its pane.
                    Windows.ScenarioManagement.ScenarioCreate projectCreateDialog = new Windows.ScenarioManagement.ScenarioCreate();
                    projectCreateDialog.Title = VO3.Properties.Resources.SCENARIOCREATE_CREATE;
                    projectCreateDialog.Owner = Application.Current.MainWindow;
                    if (projectCreateDialog.ShowDialog().Value == true)
                    {
                        DisplayScenario(projectCreateDialog.Scenario);
                    }
                }


                // Runs after every branch, whether or not its dialog was confirmed. Branches that
                // keep their changes have already called SaveChanges before this point.
                Project.DBContext.RejectChanges();
                // Raised on the active scenario after every add, so views that depend on its runs
                // can update.
                Scenario.ActiveScenario.onCurrentRunChanged();
                this.RefreshTreeviewCollection();
            }
            catch (Exception e)
            {
                // Failures, including those from the dialogs above, are only logged at debug
                // level. The user sees no message.
                Logger.Log.Debug(e);
            }

        }

        /// <summary>
        /// Disables Add for items whose type derives from Storm or TimeSeriesData. IsSubclassOf is
        /// false for the base type itself, so an instance whose exact type is Storm would still be
        /// allowed. Null and everything else return true.
        /// </summary>
        public bool CanAddItem(object param)
        {
            if (param != null)
            {
                if (param.GetType().IsSubclassOf(typeof(Storm)) ||
                    param.GetType().IsSubclassOf(typeof(TimeSeriesData))
                    )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the storm library as a modal window owned by the main window. It passes the
        /// project and the active scenario, so it needs a loaded project and an active scenario.
        /// AddItemCommand and StormLibraryCommand both use it.
        /// </summary>
        private void openStormLibrary()
        {
            Window viewer = new VO3.Windows.RainGaugeManagement.StormLibraryViewer(Project, Scenario.ActiveScenario);
            viewer.Owner = Application.Current.MainWindow;
            viewer.ShowDialog();
        }
        #endregion AddItemCommand

        #region EditItemCommand
        /// <summary>
        /// Stored as ICommand, unlike the other RelayCommand fields, but it is built the same lazy
        /// way.
        /// </summary>
        ICommand _editItemCommand = null;

        public ICommand EditItemCommand
        {
            get
            {
                if (_editItemCommand == null)
                    _editItemCommand = new VALRENO.Common.RelayCommand(EditItemExecuteCommand, CanEditItem);

                return _editItemCommand;
            }
        }

        /// <summary>
        /// Opens the editor that matches the parameter's runtime type. Most viewers save the
        /// context after they close. The tree is refreshed at the end of every path, including a
        /// parameter that matched no branch.
        /// </summary>
        private void EditItemExecuteCommand(object param)
        {
            if (param is Scenario)
            {
                // Editing a scenario means opening or activating its document pane, not a dialog.
                DisplayScenario(param as Scenario);
            }
            else if (param is RainGroup)
            {
                // Continuous rain groups open no viewer. Only non-continuous groups are shown in
                // RainGroupViewer and saved afterwards.
                if (!(param as RainGroup).IsContinuous)
                {
                    RainGroupViewer groupViewer = new RainGroupViewer(param as RainGroup);
                    groupViewer.Owner = Application.Current.MainWindow;
                    groupViewer.ShowDialog();
                    Project.DBContext.SaveChanges();
                }
            }
            else if (param is RunGroup)
            {
                // The run editor is not followed by SaveChanges here. The loop below refreshes
                // ScenarioRuns on each SWMM scenario, because any run group may belong to any
                // scenario.
                SWMRunEditor runEditor = new SWMRunEditor(param as RunGroup) { Owner = Application.Current.MainWindow };
                runEditor.ShowDialog();

                // Reset ScenarioRuns when RunGroups is changed
                foreach (var eachScenario in Project.Scenarios.OfType<ScenarioSWMM>())
                {
                    eachScenario.ScenarioRuns.Refresh();
                }
            }
            else if (param is StormContinuousOtthymo)
            {
                // This test comes before the general Storm test so that continuous Otthymo storms
                // open the continuous viewer. The cast to Storm in this branch shows the type is
                // used as a Storm.
                ContinuousStormViewer rainGaugeView = new ContinuousStormViewer((param as Storm));
                rainGaugeView.Owner = Application.Current.MainWindow;
                rainGaugeView.ShowDialog();
                Project.DBContext.SaveChanges();

            }
            else if (param is Storm)
            {
                // Any other storm opens the general storm viewer, and the context is saved when it
                // closes.
                StormViewer viewer = new StormViewer((param as Storm));
                viewer.Owner = Application.Current.MainWindow;
                viewer.ShowDialog();
                Project.DBContext.SaveChanges();
            }
            else if (param is Flow)
            {
                FlowViewer flowViewer = new FlowViewer((param as Flow));
                flowViewer.Owner = Application.Current.MainWindow;
                flowViewer.ShowDialog();
                Project.DBContext.SaveChanges();
            }
            else if (param is Temperature)
            {
                TemperatureViewer temperatureViewer = new TemperatureViewer((param as Temperature));
                temperatureViewer.Owner = Application.Current.MainWindow;
                temperatureViewer.ShowDialog();
                Project.DBContext.SaveChanges();
            }
            else if (param is Evaporation)
            {
                EvaporationViewer evaporationViewer = new EvaporationViewer((param as Evaporation));
                evaporationViewer.Owner = Application.Current.MainWindow;
                evaporationViewer.ShowDialog();
                Project.DBContext.SaveChanges();
            }
            else if (param is Groundwater)
            {
                GroundwaterViewer groundwaterViewer = new GroundwaterViewer(param as Groundwater);
                groundwaterViewer.Owner = Application.Current.MainWindow;
                groundwaterViewer.ShowDialog();
                Project.DBContext.SaveChanges();
            }
            else if (param is ScenarioComparisons)
            {
                //比较Scenario
                Windows.COtthymo.ScenarioComparison fm = new Windows.COtthymo.ScenarioComparison(param as ScenarioComparisons);
                // The comparison window receives the selected comparisons object. No save follows
                // here.
                fm.Owner = Application.Current.MainWindow;
                fm.ShowDialog();
            }
            else if (param is BusinessObjects.Data.WaterQuality)
            {
                // Water quality entries open the land-cover EMC viewer. No save follows here
                // either.
                LandCoverEMCViewer fm = new LandCoverEMCViewer(param as BusinessObjects.Data.WaterQuality);
                fm.Owner = Application.Current.MainWindow;
                fm.ShowDialog();
            }
            // Refreshes every header view so edited names re-sort under the Name sort
            // descriptions.
            this.RefreshTreeviewCollection();
        }

        /// <summary>
        /// Enables Edit only for Scenario, RunGroup, Storm and RainGroup. For any other parameter
        /// the bound command is disabled, even though the execute method has branches for it.
        /// </summary>
        public bool CanEditItem(object param)
        {
            return param != null && (param is Scenario || param is RunGroup || param is Storm || param is RainGroup);
        }
        #endregion EditItemCommand

        #region StormLibraryCommand
        /// <summary>
        /// Prism DelegateCommand with no parameter and no can-execute test. It always opens the
        /// storm library.
        /// </summary>
        DelegateCommand _stormLibraryCommand = null;
        //打开StormLibrary
        public DelegateCommand StormLibraryCommand
        {
            get
            {
                if (_stormLibraryCommand == null)
                    _stormLibraryCommand = new DelegateCommand(openStormLibrary);

                return _stormLibraryCommand;
            }
        }
        #endregion StormLibraryCommand

        #region DuplicateItemCommand

        VALRENO.Common.RelayCommand _duplicateItemCommand = null;

        public VALRENO.Common.RelayCommand DuplicateItemCommand
        {
            get
            {
                if (_duplicateItemCommand == null)
                    _duplicateItemCommand = new VALRENO.Common.RelayCommand(ExecutedDuplicateItemCommand, CanDuplicateItem);

                return _duplicateItemCommand;
            }
        }

        /// <summary>
        /// Copies the clicked item and adds it to the project. The context is saved after any
        /// branch, and exceptions are only logged. The tree is not refreshed here; bound collection
        /// changes update the views.
        /// </summary>
        public void ExecutedDuplicateItemCommand(object param)
        {
            try
            {
                if (param is Scenario)
                {
                    Windows.ScenarioManagement.DuplicateScenario duplicateScenario
                        = new Windows.ScenarioManagement.DuplicateScenario(param as Scenario);
                    duplicateScenario.Owner = Application.Current.MainWindow;
                    // DuplicateScenario does the cloning. A confirmed dialog displays
                    // ClonedScenario, which also adds it to the project if it is not already
                    // there.
                    if (duplicateScenario.ShowDialog().Value == true)
                    {
                        DisplayScenario(duplicateScenario.ClonedScenario);
                    }
                }
                else if (param is RainGroup)
                {
                    // The clone gets "-Copy" appended once with no uniqueness check. Duplicating
                    // the same group twice therefore gives two groups named "Name-Copy".
                    RainGroup rainGroup = (param as RainGroup).Clone() as RainGroup;
                    rainGroup.Name = rainGroup.Name + "-Copy";
                    Project.RainGroups.Add(rainGroup);
                }
                else if (param is RunGroup)
                {
                    // Run groups are copied the same way, with a single "-Copy" suffix.
                    RunGroup runGroup = (param as RunGroup).Clone() as RunGroup;
                    runGroup.Name = runGroup.Name + "-Copy";
                    Project.RunGroups.Add(runGroup);
                }
                // Flow不可以复制：
                else if (param is Storm)
                {
                    // The owning group is found by RainGroupId. First throws if no group has that
                    // Id, and the surrounding catch logs it.
                    RainGroup rainGroup =
                        Project.RainGroups.Where(group => group.Id == (param as Storm).RainGroupId).First();
                    if (param is StormOtthymo)
                    {
                        StormOtthymo stormCopy = (param as StormOtthymo).Clone() as StormOtthymo;
                        // The copy goes to the end of the group. For example, a group with 3
                        // storms gives the copy Order 4.
                        stormCopy.Order = rainGroup.Storms.Count + 1;
                        rainGroup.Storms.Add(stormCopy);
                    }
                    else if (param is StormContinuousOtthymo)
                    {
                        // Continuous storms are appended the same way. Storm types other than
                        // these two are not copied, but SaveChanges still runs.
                        StormContinuousOtthymo stormCopy = (param as StormContinuousOtthymo).Clone() as StormContinuousOtthymo;
                        stormCopy.Order = rainGroup.Storms.Count + 1;
                        rainGroup.Storms.Add(stormCopy);
                    }
                }
                else if (param is BusinessObjects.Data.WaterQuality )
                {
                    BusinessObjects.Data.WaterQuality waterquality = (param  as BusinessObjects.Data.WaterQuality).Clone() as BusinessObjects.Data.WaterQuality;
                    waterquality.Name = waterquality.Name + "-Copy";
                    Project.WaterQualitys.Add(waterquality);
                }

                // Shared save for every duplicate branch, including the scenario branch.
                Project.DBContext.SaveChanges();
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }
        //深拷贝
        public Storm StormClone(Storm _storm)
        {
            // Reads the source's monitored time series before cloning, so the exact series is
            // written onto the copy below.
            var timeSeries = _storm.MonitoredStormTimeSeries;
            Storm sm = _storm.Clone() as Storm;
            (sm as StormOtthymo).DataSource = Storm.DataSourceType.GIS;
            // A fresh Guid keeps the copy from sharing its identity with the source storm.
            sm.Id = Guid.NewGuid();
            // Writes the captured series onto the copy through SaveTimeSeries with its flag set to
            // false. The copy then gets "-Copy" appended to its name.
            sm.SaveTimeSeries(timeSeries, false);
            sm.Name = sm.Name + "-Copy";
            return sm;
        }

        /// <summary>
        /// Duplicate is enabled for any non-null item that is not a header wrapper.
        /// </summary>
        public bool CanDuplicateItem(object param)
        {
            return param != null && !(param is ProjectCollectionWrapper);
        }

        #endregion DuplicateItemCommand

        #region DeleteItemCommand

        VALRENO.Common.RelayCommand _deleteItemCommand = null;

        public VALRENO.Common.RelayCommand DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null)
                    _deleteItemCommand = new VALRENO.Common.RelayCommand(ExecutedDeleteItemCommand, CanDeleteItem);

                return _deleteItemCommand;
            }
        }

        /// <summary>
        /// Removes the selected item after confirmation. Project-wide saving, the run change notice
        /// and the tree refresh run after all branches, even when the user answers No.
        /// </summary>
        public void ExecutedDeleteItemCommand(object param)
        {
            if (param is Scenario)
            {
                Scenario Scenario = param as Scenario;
                if (param != null)
                {
                    // A scenario with children gets the "delete multiple" question instead of the
                    // single-delete one. Both default to No.
                    if ((param as Scenario).ChildScenarios.Count() > 0)
                    {
                        if (MessageBox.Show(VO3.Properties.Resources.SCENARIOCREATE_Q_DELETE_MULTIPLE,
                                Application.Current.MainWindow.Title,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question,
                                MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            // The scenario is removed from the project first. Then its main pane
                            // is removed from the main view model, so no pane remains for a
                            // deleted scenario.
                            Project.RemoveScenario(Scenario);

                            // dispose the main panes
                            VO3MainViewModel.Singleton.RemoveScenarioMainPane(Scenario);
                        }
                    }
                    else
                    {
                        if (MessageBox.Show(VO3.Properties.Resources.SCENARIOCREATE_Q_DELETE,
                                Application.Current.MainWindow.Title,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question,
                                MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            Project.RemoveScenario(Scenario);
                            VO3MainViewModel.Singleton.RemoveScenarioMainPane(Scenario);
                        }
                    }
                }          
            }
            else if (param is BusinessObjects.Data.WaterQuality )
            {
                // Deletion runs only if the clicked entry is in Project.WaterQualitys. The entry
                // with the same Id is then looked up, and that instance is the one removed.
                if (Project.WaterQualitys.Contains(param as BusinessObjects.Data.WaterQuality))
                 {
                    BusinessObjects.Data.WaterQuality currentWaterQuality = param as BusinessObjects.Data.WaterQuality;
                    BusinessObjects.Data.WaterQuality pwaterQuality =
                        Project.WaterQualitys.Where(item => item.Id == currentWaterQuality.Id).First();
                    if (MessageBox.Show(
                        string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEWATERQUALITY, (currentWaterQuality).Name),
                        Application.Current.MainWindow.Title,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.No) ==
                        MessageBoxResult.Yes)
                    {
                        Project.WaterQualitys.Remove(pwaterQuality);
                    }
                }
            }
            else if (param is ScenarioComparisons)
            {
                if (MessageBox.Show(
                    VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETSCENARIOCOMPARISON,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.ScenarioComparisons.Remove(param as ScenarioComparisons);
                }
            }
            else if (param is RainGroup)
            {
                // A rain group used by a run group cannot be deleted. canDelete reports the
                // blocking run group and the method returns before any save.
                if (!canDelete(param as RainGroup))
                    return;
                if (MessageBox.Show(
                    VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETERAINGAUGEGROUP,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.RainGroups.Remove(param as RainGroup);
                }
            }
            else if (param is RunGroup)
            {
                if (MessageBox.Show(VO3.Properties.Resources.VO3_Q_DELETEITEM,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.RunGroups.Remove(param as RunGroup);
                }
            }
            else if (param is FlowGroup)
            {
                if (MessageBox.Show(VO3.Properties.Resources.VO3_Q_DELETEITEM,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.FlowGroups.Remove(param as FlowGroup);
                }
            }
            else if (param is TimeSeriesGroup)
            {
                if (MessageBox.Show(VO3.Properties.Resources.VO3_Q_DELETEITEM,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.Inflows.Remove(param as TimeSeriesGroup);
                }
            }
            else if (param is TemperatureGroup)
            {
                if (MessageBox.Show(VO3.Properties.Resources.VO3_Q_DELETEITEM,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.TemperatureGroups.Remove(param as TemperatureGroup);
                }
            }
            else if (param is EvaporationGroup)
            {
                if (MessageBox.Show(VO3.Properties.Resources.VO3_Q_DELETEITEM,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.EvaporationGroups.Remove(param as EvaporationGroup);
                }
            }
            else if (param is GroundwaterGroup)
            {
                if (MessageBox.Show(VO3.Properties.Resources.VO3_Q_DELETEITEM,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.GroundwaterGroups.Remove(param as GroundwaterGroup);
                }
            }
            else if (param is Storm)
            {
                Storm currentStorm = param as Storm;
                // The storm's group is found by RainGroupId. First throws if there is none, and
                // this method has no catch around it.
                RainGroup rainGroup =
                    Project.RainGroups.Where(group => group.Id == currentStorm.RainGroupId).First();
                // Only a group's last storm needs the run-group check, because deleting it also
                // deletes the group.
                if (rainGroup.Storms.Count == 1)
                {
                    if (!canDelete(rainGroup, currentStorm))
                        return;
                }
                string msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH, (currentStorm).Name);
                // For the last storm the prompt switches to the message that names both the storm
                // and its group.
                if (rainGroup.Storms.Count == 1)
                {
                    msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH_RAINGROUP, (currentStorm).Name, rainGroup.Name);
                }
                if (MessageBox.Show(msg,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    // The storm is removed from the context's Storms set and from the group's
                    // list, so both the database row and the tree entry go.
                    Project.DBContext.Storms.Remove(currentStorm);
                    rainGroup.Storms.Remove(currentStorm);
                    // An empty group is removed. Otherwise the remaining storms are renumbered
                    // from 1 in list order. For example, deleting the second of orders 1, 2, 3
                    // leaves 1, 2.
                    if (rainGroup.Storms.Count == 0)
                    {
                        Project.RainGroups.Remove(rainGroup);
                    }
                    else
                    {
                        int count = 1;
                        foreach (Storm storm in rainGroup.Storms)
                        {
                            storm.Order = count++;
                        }
                    }
                }
            }
            else if (param is Flow)
            {
                Flow currentFlow = param as Flow;
                // Flows follow the storm pattern without a run-group check. The owning group is
                // found by FlowGroupId, and First throws if it is missing.
                FlowGroup flowGroup =
                     Project.FlowGroups.Where(group => group.Id == currentFlow.FlowGroupId).First();
                string msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH, (currentFlow).Name);
                if (flowGroup.Flows.Count == 1)
                {
                    msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH_RAINGROUP, (currentFlow).Name, flowGroup.Name);
                }
                if (MessageBox.Show(msg,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    // The flow is removed from the context and the group. An empty group is
                    // removed, otherwise the flows are renumbered from 1.
                    Project.DBContext.Flows.Remove(currentFlow);
                    flowGroup.Flows.Remove(currentFlow);
                    if (flowGroup.Flows.Count == 0)
                    {
                        Project.FlowGroups.Remove(flowGroup);
                    }
                    else
                    {
                        int count = 1;
                        foreach (Flow flow in flowGroup.Flows)
                        {
                            flow.Order = count++;
                        }
                    }
                }
            }
            else if (param is Temperature)
            {
                Temperature currentTemperature = param as Temperature;
                // Temperatures follow the flow pattern: look up the owning group, confirm, remove,
                // then either drop the empty group or renumber from 1.
                TemperatureGroup temperatureGroup =
                     Project.TemperatureGroups.Where(group => group.Id == currentTemperature.TemperatureGroupId).First();
                string msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH, (currentTemperature).Name);
                if (temperatureGroup.Temperatures.Count == 1)
                {
                    msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH_RAINGROUP, (currentTemperature).Name, temperatureGroup.Name);
                }
                if (MessageBox.Show(msg,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.DBContext.Temperatures.Remove(currentTemperature);
                    temperatureGroup.Temperatures.Remove(currentTemperature);
                    if (temperatureGroup.Temperatures.Count == 0)
                    {
                        Project.TemperatureGroups.Remove(temperatureGroup);
                    }
                    else
                    {
                        int count = 1;
                        foreach (Temperature temperature in temperatureGroup.Temperatures)
                        {
                            temperature.Order = count++;
                        }
                    }
                }
            }
            else if (param is Evaporation)
            {
                Evaporation currentEvaporation = param as Evaporation;
                // Evaporation records follow the same pattern, keyed by EvaporationGroupId.
                EvaporationGroup evaporationGroup =
                     Project.EvaporationGroups.Where(group => group.Id == currentEvaporation.EvaporationGroupId).First();
                string msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH, (currentEvaporation).Name);
                if (evaporationGroup.Evaporations.Count == 1)
                {
                    msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH_RAINGROUP, (currentEvaporation).Name, evaporationGroup.Name);
                }
                if (MessageBox.Show(msg,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.DBContext.Evaporations.Remove(currentEvaporation);
                    evaporationGroup.Evaporations.Remove(currentEvaporation);
                    if (evaporationGroup.Evaporations.Count == 0)
                    {
                        Project.EvaporationGroups.Remove(evaporationGroup);
                    }
                    else
                    {
                        int count = 1;
                        foreach (Evaporation evaporation in evaporationGroup.Evaporations)
                        {
                            evaporation.Order = count++;
                        }
                    }
                }
            }
            else if (param is Groundwater)
            {
                Groundwater currentGroundwater = param as Groundwater;
                // Groundwater records follow the same pattern, keyed by GroundwaterGroupId.
                GroundwaterGroup groundwaterGroup =
                     Project.GroundwaterGroups.Where(group => group.Id == currentGroundwater.GroundwaterGroupId).First();
                string msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH, (currentGroundwater).Name);
                if (groundwaterGroup.Groundwaters.Count == 1)
                {
                    msg = string.Format(VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DELETEHYETOGRAPH_RAINGROUP, (currentGroundwater).Name, groundwaterGroup.Name);
                }
                if (MessageBox.Show(msg,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) ==
                    MessageBoxResult.Yes)
                {
                    Project.DBContext.Groundwaters.Remove(currentGroundwater);
                    groundwaterGroup.Groundwaters.Remove(currentGroundwater);
                    if (groundwaterGroup.Groundwaters.Count == 0)
                    {
                        Project.GroundwaterGroups.Remove(groundwaterGroup);
                    }
                    else
                    {
                        int count = 1;
                        foreach (Groundwater groundwater in groundwaterGroup.Groundwaters)
                        {
                            groundwater.Order = count++;
                        }
                    }
                }
            }
            // Runs after every branch, including declined prompts and unmatched parameters. It
            // persists any removals and then refreshes the run-dependent state and the tree.
            Project.DBContext.SaveChanges();
            Scenario.ActiveScenario.onCurrentRunChanged();
            this.RefreshTreeviewCollection();
        }

        /// <summary>
        /// 在删除RainGroup的时候，检查是否RainGroup用在了RunGroup中
        /// </summary>
        private bool canDelete(RainGroup rain, Storm storm = null)
        {
            // Scans all run groups and stops at the first one whose RainGroup is this group,
            // comparing by reference. It shows a message and returns false. With no match it
            // returns true.
            foreach (RunGroup Item in Project.RunGroups)
            {
                if (Item.RainGroup == rain)
                {
                    string msg = string.Format(
                        VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_CANTDELETERAINGROUP,
                        rain.Name,
                        Item.Name);
                    // When a storm is passed, the message is formatted with the storm name, group
                    // name and run name in that order.
                    if (storm != null)
                    {
                        msg = string.Format(
                         VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_CANTDELETERAINGROUP,
                         storm.Name,
                         rain.Name,
                         Item.Name);
                    }
                    // This message uses the Windows Forms MessageBox rather than the WPF one used
                    // elsewhere in this class.
                    System.Windows.Forms.MessageBox.Show(msg, Application.Current.MainWindow.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Delete is enabled for any non-null item that is not a header wrapper. Types without a
        /// delete branch still reach the final save and refresh.
        /// </summary>
        public bool CanDeleteItem(object param)
        {
            return param != null && !(param is ProjectCollectionWrapper);
        }
        #endregion DeleteItemCommand

        #region SetAsDefaultScenarioCommand
        VALRENO.Common.RelayCommand _setAsDefaultScenarioCommand = null;

        public VALRENO.Common.RelayCommand SetAsDefaultScenarioCommand
        {
            get
            {
                if (_setAsDefaultScenarioCommand == null)
                    _setAsDefaultScenarioCommand = new VALRENO.Common.RelayCommand(ExecutedSetAsDefaultScenarioCommand,
                                                                                CanExecuteSetAsDefaultScenarioCommand);
                return _setAsDefaultScenarioCommand;
            }
        }

        /// <summary>
        /// Marks the clicked scenario as the project's default. The Project setter uses this
        /// scenario first when the project is loaded again. Non-scenario parameters are ignored,
        /// and exceptions are logged.
        /// </summary>
        public void ExecutedSetAsDefaultScenarioCommand(object sender)
        {
            try
            {
                if (sender is Scenario)
                {
                    this.Project.DefaultScenario = sender as Scenario;
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }

        }

        /// <summary>
        /// Enables the command only for scenario nodes.
        /// </summary>
        public bool CanExecuteSetAsDefaultScenarioCommand(object sender)
        {
            return sender is Scenario;
        }
        #endregion

        #region DisplayScenario
        /// <summary>
        /// Opens the scenario's document pane, creating it if needed. Callers may pass a scenario
        /// the project does not hold yet, for example a new or cloned one, because it is added here
        /// first.
        /// </summary>
        public void DisplayScenario(Scenario scenario)
        {
            // IndexOf returns -1 when the scenario is not in the project, so a new scenario is
            // added before its pane is built.
            if (Project.Scenarios.IndexOf(scenario) == -1)
            {
                Project.AddScenario(scenario);
            }

            // At most one pane is reused per scenario. The first ScenarioMainViewModel whose
            // Scenario matches is taken.
            ScenarioMainViewModel scenarioPane =
                VO3MainViewModel.Singleton
                    .DocumentPanes
                    .OfType<ScenarioMainViewModel>()
                    .Where(item => item.Scenario == scenario)
                    .FirstOrDefault();

            // When no pane exists, one is created and added to DocumentPanes in a single step. In
            // both cases the pane then becomes the active pane.
            if (scenarioPane == null)
                VO3MainViewModel.Singleton.DocumentPanes.Add(scenarioPane = new ScenarioMainViewModel(scenario));

            VO3MainViewModel.Singleton.ActivePane = scenarioPane;
        }

        /// <summary>
        /// Lets each scenario pane run PaneClosing, then empties DocumentPanes completely,
        /// including panes of any other type.
        /// </summary>
        public void CloseAllDockableWindows()
        {
            foreach (ScenarioMainViewModel scenarioPane in VO3MainViewModel.Singleton
                    .DocumentPanes
                    .OfType<ScenarioMainViewModel>())
            {
                scenarioPane.PaneClosing();
            }

            VO3MainViewModel.Singleton.DocumentPanes.Clear();
        }
        #endregion

        #region Setup/Refresh TreeviewCollection
        /// <summary>
        /// Rebuilds the tree for the current project. Which headers appear depends on the project
        /// type: scenarios, rain and water quality always; climate, flow and comparisons for
        /// Otthymo only; runs for SWMM and MicroDrainage. A header that is left out keeps any
        /// collection from an earlier project.
        /// </summary>
        public void SetupTreeViewCollection()
        {
            // The root list is cleared and each header gets a fresh ListCollectionView over the
            // current project's collections. Headers are added in this fixed order.
            this.TreeviewCollection.Clear();
            ListCollectionView ScenarioView = new ListCollectionView(_project.Scenarios);
            // Only root scenarios, those without a ParentScenario, are shown at the top level.
            // Null items pass the filter so the cast never runs on null.
            ScenarioView.Filter = item => item == null || ((item as Scenario).ParentScenario == null);
            // Scenarios and rain groups sort with NaturalComparer. The other headers use plain
            // ascending Name sort descriptions.
            ScenarioView.CustomSort = new NaturalComparer();//自然对比
            _scenarioGroup.Collection = ScenarioView;
            this.TreeviewCollection.Add(_scenarioGroup);

            ListCollectionView rainView = new ListCollectionView(this.Project.RainGroups);
            rainView.CustomSort = new NaturalComparer();
            _rainGroup.Collection = rainView;
            this.TreeviewCollection.Add(_rainGroup);

            // Water quality, scenarios and rain are shown for every project type.
            ListCollectionView waterquality = new ListCollectionView(this.Project.WaterQualitys);
            waterquality.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _waterquality.Collection = waterquality;
            this.TreeviewCollection.Add(_waterquality);

            // This is an exact match on Otthymo. A project of type All therefore shows only
            // scenarios, rain and water quality, even though drag and drop accept climate and flow
            // data for All.
            if (Project.Type == ProjectType.Otthymo)
            {
                ListCollectionView temperatureView = new ListCollectionView(this.Project.TemperatureGroups);
                temperatureView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                _temperatureGroup.Collection = temperatureView;
                this.TreeviewCollection.Add(_temperatureGroup);

                ListCollectionView evaporationView = new ListCollectionView(this.Project.EvaporationGroups);
                evaporationView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                _evaporationGroup.Collection = evaporationView;
                this.TreeviewCollection.Add(_evaporationGroup);

                ListCollectionView groundwaterView = new ListCollectionView(this.Project.GroundwaterGroups);
                groundwaterView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                _groundwaterGroup.Collection = groundwaterView;
                this.TreeviewCollection.Add(_groundwaterGroup);

                ListCollectionView FlowView = new ListCollectionView(this.Project.FlowGroups);
                FlowView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                _flowGroup.Collection = FlowView;
                this.TreeviewCollection.Add(_flowGroup);

                ListCollectionView scenarioView = new ListCollectionView(this.Project.ScenarioComparisons);
                scenarioView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                _scenarioComparison.Collection = scenarioView;
                this.TreeviewCollection.Add(_scenarioComparison);
            }

            // Runs are shown only for SWMM and MicroDrainage projects.
            if (Project.Type == ProjectType.SWMM || Project.Type == ProjectType.MicroDrainage)
            {
                ListCollectionView runView = new ListCollectionView(this.Project.RunGroups);
                // Runs are sorted by their scenario's name first and by their own name second,
                // which groups runs of the same scenario together.
                runView.SortDescriptions.Add(new SortDescription("Scenario.Name", ListSortDirection.Ascending));
                runView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                _runGroup.Collection = runView;
                this.TreeviewCollection.Add(_runGroup);
            }
        }

        /// <summary>
        /// Calls Refresh on each header's view so filters and sorts are applied again after project
        /// collections change. Headers whose Collection is still null are skipped.
        /// </summary>
        public void RefreshTreeviewCollection()
        {
            foreach (var group in this.TreeviewCollection)
            {
                if (group.Collection != null)
                    group.Collection.Refresh();
            }
        }
        #endregion

    }
}
