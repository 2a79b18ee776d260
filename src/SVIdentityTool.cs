#define DIAG
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using HTTP;

using Legacy.Wellezo.Dravalin;


public class SVIdentityTool {
    public struct PlayerIdEdge {
        public string PlayerId;
        public ZidSnid ZidSnid;
        public PlayerIdEdge(string playerId, ZidSnid zidSnid) {
            PlayerId = playerId;
            ZidSnid = zidSnid;
        }
    }

    public struct ZidEdge {
        public ZidSnid A;
        public ZidSnid B;
        public ZidEdge(ZidSnid a, ZidSnid b) {
            A=a;
            B=b;
        }
    }

    public HashSet<Legacy.Wellezo.Dravalin.ZidSnid> Identities = new HashSet<Legacy.Wellezo.Dravalin.ZidSnid>();
    public List<string> graphVizLog;
    public List<PlayerIdEdge> PlayerIdEdges;
    public List<ZidEdge> ZidEdges;

    string appId;
    string accessToken;

    List<Request> pendingRequests = new List<Request>();
    List<Action> callbacks = new List<Action>();

#if !UNITY_WEBPLAYER
    public SVIdentityTool(string appId, string appSecret) {
        this.appId=appId;

        accessToken = "{\"appId\":"+appId+",\"snId\":"+(int)Legacy.Wellezo.Dravalin.ZDKSNID.Anonymous+",\"secret\":\""+appSecret+"\"}";
    }
#endif

    public SVIdentityTool(string appId, Dictionary<string, object> dapiToken) {
        this.appId=appId;
        accessToken = ZMiniJSON.Json.Serialize(dapiToken);
    }

#if DIAG
    [System.Diagnostics.Conditional("DIAG")]
#endif
    private void Diag(string format, params object[] args) {
        if (!Application.isPlaying) {
        }
    }

    private void GVLog(string format, params object[] args) {
        if (args.Length > 0)
            format = string.Format(format, args);
        graphVizLog.Add(format);

    }

    private void GVLogUndirectedEdge(object title1, object id1, object title2, object id2) {
        // This ensures that if this method is called for two edges A->B and B->A, then only
        // one undirected edge A--B is generated.

        var sender = string.Format("\"{0} {1}\"", title1, id1);
        var receiver = string.Format("\"{0} {1}\"", title2, id2);

        if (sender.CompareTo(receiver)<=0)
            GVLog("\t{0} -- {1};", sender, receiver);
        else
            GVLog("\t{0} -- {1};", receiver, sender);
    }

#region Private
    private void StartRequest(Request request, Action callback) {
        if (Application.isPlaying) {
            request.Send(delegate (Request r) {
                if (callback != null)
                    callback();
            });
        } else {
            request.Send();
            pendingRequests.Add(request);
            callbacks.Add(callback);
        }
    }

    public void ProcessPendingRequests() {
        for (int i=pendingRequests.Count-1; i>=0; --i) {
            var request = pendingRequests[i];
            if (request.isDone) {
                var callback = callbacks[i];
                pendingRequests.RemoveAt(i);
                callbacks.RemoveAt(i);
                if (callback!=null)
                    callback();
            }
        }
    }

    public void GetAssociations(string zid, Action<bool> callback) {
        var list = new List<string>();
        list.Add(zid);
        Identities.Clear();
        RecursiveIdentityScan(list, callback);
    }

    private static string DumpSet(HashSet<ZidSnid> set) {
        var sb = new StringBuilder();
        foreach (var zidSnid in set.OrderBy(x => x.Zid))
            sb.AppendLine(zidSnid.ToStringInvariant());
        return sb.ToStringInvariant();
    }

    private void RecursiveIdentityScan(List<string> list, Action<bool> callback) {
        int todo = 2;
        HashSet<ZidSnid> zidSet = new HashSet<ZidSnid>();
        var success = true;

        Action<HashSet<Legacy.Wellezo.Dravalin.ZidSnid>> lambda = delegate(HashSet<Legacy.Wellezo.Dravalin.ZidSnid> set) {
            if (set == null)
                success = false;

            lock (zidSet) {
                todo--;

                if (set != null)
                    zidSet.UnionWith(set);

                if (todo==0) {

                    zidSet.ExceptWith(Identities);
                    Identities.UnionWith(zidSet);

                    if (zidSet.Count > 0) {
                        Diag("Found "+zidSet.Count+" more... repeating the process.");
                        var newZids = new List<string>();
                        foreach (var zidSnid in zidSet)
                            newZids.Add(zidSnid.Zid.ToStringInvariant());
                        this.RecursiveIdentityScan(newZids, callback);
                    } else {
                        if (callback != null)
                            callback(success);
                    }
                }

            }

        };

        GetNetworkIds(list, lambda);
        PlayerIdGet(list, lambda);
    }

