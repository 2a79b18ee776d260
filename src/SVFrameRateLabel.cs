/*
 * Keeps the state for an on-screen frame rate label: a static handle to the live instance, an
 * on/off flag and a position. The position starts at a sentinel and takes the top-right corner
 * when drawing is switched on, unless Position was set first.
 */
using UnityEngine;

public sealed class SVFrameRateLabel : MonoBehaviour
{
    #region Fields
    public static SVFrameRateLabel Instance;

    private const float kSmoothingFactor = 0.1f;
    private const float kScreenAreaFactor = 0.95f;

    private const float kLabelWidth = 100;
    private const float kLabelHeight = 50;

    private bool mDrawFrameRate = false;

    /// <summary>
    /// (-1, -1) marks "no position chosen"; a Position set to exactly this value is replaced by the
    /// default.
    /// </summary>
    private static Vector2 UNINITIALIZED_POSITION = new Vector2(-1.0f, -1.0f);
    private Vector2 _position = UNINITIALIZED_POSITION;

    public bool enableCorner = true;
    #endregion
    #region Constructors
    public SVFrameRateLabel()
    {
        // Only an exact SVFrameRateLabel registers itself, so a subclass leaves Instance
        // unchanged.
        if (this.GetType() == typeof(SVFrameRateLabel))
        {
            Instance = this;
        }
    }
    #endregion
    #region Properties
    public bool DrawFrameRate
    {
        get
        {
            return mDrawFrameRate;
        }
        set
        {
            mDrawFrameRate = value;
            if (mDrawFrameRate)
            {
                OnDrawFrameRate();
            }
        }
    }

    public Vector2 Position
    {
        get { return _position; }
        set { _position = value; }
    }

    public float ScreenRight
    {
        // For a 1920-wide screen this gives 1820, so a 100-wide label ends at the right edge.
        get { return Screen.width - kLabelWidth; }
    }

    public float ScreenBottom
    {
        get { return Screen.height - kLabelHeight; }
    }

    public float ScreenLeft
    {
        get { return 0.0f; }
    }

    public float ScreenTop
    {
        get { return 0.0f; }
    }
    #endregion
    #region Methods
    public Vector2 GetDefaultPosition()
    {
        return new Vector2(ScreenRight, ScreenTop);
    }
    
    void OnDestroy()
    {
        Instance = null;
    }
    
    private void OnDrawFrameRate()
    {
        if (_position == UNINITIALIZED_POSITION)
        {
            _position = GetDefaultPosition();
        }
    }
    #endregion
}
