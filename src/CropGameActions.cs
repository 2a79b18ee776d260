/*
 * Base for crop tutorial actions: reads the crop type from param1 and an "x,y" UI offset from
 * param2, setting both offsets to zero when there are fewer than two parts.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

public class CropGameActions : PelneVexActionController
{
	protected string cropType;
	protected float uiOffsetX;
	protected float uiOffsetY;
	/// <summary>
	/// Filled by the subclasses in Start.
	/// </summary>
	protected List<GameObject> worldEntitiesGroup;

	public CropGameActions(PelneVexAction data) : base(data)
	{
		this.cropType = data.param1;
		String[] offsetParams = data.param2.Split(',');
		if (offsetParams.Length < 2) {
			this.uiOffsetX = this.uiOffsetY = 0.0f;
		} else {
			this.uiOffsetX = GetFloat(offsetParams[0].Trim());
			this.uiOffsetY = GetFloat(offsetParams[1].Trim());			
		}
	}
}
