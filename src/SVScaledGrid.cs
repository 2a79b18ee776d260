/*
 * Each LateUpdate, shrinks grid children by their distance from Anchor along the main axis, then
 * re-spaces them so neighbours touch according to their scales, working outward from the largest
 * cell, which stays put. Looping mode walks around the child list modulo its count instead of
 * stopping at the ends. With a Center set, cells are then lifted onto a circular arc of Radius
 * around it; without one, their cross-axis world coordinate is pinned to YOffset.
 */
using UnityEngine;
using System;

public class SVScaledGrid : MonoBehaviour
{
    public GameObject Anchor;
    public GameObject Grid;

    public float CellWidth = 88;
    public float RampWidth = 300;

    public Transform Center;
    public float Radius;
    public float YOffset = 0.15f;

    public bool Looping = false;

    public bool Horizontal = true;
    public bool shouldScaleCells = true;

	/// <summary>
	/// precision is compared with the squared distance, so the default tolerates about 0.003 units
	/// of offset; used to skip transform writes that would not move anything.
	/// </summary>
	public static bool Vector3Equals(Vector3 a, Vector3 b, float precision = 0.00001f)
	{
	    return (Vector3.SqrMagnitude(a - b) < precision);
	}
	
    private float CalculateScale(Transform t)
    {
        // Scale falls from 1 at the anchor to a floor of 0.1: with RampWidth 300, an offset of 150
        // gives 0.5 and 300 or more gives 0.1.
        float dist = Horizontal ? Anchor.transform.InverseTransformPoint(t.position).x : Anchor.transform.InverseTransformPoint(t.position).y;
        dist /= RampWidth;
        dist = System.Math.Abs(dist);
        dist = 1 - dist;
        if (dist > 1) dist = 1;
        if (dist < 0.1f) dist = 0.1f;
        return dist;
    }

    void LateUpdate()
    {
        if (Anchor == null || Grid == null) return;

        int childCount = Grid.transform.childCount;
        if (childCount < 1) return;

        Transform[] t = new Transform[Grid.transform.childCount];
        float[] s = new float[Grid.transform.childCount];

        int index = 0;
        int maxIndex = 0;
        float maxValue = 0;
                
        foreach (Transform child in Grid.transform)
        {
            float value = CalculateScale(child);
            if (shouldScaleCells)
            {
	            Vector3 newScale = new Vector3(value, value, value);
	            if (child.localScale != newScale)
	                child.localScale = newScale;   
			}
			
			if (Center == null)
			{
				Vector3 newPos = child.position;
				newPos.x = Horizontal ? newPos.x : YOffset;
				newPos.y = Horizontal ? YOffset : newPos.y;
				if (!Vector3Equals(child.position, newPos))
					child.position = newPos;  
			}

            t[index] = child;
            // Reads the actual scale, so spacing still follows existing scales when
            // shouldScaleCells is off.
            s[index] = Horizontal ? child.localScale.x : child.localScale.y;

            // Strict comparison keeps the first of equal largest cells as the pivot.
            if (value > maxValue)
            {
                maxValue = value;
                maxIndex = index;
            }
            index++;
        }
        
		// Gap between neighbours is half CellWidth times their summed scales: CellWidth 88 with
		// scales 1 and 0.5 puts centres 66 apart.
		Vector3 dirVec = (Horizontal ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0)) * CellWidth * 0.5f;

        if(!Looping)
        {
        for (int i = maxIndex + 1; i < Grid.transform.childCount; i++)
        {
            Vector3 newPos = t[i - 1].localPosition + dirVec * (s[i] + s[i - 1]);
			// The cross-axis coordinate is left alone here because the arc pass sets it.
			if (Center != null)
			{
				if (Horizontal)
				{
					newPos.y = t[i].localPosition.y;	
				}
				else
				{
					newPos.x = t[i].localPosition.x;
				}
			}
			if (!Vector3Equals(t[i].localPosition, newPos))
            	t[i].localPosition = newPos;
        }

        for (int i = maxIndex - 1; i >= 0; i--)
        {
            Vector3 newPos = t[i + 1].localPosition - dirVec * (s[i] + s[i + 1]);
			if (Center != null)
			{
				if (Horizontal)
				{
					newPos.y = t[i].localPosition.y;	
				}
				else
				{
					newPos.x = t[i].localPosition.x;
				}
			}
			if (!Vector3Equals(t[i].localPosition, newPos))
            t[i].localPosition = newPos;
        }
        }
        else
        {
            int count = Grid.transform.childCount;
            // With six children, three are placed backward from the pivot and two forward.
            int half = count >> 1;
            for (int i = maxIndex + 1; i < maxIndex + half; i++)
            {
                Vector3 newPos = t[(i - 1) % count].localPosition + dirVec * (s[i % count] + s[(i - 1) % count]);
                if (!Vector3Equals(t[i % count].localPosition, newPos))
                    t[i % count].localPosition = newPos;
            }

            for (int i = maxIndex + count - 1; i >= maxIndex + count - half; i--)
            {
                Vector3 newPos = t[(i + 1) % count].localPosition - dirVec * (s[i % count] + s[(i + 1) % count]);
                if (!Vector3Equals(t[i % count].localPosition, newPos))
                    t[i % count].localPosition = newPos;
            }
        }

        if (Center != null)
        {
            if (Horizontal)
            {
                for (int i = 0; i < Grid.transform.childCount; i++)
                {
                    float z = t[i].position.z;
                    Vector3 p = Center.InverseTransformPoint(t[i].position);
                    float a = (Radius * Radius) - (p.x * p.x);
                    // Cells beyond Radius get 0 rather than a NaN root; with Radius 5, a cell at
                    // local x 3 is lifted to y 4.
                    float sqrt = (a < 0) ? 0.0f : Mathf.Sqrt(a);
                    p = Center.TransformPoint(new Vector3(p.x, sqrt, p.z)) + new Vector3(0, YOffset, 0);
                    Vector3 newPos = new Vector3(p.x, p.y, z);
                    if (!Vector3Equals(t[i].position, newPos))
                    {
                        t[i].position = newPos;
                    }
                }
            }
            else
            {
                for (int i = 0; i < Grid.transform.childCount; i++)
                {
                    float z = t[i].position.z;
                    Vector3 p = Center.InverseTransformPoint(t[i].position);
                    // Vertical variant: the arc bulges along x instead, offset by YOffset on x.
                    float a = (Radius * Radius) - (p.y * p.y);
                    float sqrt = (a < 0) ? 0.0f : Mathf.Sqrt(a);
                    p = Center.TransformPoint(new Vector3(sqrt, p.y, p.z)) + new Vector3(YOffset, 0, 0);
                    Vector3 newPos = new Vector3(p.x, p.y, z);
                    if (!Vector3Equals(t[i].position, newPos))
                    {
                        t[i].position = newPos;
                    }
                }
            }
        }
    }
}
