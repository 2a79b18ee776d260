/*
 * Small Unity helpers for scene objects: locating a component's object by checking the parent,
 * then the object, then its children; rewinding an Animation to its first frame; choosing a timer
 * length; naming the platform; building a transform's hierarchy path; and toggling an object's
 * active state after a delay inside a coroutine.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public static class GameHelper
{
    /// <summary>
    /// Checks in a fixed order: the parent wins over the object itself, and both win over any
    /// child. If nothing in that set carries T, the input object is returned, so the result is
    /// never null for a non-null input.
    /// </summary>
    public static GameObject FindComponent<T> (GameObject go)
    where T : Component
    {
        if ((go.transform.parent != null) && (go.transform.parent.GetComponent<T>() != null))
        {
            return go.transform.parent.gameObject;
        }

        if (go.GetComponent<T>() != null)
        {
            return go;
        }

        T componentInChildren = go.GetComponentInChildren<T>();

        if (componentInChildren != null)
        {
            return componentInChildren.gameObject;
        }

        return go;
    }

    public static void ResetAnimation (Animation anim)
    {
        if (anim != null)
        {
            // Play, Rewind and Sample together apply the first frame's pose at once, and Stop then
            // leaves the clip idle at that pose.
            anim.Play();
            anim.Rewind();
            anim.Sample();
            anim.Stop();
        }
    }

    public static int GetDurationOrOverride (int defaultSeconds)
    {
        // A positive experiment variant switches to the database setting, cast to int. A variant
        // of zero or less keeps defaultSeconds.
        if (EosManager.Instance.GetExperimentVariantAsInt("tt_timer_duration_override") > 0)
        {
            return (int)PelneVexDatabase.GetSetting("TimerDurationOverrideSeconds");
        }

        return defaultSeconds;
    }

    public static string PlatformId {
        get {
            string platform = string.Empty;
            platform = "Android";
            string manufacturer = SVPlugin.GetManufacturer();

            // Every device reports "Android" unless its manufacturer equals the WellezoConstants
            // value, in which case that constant is returned.
            if (manufacturer == Legacy.Wellezo.Dravalin.WellezoConstants.Amazon)
            {
                return Legacy.Wellezo.Dravalin.WellezoConstants.Amazon;
            }

            return platform;
        }
    }

    public static StringBuilder TraceSource (Transform transform, StringBuilder message = null)
    {
        if (message == null)
        {
            message = new StringBuilder();
        }

        if (transform.parent != null)
        {
            // The recursion runs up to the root before appending, so names come out root first.
            // For Root > Panel > Button the builder ends up holding "/Root/Panel/Button".
            TraceSource(transform.parent, message);
        }

        message.Append("/");
        message.Append(transform.name);
        return message;
    }

    /// <summary>
    /// Meant to run as a coroutine. It exits at once when the object is already in the wanted
    /// state. Otherwise it waits the delay, or until the end of the frame when the delay is zero or
    /// negative.
    /// </summary>
    public static IEnumerator DelayedSetActive (GameObject go, bool active, float delay = 0.0f)
    {
        if (go.activeSelf == active)
        {
            yield break;
        }

        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }

        // Checked again because another caller may have changed the state during the wait.
        if (go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }
}