    public void GetNetworkIds(List<string> playerIds, Action<HashSet<Legacy.Wellezo.Dravalin.ZidSnid>> callback) {
        var playerIdsString = ZMiniJSON.Json.Serialize(playerIds.Select(x => new Dictionary<string, object>() { {"appId", this.appId}, { "playerId", x}}).ToList());

        var request = new Request("POST", Legacy.Wellezo.Dravalin.WellezoConstants.ServerUrl + "/identity/");
        string dapiCall =
            "v=1.2&p={\"c\":[{\"m\":\"playerId.getNetworkIds\",\"al\":{\"playerIds\":"+playerIdsString+"}}],\"t\":"+this.accessToken+"}";
        request.bytes = Encoding.UTF8.GetBytes(dapiCall);

        StartRequest(request, delegate {
            var data = ExtractFirstDapiResponse(request);

            Diag("GetNetworkIds:\n"+ZMiniJSON.Json.Serialize(data));

            if (data != null)
                CreateGraphvizEdges_GetNetworkIds(data);

            HashSet<Legacy.Wellezo.Dravalin.ZidSnid> zidSet = null;
            if (data != null) {
                zidSet = new HashSet<Legacy.Wellezo.Dravalin.ZidSnid>();
                ExtractAllSnidZidEntries(data, zidSet);
            }
            if (callback != null)
                callback(zidSet);
        });
    }

    private void CreateGraphvizEdges_GetNetworkIds(Dictionary<string, object> data) {
        if (this.graphVizLog == null)
            return;

        if (this.PlayerIdEdges == null)
            this.PlayerIdEdges = new List<PlayerIdEdge>(0);
        
        var listOfPlayerIdEntries = data.GetList("list");
        foreach (var entry in listOfPlayerIdEntries) {
            var playerId = entry.GetOrDefault("playerId", (string)null);
            foreach (var networkIdRaw in entry.GetList("networkIds")) {
                var networkId = ExtractNetworkId(networkIdRaw);
                this.PlayerIdEdges.Add(new PlayerIdEdge(playerId, networkId));
                GVLogUndirectedEdge("PlayerId", playerId, networkId.SnId, networkId.Zid);
            }
        }
    }

    public void PlayerIdGet(List<string> zids, Action<HashSet<Legacy.Wellezo.Dravalin.ZidSnid>> callback) {
        var request = new Request("POST", Legacy.Wellezo.Dravalin.WellezoConstants.ServerUrl + "/identity/");
        string dapiCall =
            "v=1.2&p={\"c\":[{\"m\":\"playerId.get\",\"al\":{\"networkIds\":" + ZMiniJSON.Json.Serialize(zids) + "}}],\"t\":"+this.accessToken+"}";
        request.bytes = Encoding.UTF8.GetBytes(dapiCall);

        StartRequest(request, delegate {
            var data = ExtractFirstDapiResponse(request);

            Diag("PlayerIdGet:\n"+ZMiniJSON.Json.Serialize(data));

            if (data != null)
                CreateGraphvizEdges_PlayerIdGet(data);

            HashSet<Legacy.Wellezo.Dravalin.ZidSnid> zidSet = null;
            if (data != null) {
                zidSet = new HashSet<Legacy.Wellezo.Dravalin.ZidSnid>();
                ExtractAllSnidZidEntries(data, zidSet);
            }
            if (callback != null)
                callback(zidSet);
        });
    }

    private void CreateGraphvizEdges_PlayerIdGet(Dictionary<string, object> data) {
        if (this.graphVizLog == null)
            return;

        if (this.PlayerIdEdges == null)
            this.PlayerIdEdges = new List<PlayerIdEdge>(0);
        
        if (this.ZidEdges == null)
            this.ZidEdges = new List<ZidEdge>(0);

        var listOfEntries = data.GetList("list");
        foreach (var entry in listOfEntries) {
            var networkId = ExtractNetworkId(entry.GetDictionary("networkId"));
            foreach (var otherRaw in entry.GetList("otherNetworkIds")) {
                var other = ExtractNetworkId(otherRaw);
                this.ZidEdges.Add(new ZidEdge(networkId, other));
                GVLogUndirectedEdge(networkId.SnId, networkId.Zid, other.SnId, other.Zid);
            }
            foreach (var item in entry.GetDictionary("playerIds")) {
                var perNetwork = item.Value as Dictionary<string, object>;
                foreach (var elem in perNetwork) {
                    var zidString = elem.Key;
                    var playerIdEntry = elem.Value as Dictionary<string, object>;
                    if (playerIdEntry == null)
                        continue;
                    var snid = (ZDKSNID)int.Parse(playerIdEntry.GetOrDefault("snId", (string)null));
                    var playerId = playerIdEntry.GetOrDefault("playerId", (string)null);
                    this.PlayerIdEdges.Add(new PlayerIdEdge(playerId, new ZidSnid(long.Parse(zidString), snid)));
                    GVLogUndirectedEdge(snid, zidString, "PlayerId", playerId);
                }
            }
        }
    }

