/*
 * Holds tunable squish animations for three object sizes and a name-keyed cache pairing each
 * material with an animated copy that has FARM3_ANIM_SQUISH enabled. The constructor registers the
 * static Instance. VertexAnimatorComponent reads the animation sets and calls getAnimatedMaterial
 * and getOriginalMaterial to swap materials in both directions. The two lookups map between
 * entries through the "_animated" name suffix.
 */
using UnityEngine;
using System;


public class VertexAnimatorManager : MonoBehaviour {

    /// <summary>
    /// Set to the latest constructed exact VertexAnimatorManager; subclasses do not register
    /// themselves.
    /// </summary>
    public static VertexAnimatorManager Instance;

    /// <summary>
    /// VertexAnimatorComponent reads only touchDelight from these.
    /// </summary>
    [Serializable]
    public class VertexAnimations
    {
        public SquishAnimation touchDelight;
        public SquishAnimation pickup;
        public SquishAnimation drop;
    }

    [Serializable]
    public class SquishAnimation
    {
        public AnimationCurve bottomOffsetCurve;
        public AnimationCurve topOffsetCurve;
        public AnimationCurve bulgeCurve;
        public float duration = 1.75f;
        public float squishStrength = 2.0f;

        public float bulgeMinWidth = 1.0f;
        public float bulgeMaxWidth = 4.0f;
        public float bulgeMinStrength = 1.0f;
        public float bulgeMaxStrength = 0.05f;

        /// <summary>
        /// Maps width linearly onto strength, and Mathf.Lerp clamps t to 0..1. With the defaults,
        /// width 2.5 gives t 0.5 and strength 0.525; widths up to 1 give 1, and 4 or more give
        /// 0.05.
        /// </summary>
        public float GetBulgeStrength(float width)
        {
            var bulgeRange = bulgeMaxWidth - bulgeMinWidth;
            var t = (width - bulgeMinWidth) / bulgeRange;
            return Mathf.Lerp(bulgeMinStrength, bulgeMaxStrength, t);
        }
    }

    public VertexAnimations SmallAnimations;
    public VertexAnimations MediumAnimations;
    public VertexAnimations LargeAnimations;


    SODictionary<Material> animatedMaterials;
    SODictionary<Material> originalMaterials;

    /// <summary>
    /// Caches and Instance are set in the constructor, so they exist as soon as the object is
    /// built.
    /// </summary>
    public VertexAnimatorManager() {
        if (GetType() == typeof(VertexAnimatorManager)) {
            Instance = this;
        }

        animatedMaterials = new SODictionary<Material>();
        originalMaterials = new SODictionary<Material>();
    }

    /// <summary>
    /// "Grass" maps to "Grass_animated". The first call clones, enables the keyword and caches the
    /// copy, and records the source under its own name so getOriginalMaterial returns that exact
    /// object. Later calls with any same-named material return the cached copy.
    /// </summary>
    public Material getAnimatedMaterial(Material orig) {
        var wantedName = orig.name + "_animated";

        if (!animatedMaterials.ContainsKey(wantedName)) {
            Material mat = new Material(orig);

            mat.renderQueue = orig.renderQueue;

            mat.name = wantedName;
            mat.EnableKeyword("FARM3_ANIM_SQUISH");
            animatedMaterials[wantedName] = mat;

            originalMaterials[orig.name] = orig;
        }

        return animatedMaterials[wantedName];
    }

    public Material getOriginalMaterial(Material animated) {
        // Removes every "_animated" occurrence; a material without the suffix keeps its name and
        // maps to its cached original.
        var origName = animated.name.Replace("_animated", string.Empty);

        // When no original was recorded, a clone of the animated material with the keyword
        // disabled stands in as one and is cached.
        if (!originalMaterials.ContainsKey(origName)) {
            Material mat = new Material(animated);

            mat.renderQueue = animated.renderQueue;

            mat.name = origName;
            mat.DisableKeyword("FARM3_ANIM_SQUISH");
            originalMaterials[origName] = mat;
        }

        return originalMaterials[origName];
    }
}
