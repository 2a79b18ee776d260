/*
 * Base runtime state for one scripted action. It keeps its data plus started and complete flags,
 * and gives subclasses tolerant string parsers. SVActionSequence calls Start, then Update each
 * frame until IsComplete, and may call ForceComplete or Restart. In auto mode, Update completes
 * the action after one second.
 */
using System.Diagnostics;
using UnityEngine;
using ProtoBuf;

/// <summary>
/// Base controller for all actions. Every subclass needs a constructor that takes an PelneVexAction,
/// because controllers are created through Activator with data as the argument.
/// </summary>
public class PelneVexActionController
{
    /// <summary>
    /// Calls are removed at compile time, together with the evaluation of their arguments, unless
    /// DIAG is defined.
    /// </summary>
    [Conditional("DIAG")]
    protected static void Diag(string formatStr, params object[] args) { }

    /// <summary>
    /// Copied from the data; Blocking is the inverse view of this same field.
    /// </summary>
    public bool nonBlocking;

    public PelneVexActionController(PelneVexAction data)
    {
        nonBlocking = data.nonBlocking;

        this.Data = data;
    }

    public PelneVexAction Data { get; private set; }

    protected float GetFloat(string input)
    {
        float f;
        // Input that TryParseFlexible rejects gives 0, so "abc" and "0" produce the same result.
        if(WellezoConvert.TryParseFlexible(input, out f))
            return f;
        return 0;
    }

    protected int GetInt(string input)
    {
        int i;
        // int.TryParse fails on null or non-numeric text, which then yields 0.
        if(int.TryParse(input, out i))
            return i;
        return 0;
    }

    protected bool GetBool(string input)
    {
        // Only the exact string "1" is true; "true", "01" and null are false.
        return input == "1";
    }

    public bool Blocking
    {
        get { return !nonBlocking; }
        set { nonBlocking = !value; }
    }

    protected bool _hasStarted;
    public bool HasStarted
    {
        get { return _hasStarted; }
        set { _hasStarted = value; }
    }

    protected bool _isComplete;
    /// <summary>
    /// Virtual so subclasses can report completion from their own state; the base version reads the
    /// flag set by ForceComplete.
    /// </summary>
    public virtual bool IsComplete() { return _isComplete; }

    protected SVActionSequence _sequence;
    public SVActionSequence Sequence
    {
        get { return _sequence; }
        set { _sequence = value; }
    }

    /// <summary>
    /// Seconds left before auto mode completes the action. It is decreased only while auto mode is
    /// on, and Restart does not reset it.
    /// </summary>
    private float _autoPlayCountDown = 1f;

    public virtual void Start() 
    {
        _hasStarted = true;
    }

    public virtual void Update()
    {
        // Auto mode is read from PlayerPrefs on every call. Subclasses that override Update lose
        // this auto-completion unless they call base.
        if(SVActionManager.IsAutoMode)
        {
            _autoPlayCountDown -= Time.deltaTime;
            
            if(_autoPlayCountDown <= 0.0f)
                ForceComplete();
        }
    }

    public virtual void ForceComplete() 
    { 
        _isComplete = true;
    }

    public virtual void Restart() 
    {
        // Clearing both flags lets the sequence's StartNextActions call Start again.
        _isComplete = false;
        _hasStarted = false;
    }

    public virtual void Validate(IActionValidator validator) { }
}
