using System;
using System.Reflection;
using System.Linq;
using UnityEngine;

public static class ProtoActionHelper
{
    /// <summary>
    /// Scans every loaded assembly for subclasses of PelneVexActionController, including indirect
    /// ones. This is costly, so the result is cached by the caller.
    /// </summary>
    public static Type[] GetActionTypes()
    {
        var baseType = typeof(PelneVexActionController);
		
		return (from asm in UnityScriptHelper.Assemblies
                from type in asm.GetTypes()
                where type.IsSubclassOf(baseType)
                select type).ToArray();
    }
}
