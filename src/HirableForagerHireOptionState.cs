/// <summary>
/// Hire option states for a hirable forager, valued 0 to 2.
/// </summary>
public enum HirableForagerHireOptionState
{
	TrialHire,
	RegularHire,
	DiscountRehire,
}
