/*
 * Queues outgoing DAPI calls, sends them in batched HTTP requests while online, and saves selected
 * tracking calls to two files while offline. Callers add calls through the Call overloads. Update
 * runs per frame and schedules a network check every few seconds, and the check's result triggers
 * CheckInternetConnectionAndFlush. When online, saved calls are read back into the queue and
 * sendable calls are grouped into requests of limited size. Within each request, logCount calls
 * that share a zid are merged into logMultiCount calls, and a token built from the current context
 * is attached. When offline, the queue is emptied into files or failed back to the callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using System.IO;
using System.Collections;

namespace Legacy.Wellezo.Dravalin {
public class DapiClientV2 
{
	/// <summary>
	/// Maximum number of track.logCount entries that ConvertToMultiLogCount merges into one
	/// track.logMultiCount call.
	/// </summary>
	public static int LogMultiCountLimit = 100;
	/// <summary>
	/// Seconds between the network checks that Update schedules.
	/// </summary>
	public static float DapiRequestFlushInterval = 5.0f;

	private static string saveStatsTrackerKey = "saveStatsTrackerKey";
	private static string tempSaveStatsTrackerKey = "tempSaveStatsTrackerKey";
	/// <summary>
	/// Cap on records kept in the temp save file; the oldest records beyond it are dropped and
	/// reported through CallsLost.
	/// </summary>
	public static int DapiCallsToBatch = 2000;
	/// <summary>
	/// Cap on records kept in the main save file, applied the same way as the temp file cap.
	/// </summary>
	public static int DapiCallsToBatchNoDrop = 2000;
	/// <summary>
	/// Maximum calls per DapiRequestV2; a flush with more sendable calls splits them across several
	/// requests.
	/// </summary>
	public static int MaxCallsOneBatch = 100;

	public enum DapiContext {
		Public,
		User,
		App};

	private static DapiClientV2 instance;

	/// <summary>
	/// Raised by SaveStatsToFile with the milestone name and a count: the records dropped to stay
	/// under the cap plus the values of earlier lost-stat records removed from the file.
	/// </summary>
	public event Action<string, int> CallsLost;

	/// <summary>
	/// Gets the singleton instance. Please do not call in any static initialization code; use explicit initialization.
	/// </summary>
	/// <value>The singleton.</value>
	public static DapiClientV2 Singleton 
	{
		get
		{
			// Created lazily on first access; the constructor hooks Update into the per-frame
			// callback, so polling starts the first time this getter is used.
			if (instance == null)
				instance = new DapiClientV2();
			return instance;
		}
	}
		
	public string Version {
		get { return "1.2";}
	}

	public long Zid {
		// Returns -1 when no session is set, as after SetToPublic.
		get { return CurrentSessionObject != null ? CurrentSessionObject.Zid : -1; }
	}
	public string PlayerId {
		get { return CurrentSessionObject != null ? CurrentSessionObject.PlayerId : null; }
	}
	
	public WellezoUsersession CurrentSessionObject { get; protected set; }
	
	/**
	 * Use this function to get access to the current context
	 */
	public DapiContext Context { get; protected set; }
	private string appSecret = null;
	/// <summary>
	/// Starts at the default DateTime, which is the minimum value, so the first Update always runs
	/// a network check.
	/// </summary>
	private DateTime nextFlush;
	/// <summary>
	/// Pending calls. Call and AddQueuedStatsToBatchedCalls fill this list;
	/// CheckInternetConnectionAndFlush drains it, or SaveQueuedStatsToNonvolatileStorage moves it
	/// to files.
	/// </summary>
	private List<DapiCallV2> batchedDapiCalls = new List<DapiCallV2>(0);
	/// <summary>
	/// Requests sent but not yet answered; each DapiRequestV2 removes itself through
	/// RemoveInProgressRequest once its response is handled.
	/// </summary>
	private List<DapiRequestV2> inProgressRequests = new List<DapiRequestV2>(0);
	
	public DapiClientV2() 
	{
		Context = DapiContext.Public;
		DRAVALINComponent.PerFrameUpdate += Update;
	}

	/*
	 * Used to create the "token" object used by DAPI for authentication.
	 */
	public Dictionary<string, object> BuildToken() 
	{
		Dictionary<string, object> token = null;
		
		// Public context yields null, and DapiRequestV2 then leaves the "t" field out of the
		// payload. App and User both read CurrentSessionObject, so a session must be set before
		// flushing in those contexts.
		switch (Context)
		{
		case DapiContext.Public:
			break;
			
		case DapiContext.App:
			token = new Dictionary<string, object>();
			token.Add ("a", WellezoConstants.AppId == null ? "" : WellezoConstants.AppId);
			token.Add ("n", (int)CurrentSessionObject.SnId);
			// The app secret comes from SetToAppContext and stays null if that was never called.
			token.Add ("as", appSecret);
			break;
		
		case DapiContext.User:
			// A user call cannot be authenticated without a session token, so the whole flush that
			// builds this token throws instead of sending.
			if (CurrentSessionObject.SessionToken.Length == 0)
			{
				throw new Exception("Please authenticate with DAPI by registering your device before calling usercontext based dapi calls.");
			}
			
			token = new Dictionary<string, object>();
			token.Add ("a", WellezoConstants.AppId == null ? "" : WellezoConstants.AppId);
			token.Add ("n", (int)CurrentSessionObject.SnId);
			token.Add ("u", CurrentSessionObject.Zid);
			
			// Facebook sessions send the token wrapped as {"access_token": token}; other networks
			// send the bare string.
			if (CurrentSessionObject.SnId == ZDKSNID.Facebook)
			{
				Dictionary<string, string> sDict = new Dictionary<string, string>();
				sDict.Add("access_token", CurrentSessionObject.SessionToken);
				token.Add("s", sDict);
			}
			else
			{
				token.Add("s", CurrentSessionObject.SessionToken);
			}
			break;
		}
		return token;
	}
	
	/// <summary>
	/// Clearing the session also means saved stats are not reloaded on the next online flush,
	/// because that step needs a session.
	/// </summary>
	public void SetToPublic() {
		Context = DapiContext.Public;
		CurrentSessionObject = null;
	}
	
	/// <summary>
	/// Keeps the current session, because the App token still reads its SnId.
	/// </summary>
	public void SetToAppContext(string secret)
	{
		Context = DapiContext.App;
		appSecret = secret;
	}
	
	public void SetToUserContext(WellezoUsersession currSession)
	{
		Context = DapiContext.User;
		CurrentSessionObject = currSession;
	}

	public static Dictionary<string, object> ParamsToHash(params object[] args){
		Dictionary<string, object> retVal = new Dictionary<string, object>();

		// Walks the arguments as key/value pairs: ParamsToHash("level", 3, "when", someDate) gives
		// {"level": 3, "when": date text in dd/MM/yyyy HH:mm:ss}. An odd argument count throws,
		// and a repeated key throws from Dictionary.Add.
		for (int a = 0; a < args.Length; a += 2) {
			if (a + 1 < args.Length) {
				string key = WellezoConvert.ToStringInvariant (args [a]);
				object value = args [a + 1];
				if (value is DateTime) {
					value = WellezoConvert.ToStringInvariant ((DateTime)value, "dd/MM/yyyy HH:mm:ss");
				}
				retVal.Add (key, value);
			} else {
				throw new Exception ("Incorrect params sent, params should come in the format: key1 , value1, key2, value2, ...");
			}
		}

		return retVal;

	}

    [ObsoleteAttribute("Use CallImmediate, CallBatched, or Call with the sendImmediately parameter to make your code more clear.")]
	public void Call(string method, Dictionary<string, object> arguments, DapiResponseCallback callback) {
        Call(method, string.Empty, arguments, false /* sendImmediately */, callback);
	}

    public void CallImmediate(string method, Dictionary<string, object> arguments, DapiResponseCallback callback) {
        Call(method, string.Empty, arguments, true /* sendImmediately */, callback);
    }

    public void CallBatched(string method, Dictionary<string, object> arguments, DapiResponseCallback callback) {
        Call(method, string.Empty, arguments, false /* sendImmediately */, callback);
    }

    [ObsoleteAttribute("Use Call with the sendImmediately parameter to make your code more clear.")]
    public void Call(string method, string callCategory, Dictionary<string, object> arguments, DapiResponseCallback callback) {
        Call(method, callCategory, arguments, false /* sendImmediately */, callback);
    }

	/// <summary>
	/// Every overload ends here or in Call(DapiCallV2, bool). The call is only queued, and it is
	/// sent on the next flush.
	/// </summary>
	public void Call(string method, string callCategory, Dictionary<string, object> arguments, bool sendImmediately, DapiResponseCallback callback)
	{
		DapiCallV2 call = new DapiCallV2(method, arguments, callCategory, callback);
		batchedDapiCalls.Add(call);

		// An immediate flush sends the whole queue, not just this call; when offline it instead
		// moves every queued call to disk or fails its callback.
		if (sendImmediately)
		{
			// flush immediately for low latency calls
			CheckInternetConnectionAndFlush();
		}
	}
	
	public void Call(DapiCallV2 call, bool sendImmediately)
	{
		batchedDapiCalls.Add(call);

		if (sendImmediately)
		{
			// flush immediately for low latency calls
			CheckInternetConnectionAndFlush();
		}
	}
	
	private bool IsDataExisted(string dataPath) {
		return File.Exists(dataPath);
	}
	
	// Get contents from file.
	private string[] GetDataContents(string dataPath) {
		try 
		{
			// Returns one string per line; any I/O failure yields null, so callers check for null
			// before parsing.
			return File.ReadAllLines(dataPath);
		} 
		catch (Exception) 
		{
			return null;
		}
	}
	
	// Delete file.
	private void DeleteData(string dataPath) {
		if (File.Exists(dataPath))
			File.Delete(dataPath);
	}
	
	//Write data.
	private bool WriteDataContents(string contents, string dataPath) {
		try 
		{
			// Replaces any existing file; false means the write failed.
			File.WriteAllText(dataPath, contents);
			return true;
		} 
		catch (Exception) 
		{
			return false;
		}
	}
	
	// --------------------------------------------------------------------------------------------

	/// <summary>
	/// Called each frame to periodically check the connection and flush queued calls
	/// </summary>
	public void Update() 
	{
		// Runs at most once per DapiRequestFlushInterval. The next deadline is set before the
		// check starts, so later frames do not start another check until that time passes.
		if (SVDateTime.Now >= this.nextFlush)
		{
			this.nextFlush = SVDateTime.Now.AddSeconds(DapiRequestFlushInterval);
			
			// get the latest network connection status
			NetStatus.CheckNow ();
			// Removing the handler before adding it keeps a single subscription, even if several
			// checks start before one reports back.
			NetStatus.ConnectionUpdated -= OnGetLatestNetStatus;
			NetStatus.ConnectionUpdated += OnGetLatestNetStatus;
		}
	}
	
	// this is called when the callback is triggered
	private void OnGetLatestNetStatus() {
		
		// Unsubscribes itself, so each network check leads to one flush.
		NetStatus.ConnectionUpdated -= OnGetLatestNetStatus;
		
		CheckInternetConnectionAndFlush();
	}
	
	public void CheckInternetConnectionAndFlush() {

		if (NetStatus.IsOnline())
		{
			string saveDataFilePath = this.QueuedSaveStatsFilePath;
			string tempSaveDataFilePath = this.QueuedTempSaveStatsFilePath;
			
			// if the session object exists, recover stats saved, as a batch this time
			if (this.CurrentSessionObject != null)
			{
				// Each file is deleted after it is read, even when it was empty or unreadable; any
				// readable contents are now in the in-memory queue.
				if (IsDataExisted(saveDataFilePath))
				{
					string[] contents = GetDataContents(saveDataFilePath);
					if(contents != null && contents.Length > 0)
						AddQueuedStatsToBatchedCalls(contents);

					DeleteData(saveDataFilePath);
				}
				
				if (IsDataExisted(tempSaveDataFilePath))
				{
					string[] contents = GetDataContents(tempSaveDataFilePath);
					if(contents != null && contents.Length > 0)
						AddQueuedStatsToBatchedCalls(contents);
					
					DeleteData(tempSaveDataFilePath);
				}
			}



			List<DapiCallV2> calls = null;
			// Calls reloaded from the files above are already in the queue at this point, so they
			// go out in this same flush.
			for (int i = 0; i < batchedDapiCalls.Count; ++i)
			{
				DapiCallV2 call = batchedDapiCalls[i];

				// allow calls to decrement their delay to being sent
				call.Update(this);

				// skip over calls that have been delayed;
				if (call.CanSendNow(this))
				{

					if(calls == null)
						calls = new List<DapiCallV2>(0);

					calls.Add(call);
					// Removing at i and stepping back keeps the loop on the next element, which
					// has shifted into index i.
					this.batchedDapiCalls.RemoveAt(i);
					i--;

					// cap the number of calls per request at a sane limit
					if (calls.Count >=  MaxCallsOneBatch)
					{
						this.SendDapiRequest(calls);
						calls = null;
					}
				}
			}
			
			// send anything that's left
			this.SendDapiRequest(calls);
		}

		else
		{
			// When offline, queued calls leave the queue either way: each is written to a file or
			// failed through its callback.
			SaveQueuedStatsToNonvolatileStorage(true);
		}
	}

	private void SendDapiRequest(List<DapiCallV2> calls)
	{
		if(calls != null && calls.Count > 0)
		{
			calls = this.ConvertToMultiLogCount(calls);
			// The token is built now, so the context at send time decides authentication, not the
			// context at the time Call was made.
			var dr = new DapiRequestV2(calls, this.BuildToken(), Version);
			dr.Start();
			inProgressRequests.Add(dr);
		}
	}


	/// <summary>
	/// Merges track.logCount calls into track.logMultiCount calls. The first call that carries both
	/// "zid" and "clientId" fixes the group's zid, clientId, overrideSnid and category. Later
	/// logCount calls with the same zid join that group, and all other calls pass through
	/// unchanged. For example, logCount(zid "5"), foo, logCount(zid "5") becomes foo followed by
	/// one logMultiCount with two logs. Returns the input list when nothing was merged.
	/// </summary>
	public List<DapiCallV2> ConvertToMultiLogCount(List<DapiCallV2> calls)
	{
		List<object> logCountCalls = new List<object>(0);
		List<DapiCallV2> batchedCalls = new List<DapiCallV2>(0);
		List<DapiResponseCallback> logCountCallbacks = new List<DapiResponseCallback>(0);

		DapiCallV2 logMultiCount = null; 
		string clientId = string.Empty;
		string zid = string.Empty;
		string category = string.Empty;
		string overrideSnid = string.Empty;

		int logCountModified = 0;
		foreach(DapiCallV2 dc in calls)
		{
			bool useMultiCount = false;
			if(dc != null && dc.Arguments!=null && dc.Arguments.ContainsKey("zid") && dc.Arguments.ContainsKey("clientId"))
			{
				// Group fields are set only while zid is empty, that is, for the first eligible
				// call and again after a full group clears zid.
				if(String.IsNullOrEmpty(zid))
				{
					zid = dc.Arguments["zid"] as string; 
					if(dc.Arguments["clientId"] != null)
					{
						clientId  = WellezoConvert.ToStringInvariant(dc.Arguments["clientId"]);
					}
					category  = dc.Category;
					if(dc.Arguments.ContainsKey("overrideSnid"))
					{
						overrideSnid = dc.Arguments["overrideSnid"] as string;
					}
				}

				// The method name comparison ignores case.
				if(String.Compare(dc.MethodName,"track.logCount",true) == 0 && (dc.Arguments["zid"] as string) == zid)
				{ 
					useMultiCount = true; 
				}
			}
			if(useMultiCount)
			{
				// Each merged entry keeps every argument except the three that move to the top
				// level of the merged call.
				Dictionary<string,object> singleParams = new Dictionary<string, object>(); 
				foreach(KeyValuePair<string,object> kvp in dc.Arguments)
				{
					if(kvp.Key == "zid") continue;
					if(kvp.Key == "clientId") continue;
					if(kvp.Key == "overrideSnid") continue;
					singleParams[kvp.Key] = kvp.Value;
				}
				logCountCalls.Add(singleParams);
				logCountCallbacks.Add(dc.Callback);
				logCountModified ++;
			}
			else
			{
				batchedCalls.Add(dc);
			}

			// A full group of LogMultiCountLimit entries is emitted at this point in the output
			// order, and a new group begins. Only zid is cleared; the next eligible call fills the
			// group fields again where its arguments provide them.
			if(logCountCalls.Count >= LogMultiCountLimit)
			{
				logMultiCount = this.CreateLogMultiCount(logCountCalls,zid,clientId,overrideSnid,category,logCountCallbacks);
				batchedCalls.Add(logMultiCount);
				logCountCalls = new List<object>(0);
				logCountCallbacks = new List<DapiResponseCallback>(0);
				zid = string.Empty;
			}
		}

		// Any leftover entries form a final merged call, appended after all pass-through calls.
		if(logCountCalls.Count > 0)
		{
			logMultiCount = this.CreateLogMultiCount(logCountCalls,zid,clientId,overrideSnid,category,logCountCallbacks);
			batchedCalls.Add(logMultiCount);
		}

		if(logCountModified > 0)
		{
			return batchedCalls;
		}
		else
		{
			return calls;
		}

	}

	/// <summary>
	/// Builds one track.logMultiCount call with the shared fields at the top level and the entries
	/// under "logs"; overrideSnid is added only when it is non-empty.
	/// </summary>
	public DapiCallV2 CreateLogMultiCount(List<object> logCountCalls, string zid, string clientId, string overrideSnid, string category,List<DapiResponseCallback> callbacks)
	{
		Dictionary<string,object> dapiRequestParams = new Dictionary<string, object> ();
		dapiRequestParams.Add ("zid", zid);
		dapiRequestParams.Add ("clientId", clientId);
		if(!string.IsNullOrEmpty(overrideSnid))
		{
			dapiRequestParams.Add ("overrideSnid", overrideSnid);
		}
		dapiRequestParams.Add ("logs", logCountCalls);

		// The single response is passed to every original callback in merge order, skipping null
		// callbacks.
		return new DapiCallV2 ("track.logMultiCount", dapiRequestParams,category, response => {
			if(callbacks == null) return;
			foreach(DapiResponseCallback dpiResponseCallback in callbacks)
			{
				if(dpiResponseCallback == null) continue;
				dpiResponseCallback(response);
			}
		});

	}


	// --------------------------------------------------------------------------------------------
	// BATCHED RESPONSE OFFLINE TRACKING
	// --------------------------------------------------------------------------------------------
	
	public void SaveQueuedStatsToNonvolatileStorage(bool isOffline) 
	{
		string saveDataFilePath = this.QueuedSaveStatsFilePath;
		string tempSaveDataFilePath = this.QueuedTempSaveStatsFilePath;
		
		// A fresh list is swapped in before processing, so calls that callbacks queue during this
		// loop land in the new list.
		List<DapiCallV2> copyOfBatchedDapiCalls = this.batchedDapiCalls;
		this.batchedDapiCalls = new List<DapiCallV2>(0);
		
		// save anything left behind in the queue into nonvolatile memory so it'll be there when the app loads again
		if (copyOfBatchedDapiCalls.Count > 0)
		{
			List<Dictionary<string, object>> statsToSave = new List<Dictionary<string, object>>(0);
			List<Dictionary<string, object>> tempStatsToSave = new List<Dictionary<string, object>>(0);
			
			foreach (DapiCallV2 dc in copyOfBatchedDapiCalls)
			{
				if(dc.Category == "ztrackCallsToBeSavedOffline")
				{
					// Each record keeps name, arguments, retryCount and category, so
					// AddQueuedStatsToBatchedCalls can rebuild the call later.
					Dictionary<string, object> trackDict = new Dictionary<string, object>();
					trackDict.Add("name", dc.MethodName);
					trackDict.Add("arguments", dc.Arguments);
					trackDict.Add("retryCount", dc.RetryCount);
					trackDict.Add("category", dc.Category);
					statsToSave.Add(trackDict);
				}
				else if(dc.Category == "ztrackCallsToBeTempSavedOffline")
				{
					Dictionary<string, object> trackDict = new Dictionary<string, object>();
					trackDict.Add("name", dc.MethodName);
					trackDict.Add("arguments", dc.Arguments);
					trackDict.Add("retryCount", dc.RetryCount);
					trackDict.Add("category", dc.Category);
					tempStatsToSave.Add(trackDict);
				}
				else if (dc.Callback != null)
				{
					DapiResponse errorResp = new DapiResponse("No internet connection found.", "Internet connection error", null);
					// run the callback
					dc.Callback(errorResp);
				}
			}

			if(statsToSave.Count > 0)
			{
				// The main file uses the "offline_loststats_nodrop" milestone and the
				// DapiCallsToBatchNoDrop cap; the temp file uses "offline_loststats" and
				// DapiCallsToBatch.
				this.SaveStatsToFile (statsToSave, saveStatsTrackerKey, saveDataFilePath,DapiCallsToBatchNoDrop, "offline_loststats_nodrop", isOffline);
			}
			if(tempStatsToSave.Count > 0)
			{
				this.SaveStatsToFile (tempStatsToSave, tempSaveStatsTrackerKey, tempSaveDataFilePath,DapiCallsToBatch, "offline_loststats", isOffline);
			}
			

			// Flushes Unity PlayerPrefs to disk.
			UnityEngine.PlayerPrefs.Save();
			statsToSave.Clear();
			tempStatsToSave.Clear();
		}
	}
	
	/// <summary>
	/// Merges the new records with those already in the file and rewrites the file as a single JSON
	/// array line. Earlier records whose arguments have a milestone equal to milestoneName and a
	/// value are removed, and their values are added to lostStats.
	/// </summary>
	private void SaveStatsToFile(List<Dictionary<string, object>> stats, string statsTrackerKey, string saveFilePath, int maxStatsToSave, string milestoneName, bool isOffline)
	{		
		List<object> currentStats = new List<object>(0);
		int lostStats = 0;
		
		// add already saved stats to the queued stats
		if (IsDataExisted(saveFilePath))
		{
			string[] contents = GetDataContents(saveFilePath);

			foreach (string line in contents)
			{
				object obj = Json.Deserialize(line);
				// if json is in array
				if(obj is IEnumerable<object>)
				{
					// lets cull the offline loststat milestones
					for(int i = 0; i < (obj as IEnumerable<object>).Count(); ++i)
					{
						object statObj = (obj as IEnumerable<object>).ElementAt(i);
						if(statObj is Dictionary<string, object> && (statObj as Dictionary<string, object>).ContainsKey("arguments"))
						{
							Dictionary<string, object> args = (statObj as Dictionary<string, object>)["arguments"] as Dictionary<string, object>;
							if(args.ContainsKey("milestone"))
							{
								string milestone = args["milestone"] as string;
								if(milestone == milestoneName && args.ContainsKey("value"))
								{
									int value = Convert.ToInt32(args["value"]);
									lostStats+=value;
									if(obj is List<object>)
									{
										(obj as List<object>).RemoveAt(i);
										i--;
									}
								}
							}
						}
					}
					currentStats.AddRange(obj as IEnumerable<object>);

				}
				else if( obj != null)
				{
					bool addOriginalObject = true;
					if(obj is Dictionary<string, object> && (obj as Dictionary<string, object>).ContainsKey("arguments"))
					{
						Dictionary<string, object> args = (obj as Dictionary<string, object>)["arguments"] as Dictionary<string, object>;
						if(args.ContainsKey("milestone"))
						{
							string milestone = args["milestone"] as string;
							if(milestone == milestoneName && args.ContainsKey("value"))
							{
								int value = Convert.ToInt32(args["value"]);
								lostStats+=value;
								addOriginalObject = false;
							}
						}
					}

					if(addOriginalObject)
					{
						currentStats.Add(obj);
					}
				}
			}
		}
		
		// add what we tried to save
		Dictionary<string, object>[] statsArray = stats.ToArray();
		// New records go after the old ones, so trimming from the front drops the oldest.
		currentStats.AddRange(statsArray);

		// so we do not go over cap
		int over = currentStats.Count - maxStatsToSave;
		if (over < 0) over = 0;
		
		// remove oldest calls
		if (over > 0 || lostStats > 0)
		{
			currentStats.RemoveRange(0, over);
			
			if (CallsLost != null)
				CallsLost(milestoneName, (over + lostStats));
		}

		// When saving because the device is offline, logSession and logVisit calls get family
		// "offline", and so do logCount calls with counter "session". The dictionaries are changed
		// in place, so both records already in the file and new ones are marked.
		if(isOffline)
		{
			foreach (object o in currentStats)
			{
				if(o is Dictionary<string, object>)
				{
					Dictionary<string,object> stat = o as Dictionary<string, object>;
					if(stat.ContainsKey("name"))
					{
						if(stat["name"] as string == "track.logSession" || stat["name"] as string == "track.logVisit")
						{
							if(stat.ContainsKey("arguments"))
							{
								object statArgs = stat["arguments"];
								if(statArgs is Dictionary<string,object>)
								{
									Dictionary<string,object> statArgsDict = statArgs as Dictionary<string,object>;
									statArgsDict["family"] = "offline";
								}
							}
						}
						else if(stat["name"] as string == "track.logCount")
						{
							if(stat.ContainsKey("arguments"))
							{
								object statArgs = stat["arguments"];
								if(statArgs is Dictionary<string,object>)
								{
									Dictionary<string,object> statArgsDict = statArgs as Dictionary<string,object>;
									if((statArgsDict.ContainsKey("counter"))  && (statArgsDict["counter"] as string == "session") )
									{
										statArgsDict["family"] = "offline";
									}
								}
							}
						}
					}
				}
			}
		}

		//Serialize this into a string
		string serializedStats = Json.Serialize(currentStats);
		
		// delete our old save file before we write it again
		DeleteData(saveFilePath);

        // write everything back out
        if (WriteDataContents(serializedStats, saveFilePath))
        {
        }
	}
	
	/// <summary>
	/// Parses each line as a JSON array of saved records; lines that are not arrays are skipped and
	/// entries that are not dictionaries are ignored. Each record becomes a track call with no
	/// callback and is queued without an immediate flush. An exception, such as a missing "name" or
	/// "arguments" key, stops the rest of the input, but calls already queued stay queued.
	/// </summary>
	private void AddQueuedStatsToBatchedCalls(string[] lines)
	{
		try
		{
			int numContentLines = lines.Length;
			for (int contentIndex = 0; contentIndex < numContentLines; ++contentIndex)
			{
				string content = lines[contentIndex];
                List<object> items = Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(content) as List<object>;
                if (items == null)
                {
                    continue;
                }

        		foreach (object obj in items) {
        			Dictionary<string, object> dict = obj as Dictionary<string, object>;
        			if (dict == null)
        				continue;
                    string name = WellezoConvert.ToStringInvariant(dict["name"]);
        			Dictionary<string, object> arguments = (Dictionary<string, object>)dict["arguments"];
        			
        			// A missing retryCount falls back to 0, and a missing category falls back to
        			// an empty string.
        			int retryCount = WellezoUtil.GetOrDefault(dict, "retryCount", 0);
        			string category = WellezoUtil.GetOrDefault(dict, "category", string.Empty);
        			
        			DAPICallV2_Track call = new DAPICallV2_Track(name, arguments, string.Empty, null);
					call.RetryCount = retryCount;
					call.Category = category;
					this.Call (call, false);
				}
			}
		} 
		catch (Exception) 
		{
			// contents in invalid, ach
		}
	}
	 
	/// <summary>
	/// Rebuilt on each read from Unity's persistentDataPath; this file holds calls in the
	/// "ztrackCallsToBeSavedOffline" category.
	/// </summary>
	public string QueuedSaveStatsFilePath 
	{
		get 
		{
			string filePath = string.Format ("{0}/save.txt", UnityEngine.Application.persistentDataPath);
			return filePath;
		}
	}

	/// <summary>
	/// This file holds calls in the "ztrackCallsToBeTempSavedOffline" category.
	/// </summary>
	public string QueuedTempSaveStatsFilePath
	{
		get 
		{
			string filePath = string.Format ("{0}/tempsave.txt", UnityEngine.Application.persistentDataPath);
			return filePath;
		}
	}

	/// <summary>
	/// Called by DapiRequestV2 once its response is handled; a request that is not in the list is
	/// ignored.
	/// </summary>
	public void RemoveInProgressRequest(DapiRequestV2 dr)
	{
		if(inProgressRequests != null && inProgressRequests.Contains(dr)) {
			this.inProgressRequests.Remove(dr);
		}
	}

	public int NumInProgressRequests
	{
		get { return inProgressRequests != null ? inProgressRequests.Count : 0; }
	}
}

}
