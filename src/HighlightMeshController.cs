/*
 * Lights the vertices of a highlight mesh for land expansion plots that have no dc_plotContains
 * value, and pulses the mesh's alpha. Each highlight notification paints the previous set's
 * vertices back to 0 before painting the new ids to 255. LateUpdate then moves the queued ids into
 * the set that the next notification will clear.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class HighlightMeshController : LandExpansionEffect
{

    private HashSet<string> _lastHighlight;
    private HashSet<string> _nextHighlight = new HashSet<string>();
    private float _fade;

    [SerializeField] private Renderer _meshRenderer;

    public float PulseInterval = 1.5f;

    // The Events

    private void LandExpansionHighlightCallback(HashSet<string> ids)
    {
        // A null or empty set, or one in which every plot has contents, hides the renderer and
        // leaves the previous paint in place.
        var emptyPlotIds = new List<string>();
        if (ids != null && ids.Count > 0)
        {
            // Remove based on targeting.
            foreach (string id in ids)
            {
                var exp = LandExpansionManager.Instance.GetLandExpansion(id);
                if(string.IsNullOrEmpty(exp.dc_plotContains))
                    emptyPlotIds.Add(id);
            }
        }

        if (emptyPlotIds.Count == 0)
        {
            // Turn it off instead of having it sit there in its dim state.
            if (_meshRenderer != null)
            {
                _meshRenderer.enabled = false;
            }
            return; // early out
        }
        if (_meshRenderer != null)
        {
            _meshRenderer.enabled = true;
        }

        // Clear the previous highlight, then queue the new ids
        if (_lastHighlight != null)
        {
            foreach (var v in _lastHighlight)
            {
                PaintVerts(v, 0);
            }
            _lastHighlight = null;
        }

        foreach (var v in emptyPlotIds)
        {
            PaintVerts(v, 255); // turns verts on
            _nextHighlight.Add(v);
        }
    }

    // Unity Events
    void Start()
    {
        _clearColor = 0;
        Setup();
        SVGameNotifications.LandExpansionHighlight += LandExpansionHighlightCallback;
    }

    void OnDestroy()
    {
        SVGameNotifications.LandExpansionHighlight -= LandExpansionHighlightCallback;
    }

    void LateUpdate()
    {
        DoUpdate();

        // Runs once after each notification that cleared the old set, so the ids just painted
        // become the set cleared next time.
        if (_lastHighlight == null)
        {
            _lastHighlight = _nextHighlight;
            _nextHighlight = new HashSet<string>();
            _fade = 1f;
        }

        // Alpha ping-pongs from 0 to 1 and back, one leg per PulseInterval seconds; with 1.5 it
        // peaks at 1.5 s and returns to 0 at 3 s.
        _fade = Mathf.PingPong(Time.time / this.PulseInterval, 1f);
        if (_meshRenderer.enabled)
        {
            _meshRenderer.materials[0].SetVector("_Color",
            new Vector4(1f, 1f, 1f, _fade));
        }
    }
}
