/*
 * Collects every type in ViewModelBase's assembly that is or derives from ViewModelBase, fills a
 * method cache from that list on a background thread, and answers function and property lookups
 * from that cache. Unity calls Awake before Start, so the list is complete before the thread reads
 * it.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Threading;

public partial class ViewModelCacheManager : MonoBehaviour
{
    private System.Action _cachingCompleteCallback;

    public static ViewModelCacheManager Instance;

    private ViewModelMethodCache methodCache = new ViewModelMethodCache();

    private void Awake() {
        // Exact type check: an instance of a subclass does not become Instance.
        if (this.GetType() == typeof(ViewModelCacheManager)) {
            ViewModelCacheManager.Instance = this;
        }
        RegisterFunctionTypes();
    }

    private void Start() {
        // Build runs off Unity's main thread, so Start returns without waiting for the cache.
        System.Threading.Thread developmentThread = new System.Threading.Thread(BuildMethodInfoCache);
        developmentThread.Start();
    }

    public MethodInfo GetFunctionInfo(ViewModelBase caller, string functionName){
        return methodCache.GetFunctionInfo(caller, functionName);
    }

    public MethodInfo GetPropertyInfo(ViewModelBase caller, string propertyName){
        return methodCache.GetPropertyInfo(caller, propertyName);
    }

    private System.Collections.Generic.List<Type> _viewModelTypes = new System.Collections.Generic.List<Type>();

    private void RegisterFunctionTypes() {
        foreach (Type type in typeof(ViewModelBase).Assembly.GetTypes()) {
            if (typeof(ViewModelBase).IsAssignableFrom(type)) {
                _viewModelTypes.Add(type);
            }
        }
    }

    private void BuildMethodInfoCache() {
        methodCache.Build(_viewModelTypes);
    }
}
