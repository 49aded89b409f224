/*
 * Bundles the snow, initial-abstraction, soil and time-step parameter groups into one serialized
 * Glyph. Its GenerateParameters concatenates their arrays in that fixed order. Each group is
 * created by its field initializer, and only the time-step getter recreates its group when the
 * field is null.
 */
using System.Collections.Generic;
using System.Linq;
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
  [DataContract]
  public class ContinuousOtthymoEngineParameters : Glyph
  {
    [DataMember]
    private COtthymo.Parameters.SnowParameters _snowParameters = new SnowParameters();
    public SnowParameters SnowParameters
    {
      get
      {
        return _snowParameters;
      }
    }

    [DataMember]
    private InitialAbstractionParameters _initialAbstractionParameters = new InitialAbstractionParameters();
    public InitialAbstractionParameters InitialAbstractionParameters
    {
      get
      {
        return _initialAbstractionParameters;
      }
    }

    [DataMember]
    private SoilParameters _soilParameters = new SoilParameters();
    public SoilParameters SoilParameters
    {
      get { return _soilParameters; }
    }

    [DataMember]
    private TimeStepParameters _timeStepParameters = new TimeStepParameters();
    public TimeStepParameters TimeStepParameters
    {
      get {
        // DataContractSerializer does not run field initializers, so a deserialized instance can
        // hold null here. This getter rebuilds the object in that case.
        if (_timeStepParameters == null) _timeStepParameters = new TimeStepParameters();
        return _timeStepParameters; 
      }
    }

    public override float[] GenerateParameters()
    {
      // Clearing first keeps repeated calls from piling values onto the inherited Parameters list.
      Parameters.Clear();
      Parameters.AddRange(SnowParameters.GenerateParameters());
      Parameters.AddRange(InitialAbstractionParameters.GenerateParameters());
      Parameters.AddRange(SoilParameters.GenerateParameters());
      Parameters.AddRange(TimeStepParameters.GenerateParameters());

      return Parameters.ToArray();
    }
  }
}
