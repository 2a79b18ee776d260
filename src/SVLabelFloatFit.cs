/*
 * Fits a UILabel to a max height by shrinking its localScale by 10% per step, stopping at
 * MinFontSize. It fits at Start, and in play mode again on text changes if ContinuousUpdate is
 * set. refresh refits every time it is called.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class SVLabelFloatFit : MonoBehaviour 
{
    public      bool        ContinuousUpdate = false;
    public      float       MaxWidth = kDefaultMaxWidth;
    public      float       MaxHeight = kDefaultMaxHeight; 
    public      float       DesiredFontSize = 60;
    public      float       MinFontSize = 10;
    private     const  int         kDefaultMaxWidth    =   200;
    private     const  int         kDefaultMaxHeight   =   100;
    public      string      lastProcessedText;
    
    public      UILabel         label
    {
        get     {
                    return  GetComponent<UILabel>();
                }
    }
    
    void        Start()
    {
        fitLabelToArea(label, MaxWidth, MaxHeight, MinFontSize, DesiredFontSize);
    }
    
    /// <summary>
    /// Example: desired 60, label height 2 and max 100 give 120, then 54 gives 108, then 48.6 gives
    /// 97.2, which fits. If the clamp reaches minFontSize, the loop stops even if the text still
    /// overflows.
    /// </summary>
    public		static	void    fitLabelToArea(UILabel label, float maxWidth, float maxHeight, float minFontSize, float desiredFontSize)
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
			    actualFontSize = Mathf.Clamp(actualFontSize*0.9f, minFontSize, desiredFontSize);
	            label.transform.localScale   =   new Vector3(actualFontSize, actualFontSize, 1);
	            label.MarkAsChanged();
	           	actualHeight = label.height; // get the processed height
	            actualLabelHeight  =   actualFontSize * actualHeight;	
				if (actualFontSize <= minFontSize)
				{
					break;
				}
			}
        }
    }
    
    public void LateUpdate()
    {
        if(lastProcessedText != label.processedText  && Application.isPlaying && ContinuousUpdate)
        {
            refresh();
            lastProcessedText   = label.processedText;
        }
    }
    
    /// <summary>
    /// Has no text-changed check, so callers that want to skip refits later set lastProcessedText
    /// themselves. DesiredFontSize is clamped between MinFontSize and MaxHeight.
    /// </summary>
    public void refresh()
    {
        DesiredFontSize = Mathf.Clamp(DesiredFontSize, MinFontSize, MaxHeight);
        MaxWidth = Mathf.Clamp(MaxWidth, 0, float.MaxValue);
        MaxHeight = Mathf.Clamp(MaxHeight, 0, float.MaxValue);
            
        fitLabelToArea(label, MaxWidth, MaxHeight, MinFontSize, DesiredFontSize);
    }
}
