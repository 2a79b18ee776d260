// Stands in for the NGUI interface kit's UIDrawCall: one batch of a panel's widgets. Nothing is
// drawn; a batch only records which depths it covers and its render queue.
/// <summary>
/// A run of a panel's widgets, in depth order, that share a material.
/// </summary>
public class UIDrawCall
{
	public int depthStart { get; set; }
	public int depthEnd { get; set; }

	/// <summary>
	/// The render queue the panel gave this batch.
	/// </summary>
	public int renderQueue { get; set; }

	/// <summary>
	/// The render queue the batch ends up in: the one the panel gave it.
	/// </summary>
	public int finalRenderQueue
	{
		get { return renderQueue; }
	}

	/// <summary>
	/// What the batch's widgets share: the atlas, texture or material.
	/// </summary>
	public object key { get; set; }
}
