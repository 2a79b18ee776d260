/*
 * Plays an intro clip when the object starts and, on Stop, plays an outro clip, halts particle
 * emission in its children and then destroys the whole game object. Start resolves the Animation
 * target, falling back to one on the same object. Stop sets the outro flag that Update polls every
 * frame to show the outro effect and decide when to destroy.
 */
using UnityEngine;

public class BoostAnimationController : MonoBehaviour
{
    public Animation Target;

    public AnimationClip IntroAnim;
    public AnimationClip OutroAnim;

    public GameObject OutroParticleFX;

    private bool _isPlayingOutro = false;

    private void Start()
    {
        if (Target == null)
        {
            Target = GetComponent<Animation>();
            if (Target == null)
            {
                // With no Animation to drive, the component disables itself so Update never runs.
                enabled = false;
                return;
            }
        }

        if (IntroAnim != null && Target[IntroAnim.name] != null)
        {
            Target.Play(IntroAnim.name);
        }
    }

    public void Stop()
    {
        // PlayClip returns false when the target, the clip or the clip's state on the target is
        // missing, and then the object is destroyed at once below.
        _isPlayingOutro = PlayClip(OutroAnim);

        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem fx in particleSystems)
        {
            // Turning emission off stops new particles from spawning without clearing those
            // already alive.
            fx.enableEmission = false;
        }

        if (!_isPlayingOutro)
        {
            Cleanup();
        }
    }

    private void Cleanup()
    {
        Destroy(this.gameObject);
    }

    private void Update()
    {
        if (_isPlayingOutro)
        {
            AnimationState animState = Target[OutroAnim.name];
            if (OutroParticleFX)
            {
                OutroParticleFX.SetActive(true);
            }
            // A finished outro stops and rewinds, so its time may never read the clip length; the
            // object is also destroyed once the outro no longer plays.
            if (animState.time >= OutroAnim.length || !Target.IsPlaying(OutroAnim.name))
            {
                Cleanup();
            }
        }
    }

    private bool PlayClip(AnimationClip clip)
    {
        if (Target != null && clip != null && Target[clip.name] != null)
        {
            Target.Play(clip.name);
            return true;
        }
        return false;
    }
}
