/*
 * Holds the result Adjust reports for a successfully tracked event, filled from a JSON string. The
 * string constructor reads the top-level fields and copies the nested response object into
 * JsonResponse. BuildJsonResponseFromString fills only JsonResponse from a separate string, and
 * GetJsonResponse turns that dictionary back into compact text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEventSuccess
    {
        public string Adid { get; set; }

        public string Message { get; set; }

        public string Timestamp { get; set; }

        public string EventToken { get; set; }

        public Dictionary<string, object> JsonResponse { get; set; }

        public AdjustEventSuccess() {}

	    public AdjustEventSuccess(string jsonString) 
	    {
		    // When parsing yields null, the constructor stops here and leaves every property null,
		    // just as the parameterless constructor does.
		    JSONNode jsonNode = JSON.Parse(jsonString);

		    if (null == jsonNode)
		    {
			    return;
		    }

		    Adid = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
		    Message = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
		    Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);
		    EventToken = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyEventToken);

		    JSONNode jsonResponseNode = jsonNode[AdjustUtils.KeyJsonResponse];

		    if (null == jsonResponseNode)
		    {
			    return;
		    }

		    // JsonResponse stays null unless the response key exists and holds an object.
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

		    // Each call replaces JsonResponse with a new dictionary, so any earlier entries are
		    // dropped.
		    JsonResponse = new Dictionary<string, object>();
		    JSONObject msgDic = jsonResponse.AsObject;

		    AdjustUtils.WriteJsonResponseDictionary(msgDic, JsonResponse);
	    }

	    public string GetJsonResponse()
	    {
		    return AdjustUtils.GetJsonResponseCompact(this.JsonResponse);
	    }
    }
}
