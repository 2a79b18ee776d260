/// <summary>
/// How the data editor shows and checks a field marked with PelneVexField.
/// </summary>
public enum PelneVexUIType
{
	SVInt,
	SVLootTable,
	SVPrefabFromInspector,
	SVPrefabName,
	SVRootTableItemId,
	SVTextureName,
}
