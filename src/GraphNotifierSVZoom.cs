/*
 * Listens on a Zoom client for graph service messages, strips their wrapper and escaping, and
 * passes the inner message text to the inherited graph notification handler.
 */
using UnityEngine;
using Wellezo.Dravalin.Services.Graph;
using Wellezo.Dravalin.Services.Common;

public class GraphNotifierSVZoom : GraphNotifierCommon
{
    private readonly SVZoomClient zoomClient;

    private const string Idarwin = "idarwin from:wellezo.api.graph msg:";

    public GraphNotifierSVZoom(SVZoomClient zoomClient, ServiceClientBase serviceClient) : base(serviceClient)
    {
        this.zoomClient = zoomClient;
        // Subscribing here routes each message the client receives to the handler below.
        this.zoomClient.MessageReceived += OnZoomCommandReceived;
    }

    protected void OnZoomCommandReceived(string from, string command)
    {
        if (!command.StartsWith(Idarwin)) { return; }

        string graphServiceZoomHandlerMsg = command.Substring(Idarwin.Length).Replace("\\\"", "\"");

        string endMsgBlockTag = "\"msg\":\"";
        int endMsgBlockTagStart = graphServiceZoomHandlerMsg.IndexOf(endMsgBlockTag);
        // For example, {"a":1,"msg":"hi"} has the tag at index 7, leaving hi"} and then hi after
        // trimming at the last "}; a tag at index 0 or no closing "} passes nothing.
        if (endMsgBlockTagStart > 0)
        {
            graphServiceZoomHandlerMsg = graphServiceZoomHandlerMsg.Substring(endMsgBlockTagStart + endMsgBlockTag.Length);

            int endZoomWrapperIndex = graphServiceZoomHandlerMsg.LastIndexOf("\"}");
            if (endZoomWrapperIndex > 0)
            {
                graphServiceZoomHandlerMsg = graphServiceZoomHandlerMsg.Substring(0, endZoomWrapperIndex);
                HandleGraphNotification(graphServiceZoomHandlerMsg);
            }
        }
    }
}
