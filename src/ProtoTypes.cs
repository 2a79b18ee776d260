/*
 * Shared enums for phases, tasks, events, quests, sounds, text replacement and ruins, plus the
 * signature of expression functions.
 */
using System;


public enum PhaseStates
{
    Locked,
    Unlocked,
    InProgress,
    Complete,
};

public enum TaskState
{
    Locked,
    InProgress,
    Complete,
};

public enum ProtoEventV2State
{
    Live,
    Stripped,
};

public delegate object ProtoExpressionFunction(ProtoExpressionEvalContext evalContext, object[] args);

public enum ProtoQuestState
{
    Idle,
    /// <summary>
    /// Available aliases Idle, so both name the value 0 and Active is 1.
    /// </summary>
    Available = Idle,
    Active,
    Complete,
};

public enum ProtoSoundGroup
{
    music,
    fx,
    vehicle,
    doober,
    /// <summary>
    /// The last member equals the number of groups before it, 4.
    /// </summary>
    kProtoSoundGroupCount,
};

public enum ReplacementType
{
    String,
    Timer,
    Number,
    Locale,
    Token,
    DateTime,
};

public enum RuinType
{
    FarmScene,
    PrizedAnimal,
};