    public void Disassociate(string primary, string secondary, Action callback) {
        Diag("Disassociating "+primary+" from "+secondary+"...");
        var request = new Request("POST", Legacy.Wellezo.Dravalin.WellezoConstants.ServerUrl + "/identity/");
        string dapiCall =
            "v=1.2&p={\"c\":[{\"m\":\"identities.appDisassociate\",\"al\":{\"zids\":[\""+primary+"\",\""+secondary+"\"]}}],\"t\":"+this.accessToken+"}";
        request.bytes = Encoding.UTF8.GetBytes(dapiCall);

        StartRequest(request, delegate {

            var result = ExtractFirstDapiResponse(request);
            Diag(ZMiniJSON.Json.Serialize(result));

            if (callback != null)
                callback();
        });
    }

    public void PlayerIdAssign(string playerId, string zid, Action callback) {
        Diag("Assigning "+playerId+" -> "+zid+"...");

        var playerIdString = ZMiniJSON.Json.Serialize(playerId);
        var networkIdString = ZMiniJSON.Json.Serialize(zid);

        var request = new Request("POST", Legacy.Wellezo.Dravalin.WellezoConstants.ServerUrl + "/identity/");
        string dapiCall =
            "v=1.2&p={\"c\":[{\"m\":\"playerId.assign\",\"al\":{\"playerId\":"+playerIdString+",\"networkId\":"+networkIdString+"}}],\"t\":"+this.accessToken+"}";
        request.bytes = Encoding.UTF8.GetBytes(dapiCall);

        StartRequest(request, delegate {

            var result = ExtractFirstDapiResponse(request);
            Diag(ZMiniJSON.Json.Serialize(result));

            if (callback != null)
                callback();
        });
    }

    public void PlayerIdRemove(string zid, Action callback) {
        Diag("Removing PlayerId "+zid+"...");

        var request = new Request("POST", Legacy.Wellezo.Dravalin.WellezoConstants.ServerUrl + "/identity/");
        string dapiCall =
            "v=1.2&p={\"c\":[{\"m\":\"playerId.remove\",\"al\":{\"networkId\":\""+zid+"\"}}],\"t\":"+this.accessToken+"}";
        request.bytes = Encoding.UTF8.GetBytes(dapiCall);

        StartRequest(request, delegate {

            var result = ExtractFirstDapiResponse(request);
            Diag(ZMiniJSON.Json.Serialize(result));

            if (callback != null)
                callback();
        });
    }

    private static Dictionary<string, object> ExtractFirstDapiResponse(Request request) {
        if (request == null || request.response == null || request.response.Text == null)
            return null;

        var parsedResponse = ZMiniJSON.Json.Deserialize(request.response.Text) as Dictionary<string, object>;
        if (parsedResponse == null)
            return null;

        List<Dictionary<string, object>> callsObject = parsedResponse.GetList("calls");
        if (callsObject == null || callsObject.Count == 0)
            return null;

        Dictionary<string, object> firstResult = callsObject[0];
        if (firstResult == null)
            return null;

        return firstResult.GetDictionary("data");
    }

    private static void ExtractAllSnidZidEntries(Dictionary<string, object> data, HashSet<ZidSnid> set) {
        lock (set) {
            var list = data.GetList("list");
            if (list == null)
                return;

            foreach (var entry in list) {
                // Get the networkId if available.
                var networkId = entry.GetDictionary("networkId");
                if (networkId != null) {
                    var snidString = networkId.GetOrDefault("snId", (String)null);
                    var zid = networkId.GetOrDefault("zid", 0L);
                    int snid;
                    if (snidString!=null && zid!=0 && int.TryParse(snidString, out snid))
                        set.Add(new ZidSnid(zid, (ZDKSNID)snid));
                }

                // Get any otherNetworkIds.
                ExtractNetworkIds(entry.GetList("otherNetworkIds"), set);
                ExtractNetworkIds(entry.GetList("networkIds"), set);
                
                ExtractPlayerIds(entry.GetDictionary("playerIds"), set);
            }
        }

    }
    private static void ExtractPlayerIds(Dictionary<string, object> playerIds, HashSet<ZidSnid> set) {
        if (playerIds != null) {
            foreach(var item in playerIds) {
                var entry = item.Value as Dictionary<string, object>;
                foreach (var elem in entry) {
                    var playerId = elem.Value as Dictionary<string, object>;
                    if (playerId == null)
                        continue;
                    var playerIdStr = playerId.GetOrDefault("playerId", (string)null);
                    if (playerIdStr == null)
                        continue;

                    long zid;
                    if (long.TryParse(playerIdStr, out zid))
                        set.Add(new ZidSnid(zid, ZDKSNID.Anonymous));
                }

            }
        }
    }
    private static void ExtractNetworkIds(List<Dictionary<string, object>> list, HashSet<ZidSnid> set) {
        if (list != null) {
            foreach (var elem in list) {
                var other = ExtractNetworkId(elem);
                if (other != null)
                    set.Add(other);
            }
        }
    }

    private static ZidSnid ExtractNetworkId(Dictionary<string, object> networkId) {
        var snidString = networkId.GetOrDefault("snId", (String)null);
        var zid = networkId.GetOrDefault("zid", 0L);
        int snid;
        if (snidString!=null && zid!=0 && int.TryParse(snidString, out snid))
            return new ZidSnid(zid, (ZDKSNID)snid);
        return null;
    }
#endregion
}
