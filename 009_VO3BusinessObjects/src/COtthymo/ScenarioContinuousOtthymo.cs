/*
 * Defines the scenario type for continuous Otthymo projects. It builds on ScenarioOtthymo and
 * passes the project straight to the base constructor. Its only behaviour of its own is the list
 * of command types this kind of scenario offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.LID;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.Utility;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Otthymo;

namespace VO3.BusinessObjects.COtthymo
{
    /// <summary>
    /// DataContract lets DataContractSerializer serialize the type, and DisplayName gives its
    /// readable name.
    /// </summary>
    [DataContract]
    [DisplayName("Scenario Continuous Otthymo")]
    public class ScenarioContinuousOtthymo : ScenarioOtthymo
    {
        public ScenarioContinuousOtthymo(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// The iterator is lazy and produces the same sixteen specific types in a fixed order on
        /// each enumeration.
        /// </summary>
        public override IEnumerable<Type> GetCommandTypes()
        {
            yield return typeof(Raingauge);
            yield return typeof(NasHyd);
            yield return typeof(StandHyd);
            yield return typeof(AddHyd);
            yield return typeof(Junction);
            yield return typeof(RouteChannel);
            yield return typeof(RouteReservoir);
            yield return typeof(RouteWetland);
            yield return typeof(SoakawayPit);
            yield return typeof(Chamber);
            yield return typeof(Pavement);
            yield return typeof(RainGarden);
            yield return typeof(GreenRoof);
            yield return typeof(Bioretention);
            yield return typeof(EnhancedSwale);
            yield return typeof(ReadHyd);

            // The general Glyph type comes last, after every specific command type.
            yield return typeof(Glyph);
        }
    }
}
