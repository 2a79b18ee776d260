/*
 * Holds the result Adjust reports for a successfully tracked session: Adid, Message and Timestamp
 * come from the top-level JSON, and the nested response object is copied into JsonResponse when
 * present.
 */
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustSessionSuccess
    {
        public string Adid { get; set; }

        public string Message { get; set; }

        public string Timestamp { get; set; }

        public Dictionary<string, object> JsonResponse { get; set; }

        public AdjustSessionSuccess() {}

	    public AdjustSessionSuccess(string jsonString) 
	    {
		    // A null parse result ends construction early, with all properties left null.
		    JSONNode jsonNode = JSON.Parse(jsonString);

		    if (null == jsonNode)
		    {
			    return;
		    }

		    Adid = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
		    Message = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
		    Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);

		    JSONNode jsonResponseNode = jsonNode[AdjustUtils.KeyJsonResponse];

		    if (null == jsonResponseNode)
		    {
			    return;
		    }

		    // If the response key is missing or does not hold an object, JsonResponse stays null.
		    JSONObject msgDic = jsonResponseNode.AsObject;

		    if (null == msgDic)
		    {
			    return;
		    }

		    JsonResponse = new Dictionary<string, object>();

		    AdjustUtils.WriteJsonResponseDictionary(msgDic, JsonResponse);
	    }

	    public void BuildJsonResponseFromString(string jsonResponseString)
	    {
		    JSONNode jsonResponse = JSON.Parse(jsonResponseString);

		    if (null == jsonResponse)
		    {
			    return;
		    }

		    // Builds a fresh dictionary on each call, so earlier entries are discarded.
		    JsonResponse = new Dictionary<string, object>();
		    JSONObject msgDic = jsonResponse.AsObject;

		    AdjustUtils.WriteJsonResponseDictionary(msgDic, JsonResponse);
	    }

	    /// <summary>
	    /// Serializes whatever JsonResponse was last set by the constructor or by
	    /// BuildJsonResponseFromString.
	    /// </summary>
	    public string GetJsonResponse()
	    {
		    return AdjustUtils.GetJsonResponseCompact(this.JsonResponse);
	    }
    }
}
