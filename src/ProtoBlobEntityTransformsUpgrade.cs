/*
 * Applies per-entity edits from a list of entries to the GameObjects found for each entity name. A
 * rotation entry sets their local rotation from three comma-separated Euler angles, and a destroy
 * entry destroys them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoBlobEntityTransformsUpgrade
{
	[ProtoBuf.ProtoMember(1, IsRequired = false)]
	public List<ProtoBlobEntityTransformsUpgradeEntry> transforms;

	/// <summary>
	/// Entries are handled in list order. A null list, no matching objects, a null property name or
	/// any other property name leaves the scene unchanged.
	/// </summary>
	public void perform()
	{
		if (this.transforms != null)
		{
			foreach (ProtoBlobEntityTransformsUpgradeEntry proto in this.transforms)
			{
				List<GameObject> list = SVGameManager.Instance.FindExNames(proto.entityName);
				if (list.Count<GameObject>() > 0)
				{
					string propertyName = proto.propertyName;
					if (propertyName != null)
					{
						if (!(propertyName == "rotation"))
						{
							if (propertyName == "destroy")
							{
								foreach (GameObject go in list)
								{
									UnityEngine.Object.Destroy(go);
								}
							}
						}
						else
						{
							float angleX;
							float angleY;
							float angleZ;
							string[] parts = proto.propertyValue.Split(new char[]
							{
								','
							});
							// For example "0,90,0" gives three parts and turns every match 90
							// degrees about Y, while "0,90" or "x,0,0" skips the entry.
							if (parts != null && parts.Length == 3 && float.TryParse(parts[0], out angleX) && float.TryParse(parts[1], out angleY) && float.TryParse(parts[2], out angleZ))
							{
								foreach (GameObject gameObject in list)
								{
									gameObject.transform.localRotation = new Quaternion
									{
										eulerAngles = new Vector3(angleX, angleY, angleZ)
									};
								}
							}
						}
					}
				}
			}
		}
	}

	[ProtoBuf.ProtoContract]
	public class ProtoBlobEntityTransformsUpgradeEntry
	{
		[ProtoBuf.ProtoMember(1, IsRequired = true)]
		public string entityName;

		[ProtoBuf.ProtoMember(2, IsRequired = true)]
		public string propertyName;

		[ProtoBuf.ProtoMember(3, IsRequired = true)]
		public string propertyValue;
	}
}
