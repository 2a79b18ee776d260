/// <summary>
/// Method for showing the UI for joining a specific Alliance
/// </summary>
/// <param name="allianceInfo">Alliance that will be joining.</param>
/// <param name="callback">Callback to call when the join has been completed/denied.</param>
public delegate void AllianceV2JoinAllianceHandler(AllianceInfo allianceInfo, AllianceResultCallback callback);

/// <summary>
/// Method that handles the report player button being clicked
/// </summary>
public delegate void AllianceV2ReportPlayerHandler(AllianceV2CommonPlayerCard sender, UnityEngine.Transform buttonTransform);

/// <summary>
/// Method that handles the report alliance button being clicked.
/// </summary>
public delegate void AllianceV2ReportAllianceHandler(object sender, AllianceInfo alliance, UnityEngine.Transform buttonTransform);

/// <summary>
/// Method that handles the report chatmessage button being clicked.
/// </summary>
public delegate void AllianceV2ReportChatMessageHandler(object sender, AllianceChatMessage message, UnityEngine.Transform buttonTransform);

/// <summary>
/// Method that handles the report invite button being clicked.
/// </summary>
public delegate void AllianceV2ReportInviteHandler(AllianceV2InviteCard sender, UnityEngine.Transform buttonTransform);

/// <summary>
/// Callback type for alliance asynchronous interactions which have some potential result which needs to be conveyed
/// </summary>
/// <param name="result">Result.</param>
public delegate void AllianceResultCallback(Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs result);

/// <summary>
/// Callback type for a request to get a generic list of alliances.
/// </summary>
/// <param name="result">Result.</param>
/// <param name="alliances">List of Alliances</param>
public delegate void GetAllianceListCallback(Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs result, System.Collections.Generic.List<AllianceInfo> alliances);
