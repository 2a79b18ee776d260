/// <summary>
/// Delegate receiving a proto's data together with a stage id and the total number of stages.
/// </summary>
public delegate void ConstructionStageHandler (SVDataScript protoData, int stageId, int numStages);
