/*
 * Cross-fades silhouettes. Setup picks the fader for the hero type, with humanFader as the
 * fallback. Each frame every fader's alpha moves toward 1 if it is the selected one and isVisible
 * is true, and toward 0 otherwise. Awake sets the starting alphas at once, so before Setup the
 * human silhouette is the one shown.
 */
using UnityEngine;

public class FarmHandSilhouette : MonoBehaviour
{
    public FadeGroup dogFader;
    public FadeGroup catFader;
    public FadeGroup limitedTimeFader;
    public FadeGroup humanFader;
    private FadeGroup selectedFader;

    public float FadeTimeInSec = 0.5f;
    
    public bool isVisible { get; set; }
    
    public void Setup(ProtoHero protoHero)
    {
        selectedFader = humanFader; // fallback

        if (protoHero != null)
        {
            if (protoHero.heroType == HeroType.Dog)
            {
                selectedFader = this.dogFader;
            }
            else if (protoHero.heroType == HeroType.Cat)
            {
                selectedFader = this.catFader;
            }
            else if (protoHero.heroType == HeroType.LimitedTime)
            {
                selectedFader = this.limitedTimeFader;
            }
        }
    }

    private void Awake()
    {
        isVisible = true;
        selectedFader = humanFader; // fallback
        InitFader(dogFader);
        InitFader(catFader);
        InitFader(limitedTimeFader);
        InitFader(humanFader);
    }

    void Update()
    {
        UpdateFader(dogFader);
        UpdateFader(catFader);
        UpdateFader(limitedTimeFader);
        UpdateFader(humanFader);
    }

    private void InitFader(FadeGroup fader)
    {
        if (fader != null)
        {
            fader.gameObject.SetActive(true);
            fader.Alpha = (isVisible && fader == selectedFader) ? 1 : 0;
        }
    }

    private void UpdateFader(FadeGroup fader)
    {
        if (fader != null)
        {
            // The rate is one full alpha per FadeTimeInSec, so at the default 0.5 s a fade from 0
            // to 1 takes half a second; a FadeTimeInSec of 0 gives an infinite rate and the alpha
            // jumps at once.
            float deltaAlpha = 1.0f / FadeTimeInSec;
            float dstAlpha = (isVisible && fader == selectedFader) ? 1 : 0;
            fader.Alpha = Mathf.MoveTowards(fader.Alpha, dstAlpha, deltaAlpha * Time.deltaTime);
        }
    }
}
