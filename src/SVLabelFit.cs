/*
 * Shrinks a UILabel in whole steps until its text, laid out at a fixed width, fits a max height.
 * Font size is applied as the label's localScale, and rendered height is taken as scale times
 * label.height. It fits once at Start, and in play mode again whenever the processed text changes
 * if ContinuousUpdate is set.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class   SVLabelFit : MonoBehaviour 
{
    public      bool        ContinuousUpdate = false;
    public      float       MaxWidth = kDefaultMaxWidth;
    public      float       MaxHeight = kDefaultMaxHeight; 
    public      float       DesiredFontSize = 60;
    private const  int         kMinFontSize    =   1;
    private const  int         kDefaultMaxWidth    =   200;
    private const  int         kDefaultMaxHeight   =   100;
    [HideInInspector]public      string      lastProcessedText;
    
    public      UILabel         label
    {
        get     {
                    return  GetComponent<UILabel>();
                }
    }
    
    void        Start()
    {
        fitLabelToArea(label, MaxWidth, MaxHeight, DesiredFontSize);
    }
    
    /// <summary>
    /// Starts at desiredFontSize and re-reads label.height after each MarkAsChanged. Example:
    /// desired 60, height 2 and max 100 give 120, so the scale steps down by 1 until 50 × 2 = 100
    /// fits. The loop stops at scale 1 even if the text still overflows.
    /// </summary>
    public		static	void    fitLabelToArea(UILabel label, float maxWidth, float maxHeight, float desiredFontSize)
    {
        if(label)
        {
            label.transform.localScale   =   new Vector3(desiredFontSize, desiredFontSize, 1);
            label.width = (int)maxWidth;
            label.maxLineCount = 0; 	// 0 = unlimited
            label.MarkAsChanged();
            int actualHeight =  label.height;
            float actualFontSize     =   label.transform.localScale.y;              
            float actualLabelHeight  =   actualFontSize * actualHeight;								
			while (actualLabelHeight > maxHeight)
			{
				// Keeps the stepped size between 1 and the desired size.
				actualFontSize = Mathf.Clamp(actualFontSize = actualFontSize - 1, 1, desiredFontSize);
	            label.transform.localScale   =   new Vector3(actualFontSize, actualFontSize, 1);
	            label.MarkAsChanged();
	           	actualHeight = label.height; // get the processed height
	            actualLabelHeight  =   actualFontSize * actualHeight;	
				if (actualFontSize <= 1)
				{
					break;
				}
			}
        }
    }
    
    /// <summary>
    /// Runs only in play mode with ContinuousUpdate set, and only when the processed text differs
    /// from the one last fitted.
    /// </summary>
    public void LateUpdate()
    {
        if(lastProcessedText != label.processedText  && Application.isPlaying && ContinuousUpdate)
        {
            refresh();
            lastProcessedText   = label.processedText;
        }
    }
    
    /// <summary>
    /// Skips the work unless forced or the text has changed. It clamps DesiredFontSize into the
    /// range from 1 to MaxHeight and turns negative bounds into 0 before fitting.
    /// </summary>
    public void refresh(bool forced = false)
    {
        if (forced || lastProcessedText != label.processedText)
        {
            DesiredFontSize = Mathf.Clamp(DesiredFontSize, kMinFontSize, MaxHeight);
            MaxWidth = Mathf.Clamp(MaxWidth, 0, float.MaxValue);
            MaxHeight = Mathf.Clamp(MaxHeight, 0, float.MaxValue);
            
            fitLabelToArea(label, MaxWidth, MaxHeight, DesiredFontSize);
            lastProcessedText   = label.processedText;
        }
    }
}
