/*
 * Decides whether the game is lagging by sampling a smoothed frame time at fixed wall-clock
 * intervals within a time-limited window. StartTesting reads four database settings and fills a
 * sorted fixed-length queue of samples. After that, TestFrameTimeFluctuation must be called
 * regularly. Once the queue is full and its median exceeds the threshold, the lag callback runs. A
 * true result restarts the window with an empty queue, and false ends testing. Testing also ends
 * once the current time passes the end time.
 */
using System;

public class LagTester
{
    const string TESTING_FREQUENCY_SETTING = "FrameTimeTestingFrequencyMilliseconds";
    const string TESTING_DURATION_SETTING = "FrameTimeTestingDurationSeconds";
    const string TESTING_SAMPLE_SETTING = "FrameTimeTestingSampleSize"; 
    const string LAG_THRESHOLD_SETTING = "FrameTimeLagThreshold";

    float _frameTimeLagThreshhold;
    long _testingFrequencyMilliseconds;

    long _nextTestTime;
    long _testEndTime;

    SortedFixedLengthQueue _testedValues;
    Func<float, bool> OnLag;

    public LagTester(Func<float, bool> lagHandler)
    {
        // Marked complete from the start, so calls to TestFrameTimeFluctuation do nothing until
        // StartTesting runs.
        FrameTimeTestingComplete = true;
        OnLag = lagHandler;
    }

    public float MedianFrameTime
    {
        get
        {
            return _testedValues != null ? _testedValues.Median : 0.0f;
        }
    }

    public bool FrameTimeTestingComplete
    {
        get;
        set;
    }

    public void StartTesting()
    {
        RefreshThreshhold();
        RefreshEndTime();

        int samples = (int)PelneVexDatabase.GetSetting(TESTING_SAMPLE_SETTING);
        _testedValues = new SortedFixedLengthQueue(samples, recycleOldestOnFull: true);
        _testingFrequencyMilliseconds = (int)PelneVexDatabase.GetSetting(TESTING_FREQUENCY_SETTING);

        // The first sample is taken only after one full interval has passed.
        _nextTestTime = SVTime.CurrentUnixMS() + _testingFrequencyMilliseconds;
        FrameTimeTestingComplete = false;
    }

    public void RefreshThreshhold()
    {
        // The threshold is a multiple of the target frame duration; for example, a setting of 1.5
        // with a target of 30 fps gives 1.5 / 30 = 0.05 seconds.
        _frameTimeLagThreshhold = ((float)PelneVexDatabase.GetSetting(LAG_THRESHOLD_SETTING)) * 1.0f / UnityEngine.Application.targetFrameRate;
    }

    void RefreshEndTime()
    {
        // The duration setting is in seconds; for example, 10 places the end 10,000 ms after the
        // current time.
        _testEndTime = SVTime.CurrentUnixMS() + ((int)PelneVexDatabase.GetSetting(TESTING_DURATION_SETTING)) * 1000L;
    }

    public void TestFrameTimeFluctuation(float currentAverageFrameTime)
    {
        if (FrameTimeTestingComplete)
        {
            return;
        }

        var timestamp = SVTime.CurrentUnixMS();

        if (timestamp > _testEndTime)
        {
            FrameTimeTestingComplete = true;
            return;
        }

        if (timestamp > _nextTestTime)
        {
            _testedValues.Enqueue(currentAverageFrameTime);
            var median = _testedValues.Median;
            // A median is acted on only once the queue holds the full sample count; the recycling
            // queue then drops its oldest value on each new sample.
            if (_testedValues.IsFull && median > this._frameTimeLagThreshhold)
            {
                // On true, the deadline moves out by another full duration and sampling starts
                // over from an empty queue, so the next decision needs a complete new set of
                // samples.
                if (OnLag(median))
                {
                    RefreshEndTime();
                    _testedValues.Clear();
                }
                else
                {
                    FrameTimeTestingComplete = true;
                    return;
                }
            }

            // The next sample is scheduled relative to this sample's time, not to the previous
            // schedule.
            _nextTestTime = timestamp + _testingFrequencyMilliseconds;
        }
    }
}
