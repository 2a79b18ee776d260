/*
 * Holds the result Adjust reports when a session fails to be tracked. It is read from a JSON
 * string the same way as the event and session success types, with an added WillRetry flag.
 * BuildJsonResponseFromString and GetJsonResponse move the nested response between text and
 * dictionary form.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustSessionFailure
    {
        public string Adid { get; set; }

        public string Message { get; set; }

        public string Timestamp { get; set; }

        public bool WillRetry { get; set; }

        public Dictionary<string, object> JsonResponse { get; set; }

        public AdjustSessionFailure() { }

	    public AdjustSessionFailure(string jsonString) 
	    {
		    JSONNode jsonNode = JSON.Parse(jsonString);

		    if (null == jsonNode)
		    {
			    return;
		    }

		    Adid = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
		    Message = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
		    Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);
		    // Convert.ToBoolean accepts "true" or "false" in any letter case and maps a null
		    // string to false. Any other text, such as "1", throws FormatException out of the
		    // constructor.
		    WillRetry = System.Convert.ToBoolean(AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyWillRetry));

		    JSONNode jsonResponseNode = jsonNode[AdjustUtils.KeyJsonResponse];

		    if (null == jsonResponseNode)
		    {
			    return;
		    }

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

		    // Replaces any earlier JsonResponse rather than merging into it.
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
