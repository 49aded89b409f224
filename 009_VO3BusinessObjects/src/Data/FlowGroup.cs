/*
 * Groups flows on a climate-group base and exposes them as its time series collection. It adds
 * cloning with fresh Ids, validation messages per column, lookup or creation by name in a project,
 * and creation of a flow from a series. CreateFlow builds a flow, appends it to Flows and then
 * writes its series through Flow.SaveTimeSeries.
 */
using VALRENO;
using GIS.BusinessObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Properties;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Controls.WpfPropertyGrid.Metadata;
using ThirdParty.Logger;
using System.Data.SQLite;
using System.Data;

namespace VO3.BusinessObjects.Data
{
	[Serializable]
	[DataContract(IsReference = true)]
	[KnownType(typeof(Flow))]
	public class FlowGroup : ClimateGroup
	{
		#region Class Content

		
		[DataMember]
		private ObservableCollection<Flow> _flows;

		#endregion Declarations

		public FlowGroup()
            : base() { }

		public FlowGroup(string name, string description = "")
            : base(name, description)
		{
		}

		[NotMapped]
		public override IEnumerable<TimeSeriesData> TimeSeriesDataCollection
		{
			get
			{
				return this.Flows;
			}
		}

		public virtual ObservableCollection<Flow> Flows
		{
			// Created on demand so callers never get null, even when deserialization, which skips
			// constructors, leaves the field empty.
			get { return _flows ?? (_flows = new ObservableCollection<Flow>()); }
			set
			{
				if (value == _flows) return;
				_flows = value;
				this.OnPropertyChanged("Flows");
			}
		}

		public override VALRENOObject Clone()
		{
			FlowGroup flowGroup = base.Clone() as FlowGroup;
			flowGroup.Id = Guid.NewGuid();
			// Each flow in the copy gets a new Id, and its Order is renumbered 1, 2, 3… in
			// collection order, so gaps in the source order close up.
			int order = 1;
			foreach (Flow flow in flowGroup.Flows)
			{
				flow.Id = Guid.NewGuid();
				flow.Order = order++;
			}
			return flowGroup;
		}

		public override String this[String columnName]
		{
			get
			{
				// A null or empty columnName checks every rule; otherwise only Name or Flows is
				// checked. Example: if the second flow reports errors, the output has the line
				// "Flows - 2 - <flow name>" followed by that flow's own Error text.
				StringBuilder errors = new StringBuilder();

				if (string.IsNullOrEmpty(columnName) || columnName == "Name")
					if (string.IsNullOrEmpty(this.Name))
						errors.AppendLine(VO3.BusinessObjects.Properties.Resources.SCENARIO_E_NAME);

				if (string.IsNullOrEmpty(columnName) || columnName == "Flows")
                {
					if (this.Flows.Count == 0)
						errors.AppendLine(Resources.RAINGROUP_E_STORMREQUIRED);
					else
					{
						foreach (Flow item in this.Flows)
						{							
							var itemErrors = item.Error;
							if (!string.IsNullOrWhiteSpace(itemErrors))
							{
								errors.AppendLine(string.Format(
										"Flows - {0} - {1}",
											(this.Flows.IndexOf(item) + 1), item.Name));
								errors.Append(itemErrors);
							}
                        }
					}
				}

				return errors.ToString();
			}
		}

		public static FlowGroup GetOrCreate(string name, Scenario scenario)
		{
			FlowGroup flowGroup;
			try
			{
				// Takes the last group with the exact, case-sensitive name, so among duplicates
				// the one furthest down the list wins.
				flowGroup = scenario.Project.FlowGroups.Where( item => item.Name == name ).LastOrDefault();
				if (flowGroup == null)
				{
					flowGroup = new FlowGroup(name, "");
					scenario.Project.FlowGroups.Add(flowGroup);
				}
			}
			catch (Exception ex)
			{
				// Any failure, such as a null scenario or project, yields null instead of a throw.
				flowGroup = null;
				Logger.Log.Debug(ex);
			}
			return flowGroup;
		}

		public int CreateFlow(List<FlowTimeSeries> _monitoredflowtimeseries)
		{
			Flow flow = new Flow(Name, Description);
			// Order is count plus one, so in a group holding 3 flows the new one gets Order 4; the
			// flow also takes the group's name and description.
			flow.Order = Flows.Count + 1;
			this.Flows.Add(flow);			
			flow.SaveTimeSeries(_monitoredflowtimeseries);
			return flow.Order;
		}

	}
}
