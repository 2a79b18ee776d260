/*
 * Recipe icon that flies along a bent path to a given point, shrinks, fades and jumps off screen,
 * then tells the dialog the start-crafting animation is done and destroys itself.
 */
using UnityEngine;

public class CraftingRecipeCell : MonoBehaviour
{
	public UISprite Icon;
	
	ICraftingDialog _dialog;
	
	public void Setup(ProtoInventoryItem item, ICraftingDialog dialog)
	{
		_dialog = dialog;

		UIHelper.SetIcon(item.Icon, Icon);
	}
	
	void OnAnimationComplete()
	{
		// The sequence callback can run after destruction, when Unity's overloaded == makes this
		// == null true.
		if (this == null || this.gameObject == null)
		{
			SVDebugLog.SplunkLog("CraftingRecipeCell.OnAnimationComplete null: this=" + this + " or this.gameObject=null");
			return;
		}

		if (_dialog != null)
		{
			_dialog.OnStartCraftingAnimationComplete();
		}

		GameObject.Destroy(gameObject);	
	}

	public void FlyIn(Vector3 destination)
	{
		Vector3 sourcePos = transform.position;
		destination.z = sourcePos.z;
		// Corner points bent 30% toward each other, giving the same curved path shape as the
		// ingredient cell's flight.
		Vector3 p1 = new Vector3(destination.x, sourcePos.y, sourcePos.z);
		Vector3 p2 = new Vector3(sourcePos.x, destination.y, sourcePos.z);

		float arrivePct = 0.3f;
		Vector3[] path = new Vector3[] { transform.position, Vector3.Lerp(p1, p2, arrivePct), destination};
		
		Vector3 endScale = new Vector3(0.5f, 0.5f, 0.5f);
		
		float flightTime = 0.5f; // total time (2x 10% plus 80% equals 1.0)
		ZTween.Sequence seq = ZTween.CreateSequence();
		ZTween.Group group;
		
		group = seq.AddGroup();
		group.PathTo(gameObject, path, flightTime, ZTween.Ease.Linear, 0.0f);
		
		// scale down (last 90%)
		group.ScaleTo(gameObject, endScale, flightTime*0.9f, ZTween.Ease.EaseInQuad, flightTime*0.1f);

		// fade out
		group.FadeTo(Icon.gameObject, 0.0f, flightTime*0.1f, ZTween.Ease.Linear, flightTime*0.8f);
		
		// translate away
		group.MoveTo(gameObject, new Vector3(-50000, 0, 0), flightTime*0.1f, ZTween.Ease.EaseInQuad, flightTime*0.9f);

		
		// This callback is the only place that reports completion and destroys the cell.
		seq.WaitFor(0.0f, (data) => { OnAnimationComplete(); } );
	}
	
}
