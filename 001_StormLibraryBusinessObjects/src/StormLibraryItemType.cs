/*
 * Enumerates every kind of storm library tree item: groups, locations, IDF, monitored storms, each
 * design-storm method, each gauge kind paired with its monitored record kind, and water quality.
 * Values are implicit from 0, so Group is 0 and WaterQuality is 18.
 */
using System;
using System.Data.SQLite;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using System.Data.SqlClient;
using System.Security;
using System.Security.Principal;
using ThirdParty.Logger;
using StormLibrary.BusinessObjects.Properties;
using System.Text.RegularExpressions;
using System.Data.Entity.Core.Objects;
using Microsoft.Win32;
using System.Windows;

namespace StormLibrary.BusinessObjects
{
   public enum StormLibraryItemType
   {
      Group,
      Location,
      IDF,
      MonitoredStorm,
      /// <summary>
      /// These values differ from DesignStormType: here DesignStormChicago is 4, but
      /// DesignStormType.Chicago is 1, so the two enums cannot be cast into each other.
      /// </summary>
      DesignStormChicago,
      DesignStormMass,
      DesignStormAES,
      DesignStormSCS,
      DesignStormRead,
      DesignStormManualInput,
      TemperatureGauge,
      MonitoredTemperature,
      FlowGauge,
      MonitoredFlow,
      EvaporationGauge,
      MonitoredEvaporation,
      GroundwaterGauge,
      MonitoredGroundwater,
      WaterQuality
   }
}
