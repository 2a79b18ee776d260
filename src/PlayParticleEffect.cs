/*
 * Spawns a particle effect at a named scene object and can attach it to that object. The prefab is
 * first requested from SVParticleEffectManager by the name in param2, and otherwise loaded as an
 * asset under that name. It is instantiated at the target's position with the prefab's own
 * rotation. A missing object or prefab just completes the step with no effect.
 */
using UnityEngine; 

[PreserveAttribute(AllMembers = true)]
public class PlayParticleEffect : PelneVexActionController
{
    public string gameObjectName;
    public string itemName;
    public bool parentFlag;
    
	public PlayParticleEffect(PelneVexAction data) : base(data)
    {
        gameObjectName = data.param1; 
        itemName = data.param2;
        parentFlag = GetBool(data.param3);
    }
    
    public override void Start()
    {
        {
            // Instantiate it on the tap prefab
            GameObject tapGO = GameObject.Find(gameObjectName);
            if (tapGO != null)
            {
                GameObject particlePrefab = SVParticleEffectManager.Instance.GetPrefab(itemName);
                if (particlePrefab == null)
                {
                    particlePrefab = SVAssetManager.Load<GameObject>(itemName);
                }
                if(particlePrefab != null)
                {
                    GameObject partGO = Object.Instantiate(particlePrefab,
                        tapGO.transform.position, particlePrefab.transform.rotation)
                    as GameObject;
                    if(partGO != null)
                    {
                        // When param3 is true, the instance is parented to the target, the
                        // prefab's local position, rotation and scale are copied onto it, and its
                        // hierarchy is moved to the target's layer.
                        if(parentFlag)
                        {
                            Transform trform = partGO.transform;
                            trform.parent = tapGO.transform;
                            trform.localPosition = particlePrefab.transform.localPosition;
                            trform.localRotation = particlePrefab.transform.localRotation;
                            trform.localScale = particlePrefab.transform.localScale;
                            UIHelper.MoveToLayer(trform, tapGO.layer);
                        }
                    }
                }
            }
        }
        
        _isComplete = true;
    }
}
