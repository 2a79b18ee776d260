/**
  Specialized subclass to display inventory items in the vault
 */
public class VaultResourceDisplay : SVHudResourceDisplay
{
  void Awake()
  {
    ResourceName = "vault";
  }

  public override bool DisplaysResource(string resourceName)
  {
    if (base.DisplaysResource(resourceName)) // vault
    {
      return true;
    }
    
    ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(resourceName);
    return item != null; // inventory items
  }

  public override void SetDisplayAmount(string resource, int totalAmount, int deltaAmount, bool instantTween = false)
  {
    // Builds the target from the tweened value rather than the passed total, so quick deltas pile
    // up instead of being overwritten. Tweened 50 plus delta 10 gives 60.
    if (deltaAmount != 0)
    {
      // Animate from the current tweened amount, otherwise we may lose updates
      totalAmount = tweenedAmount + deltaAmount;
    }
    
    base.SetDisplayAmount(resource, totalAmount, deltaAmount, instantTween);
  }
}
