/*
 * Periodically plays a wind gust over a random spot of purchased land. Start stops the animation
 * and schedules the first gust after interval plus up to 20 seconds. Each activation moves the
 * object, gathers colliders on the Tree and Polluted layers within affectingRadius and, if enough
 * are found, plays the effect and starts wind on each IWindEffect, then schedules deactivation
 * after duration plus up to 10 seconds; otherwise it retries after one second. Deactivation stops
 * wind in range and schedules the next gust. All coroutines run on rcHost, which advances only
 * from Update.
 */
using System.Collections;

using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class WindGust : MonoBehaviour {
    /// <summary>
    /// Looked up once and cached; RequireComponent ensures the component exists.
    /// </summary>
    private ParticleSystem cachedParticleSystem {
        get {
            if(_particleSystem == null)
                _particleSystem = GetComponent<ParticleSystem>();
            return _particleSystem;
        }
    }
    private ParticleSystem _particleSystem = null;
    
    /// <summary>
    /// Starts empty; Start ORs in the Tree and Polluted layer bits.
    /// </summary>
    private LayerMask _affectingLayers;
    
    public float        affectingRadius             = 200;
    public float        interval                    = 60;
    public float        duration                    = 10;
    public int          affectedTreesThreshold      = 5;
    
    SVResumableCoroutineHost rcHost = new SVResumableCoroutineHost();
    
    void Start() {
        StopAnimation();
        
        // Seeds the global Random from whole seconds of game time. Example: Time.time 0.4 gives
        // seed 0.
        UnityEngine.Random.seed = (int)Time.time;
        // Example: interval 60 and Random.value 0.5 give a first gust after 70 seconds.
        rcHost.StartCoroutine(ActivateWindAfterDelay((UnityEngine.Random.value * 20.0f) + interval));
        
        _affectingLayers = _affectingLayers | (1 << LayerMask.NameToLayer("Tree"));
        _affectingLayers = _affectingLayers | (1 << LayerMask.NameToLayer("Polluted"));
    }

    void Update() {
        rcHost.Update();
    }
    
    void OnDrawGizmos() {
        Gizmos.DrawWireSphere(transform.position, affectingRadius);
    }
    
    private IEnumerator ActivateWindAfterDelay(float delay) {
        yield return rcHost.WaitForSeconds(delay);
        ActivateWind();
    }
    
    private IEnumerator DeactivateWindAfterDelay(float delay) {
        yield return rcHost.WaitForSeconds(delay);
        DeactivateWind();
    }
    
    private void ActivateWind() {
        PickRandomPosition();
        
        Collider[] affectedColliders = Physics.OverlapSphere(transform.position, affectingRadius, _affectingLayers);
        // Below the threshold no gust plays and a new random position is tried one second later.
        if(affectedColliders.Length >= affectedTreesThreshold) {
            StartAnimation();
            
            foreach(Collider collider in affectedColliders) {
                IWindEffect windObject = (IWindEffect)collider.GetComponent(typeof(IWindEffect));
                if(windObject != null) {
                    windObject.StartWindEffect();
                }
            }
            rcHost.StartCoroutine(DeactivateWindAfterDelay((UnityEngine.Random.value * 10.0f) + duration));
        } else {
            rcHost.StartCoroutine(ActivateWindAfterDelay(1.0f));
        }
    }
    
    private void DeactivateWind() {
        StopAnimation();
        
        // Uses the position picked at activation, stopping wind on whatever is in range now.
        Collider[] affectedColliders = Physics.OverlapSphere(transform.position, affectingRadius, _affectingLayers);
        foreach(Collider collider in affectedColliders) {
            IWindEffect windObject = (IWindEffect)collider.GetComponent(typeof(IWindEffect));
            if(windObject != null) {
                windObject.StopWindEffect();
            }
        }
        rcHost.StartCoroutine(ActivateWindAfterDelay((UnityEngine.Random.value * 20.0f) + interval));
    }
    
    private void StopAnimation() {
        cachedParticleSystem.Stop();
        
        ScrollingTexture scrollingTexture = GetComponent<ScrollingTexture>();
        if(scrollingTexture)
            scrollingTexture.enabled = false;
    }
    private void StartAnimation() {
        cachedParticleSystem.Play();
        
        ScrollingTexture scrollingTexture = GetComponent<ScrollingTexture>();
        if(scrollingTexture)
            scrollingTexture.enabled = true;
    }
    
    private void PickRandomPosition() {
        LandExpansionManager landExpansionManager = LandExpansionManager.Instance;
        
        // Reseeding with integer seconds makes calls within the same second sample the same screen
        // points.
        UnityEngine.Random.seed = (int)Time.time;
        
        // Four screen points are tried and each one on purchased land moves the object, so the
        // last such sample wins; if none qualify the position is unchanged, and height is always
        // kept.
        for(int i = 0; i < 4; ++i) {
            Vector2 randomScreenPosition = new Vector2(UnityEngine.Random.Range(0, Screen.width), UnityEngine.Random.Range(0, Screen.height));
            Vector3 randomPosition = SVTouchManager.GroundPositionFromScreen(randomScreenPosition);
            if(landExpansionManager.IsPurchased(landExpansionManager.GetId(randomPosition))) {
                transform.position = new Vector3(randomPosition.x, transform.position.y, randomPosition.z);
            }
        }
    }
}
