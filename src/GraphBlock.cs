/*
 * Wraps a blocked player's connection, built from a Block record or a Friend, and lets callers
 * unblock that player.
 */
using System;
using Wellezo.Dravalin.Services.Graph;

public class GraphBlock : GraphConnection<Block>
{
    public GraphBlock(Block block) : base(block.PlayerId)
    {
        GraphData = block;
    }

    public GraphBlock(Friend friend) : base(friend)
    {
    }

    public void Unblock(Action<bool> callback)
    {
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Blocks.UnblockPid(PlayerId, callback);
        }
        else if (callback != null)
        {
            callback(false);
        }
    }
}
