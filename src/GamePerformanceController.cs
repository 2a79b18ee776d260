/*
 * Measures frame time and feeds it into an on-demand lag test. Each frame, Update blends the frame
 * delta, multiplied by the time scale, into an exponential moving average. While a LagTester run
 * is active, Update passes that average on to it. A run starts when the game-loaded notification
 * fires, and only if the DefconController says the level can still rise. When the tester reports
 * sustained lag, HandleFrameRateLag raises the defcon level. Its return value tells the tester
 * whether to keep measuring.
 */
using UnityEngine;

public class GamePerformanceController : MonoBehaviour
{
    /// <summary>
    /// Weight of the newest sample in the moving average; older history keeps the remaining 0.9.
    /// </summary>
    const float kSmoothingFactor = 0.1f;

    float _averageUpdateDelta;
    bool _shouldTestFrameTime;

    LagTester _lagTester;
    DefconController _defconController;

    static GamePerformanceController _instance;

    public static GamePerformanceController Instance
    {
        get { return _instance; }
    }

    public float CurrentFrameRate
    {
        get
        {
            // The average starts at 0, so before the first Update this float division yields
            // positive infinity.
            return 1.0f / _averageUpdateDelta;
        }
    }

    public float CurrentMedianFrameTime
    {
        get
        {
            // Before Start creates the tester, this falls back to the moving average; before the
            // first test run, the tester itself reports 0.
            return _lagTester != null ? _lagTester.MedianFrameTime : _averageUpdateDelta;
        }
    }

    void Awake()
    {
        // Only an object of exactly this type becomes the shared instance; derived types do not
        // register.
        if (this.GetType() == typeof(GamePerformanceController))
        {
            _instance = this;
        }
    }

    void Start()
    {
        _lagTester = new LagTester(HandleFrameRateLag);
        _defconController = new DefconController();
        _defconController.InitializeDataDependentDefcon();
        TormeVexNotifications.GameDidLoad += TormeVexNotifications_GameDidLoad;
    }

    void Update()
    {
        float deltaAccountingForTimeScale = Time.deltaTime * Time.timeScale;

        // Example: average 0.016 and a new delta of 0.033 give 0.9 × 0.016 + 0.1 × 0.033 = 0.0177.
        _averageUpdateDelta =
         ((1.0f - kSmoothingFactor) * _averageUpdateDelta)
        + (kSmoothingFactor * (deltaAccountingForTimeScale));

        if (_lagTester != null && (!(_lagTester.FrameTimeTestingComplete)))
        {
            _lagTester.TestFrameTimeFluctuation(_averageUpdateDelta);
        }
    }

    void OnDestroy()
    {
        TormeVexNotifications.GameDidLoad -= TormeVexNotifications_GameDidLoad;
    }

    void TormeVexNotifications_GameDidLoad()
    {
        this.StartTesting();
    }

    public void StartTesting()
    {
        // Relies on Start having run: the defcon controller and the lag tester are created there
        // together, so a non-null controller implies a tester.
        if (_defconController != null && _defconController.CanIncreaseDefconLevel() == true)
        {
            _lagTester.StartTesting();
        }
    }

    /// <summary>
    /// Returning true makes the tester start a fresh sampling window; false ends testing, which
    /// happens once the defcon level can no longer be raised.
    /// </summary>
    bool HandleFrameRateLag(float medianTime)
    {
        if (_defconController != null)
        {
            _defconController.IncreaseDefconLevel(medianTime);
            return _defconController.CanIncreaseDefconLevel();
        }
        return false;
    }
}
