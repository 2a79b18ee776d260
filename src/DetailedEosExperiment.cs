/// <summary>
/// This is a pure data ojbect representing an EOS experiment. It contains the 
/// definition of the experiment as well as a variable list of variants for the experiment.
/// </summary>
public class DetailedEosExperiment
{
    /// <summary>
    /// Data object holding an experiment definition and its possible variants.
    /// </summary>
    public string experimentName; // the name of the experiment.
    public DetailedEosVariant[] variants; // The list of variants
    
    /// <summary>
    /// Helper method that will return a specific variant. This method returns the first variant it finds with a matching name.
    /// </summary>
    /// <param name="variantName">The name of the variant you are looking for.</param>
    /// <returns>A DetailedEosVariant that matches the given variant name. If none match, null is returned.</returns>
    public DetailedEosVariant getVariant(string variantName)
    {
        if(variants == null)
        {
            return null;
        }

        foreach (DetailedEosVariant variant in variants)
        {
            if(variant.variantName == variantName)
            {
                return variant;
            }
        }

        return null;
    }
}
