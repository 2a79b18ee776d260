/// <summary>
/// Plain data for one collection tile: the critter, its habitat and whether it starts selected.
/// </summary>
public class CritterCollectionCellModel
{
	public ProtoCritter critter;
	public CritterHabitat habitat;
	public bool selected;

	public CritterCollectionCellModel(ProtoCritter inCritter, CritterHabitat inHabitat, bool inSelected)
	{
		critter = inCritter;
		habitat = inHabitat;
		selected = inSelected;
	}
}
