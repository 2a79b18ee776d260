/// <summary>
/// Validator attribute constructed from maxAllowedVerts, optionally preceded by an allowedMaterials
/// array.
/// </summary>
public class PrefabMeshValidator : DataValidatorAttribute {
    public PrefabMeshValidator(string[] allowedMaterials, int maxAllowedVerts) { }
    public PrefabMeshValidator(int maxAllowedVerts) { }
}
