using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// A closed range of torque values, FarLeft to FarRight, that lands the wheel on one slot.
/// </summary>
public class SpinSpan {
	private int _farLeft;
	private int _farRight;
	
	public SpinSpan(int fL, int fR){
		_farLeft = fL;
		_farRight = fR;
	}

	public int FarLeft {
		get {return _farLeft;}
	}
	
	public int FarRight {
		get {return _farRight;}
	}
}

public class WatchToEarnSpinner : MonoBehaviour {
	public const float SLOT_ANGLE = 30.0f;
	public const float VELOCITY_SLOW_FOR_PRIZE = 200.0f;

	private const float MAX_TORQUE = 2000.0f;
	private const float MIN_TORQUE = 400.0f;

	private const string SND_WHEEL_SPIN = "sndWheelSpin";

	private DateTime _now;
	private double _totalTimeDragged = 0;
	private float _totalDeltaYDragged = 0;

	/// <summary>
	/// One entry per slot, indexed by slot number minus one; each holds two torque ranges, a weaker
	/// and a stronger spin that both stop on that slot.
	/// </summary>
	private SpinSpan[][] SpinSpans = new SpinSpan[12][];
	private Rigidbody2D rb;
	public GameObject objectToSpin;

		
	public WatchToEarnSpinner() {
	}	
			
	void Awake() {
		SpinSpans[0] = new SpinSpan[] {new SpinSpan(775, 795), new SpinSpan(1169, 1185)};
		SpinSpans[1] = new SpinSpan[] {new SpinSpan(813, 830), new SpinSpan(1203, 1217)};
		SpinSpans[2] = new SpinSpan[] {new SpinSpan(842, 860), new SpinSpan(1235, 1253)};
		SpinSpans[3] = new SpinSpan[] {new SpinSpan(878, 892), new SpinSpan(1269, 1284)};
		SpinSpans[4] = new SpinSpan[] {new SpinSpan(910, 926), new SpinSpan(1302, 1318)};
		SpinSpans[5] = new SpinSpan[] {new SpinSpan(942, 960), new SpinSpan(1333, 1350)};
		SpinSpans[6] = new SpinSpan[] {new SpinSpan(974, 992), new SpinSpan(1366, 1385)};
		SpinSpans[7] = new SpinSpan[] {new SpinSpan(1009, 1025), new SpinSpan(1400, 1418)};
		SpinSpans[8] = new SpinSpan[] {new SpinSpan(1040, 1058), new SpinSpan(1432, 1450)};
		SpinSpans[9] = new SpinSpan[] {new SpinSpan(1076, 1088), new SpinSpan(1465, 1480)};
		SpinSpans[10] = new SpinSpan[] {new SpinSpan(1106, 1124), new SpinSpan(1498, 1514)};
		SpinSpans[11] = new SpinSpan[] {new SpinSpan(1140, 1156), new SpinSpan(1530, 1550)};
	}
	
	void Start () {
		// The rigidbody is what will be influenced by touch delta to get the wheel to spin
		rb = objectToSpin.AddComponent<Rigidbody2D>();
		rb.mass = 1f;
		rb.simulated = true;
		rb.drag = 0f;
		// Angular drag alone sets how fast the wheel slows, so the torque spans depend on this
		// value.
		rb.angularDrag = 1.25f; // A higher number here makes the wheel squeal to a stop
		rb.gravityScale = 0f;
		rb.sleepMode = RigidbodySleepMode2D.StartAwake;
		rb.interpolation = RigidbodyInterpolation2D.None;
		// Only rotation stays free, so torque spins the wheel in place.
		rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;
	}
	
	void Update () {
	}

	// Udpate delta dragged before physically spinning for ease of control of the wheel
	private void OnPress(bool isPressed) {
		if (isPressed == true) {
			_now = SVDateTime.Now;
			_totalTimeDragged = 0;
			_totalDeltaYDragged = 0;
		}
		else {
			TimeSpan ts = (SVDateTime.Now) - _now;
			_totalTimeDragged = ts.TotalMilliseconds;
			// Drag distance per millisecond; a press and release in the same millisecond divides
			// by zero.
			float velocityDrag = _totalDeltaYDragged / Convert.ToSingle(_totalTimeDragged);
			// Vector2.down.y is -1, so the floor is -2000; a drag of 0.5 per ms gives 200, kept
			// over -2000.
			float torqueDrag = Math.Max((velocityDrag * MIN_TORQUE), Vector2.down.y * MAX_TORQUE);
			// An absolute value is never below zero, so the toaster branch never runs and every
			// release spins the wheel.
			if (Math.Abs(torqueDrag) < 0.0f) {
				ToasterHelper.ShowGenericActionToaster( ZLoc.instance.T("Dialogs", "WatchToEarn_Game_SpinFaster"), ZLoc.instance.T("Dialogs", "Okay"), 
			                                       () => { }, 3.0f);
			} else {
				// Calc the torque for the taste of the user and the torque that makes the slot win
				RewardWheelManager.Instance.SpinCurrentGameWheel();
				TormeVexNotifications.RaiseSound(SND_WHEEL_SPIN);
				float matchedUserAndServerTorque = GetTorqueForSlot(RewardWheelManager.Instance.CurrentGameWheel.PlacementLastSlotWon, torqueDrag);
				// Multiplying by -1 turns the wheel clockwise.
				rb.AddTorque(matchedUserAndServerTorque * Vector2.down.y);
			}
		}
	}

	private void OnDrag(Vector2 delta) {
		// Sum delta of drag is important when the wheel is already spinning and the user drags quickly over it. We don't want it to spin much faster 
		// but we still want it to respect the user has touched it
		_totalDeltaYDragged += delta.y;
	}
	
	// Combining the slot won with the user input drag, pick a torque that lands the wheel on that slot
	private float GetTorqueForSlot(int slot, float userInputTorque) {
		// Slots are numbered from 1, so slot 1 reads index 0; a slot of 0 or above 12 throws.
		SpinSpan[] spinSpansSlots = SpinSpans[slot - 1];
		int spinSpan = 0;
		// Keeps the last span whose FarRight exceeds the user torque, so a torque under both upper
		// bounds picks the stronger span and a torque above both stays on span 0.
		for (int i = 0; i < spinSpansSlots.Length; i++) {
			if (userInputTorque < spinSpansSlots[i].FarRight) {
				spinSpan = i;
			}
		}
		
		// Steps back to the weaker span when its upper bound is the closer of the two; with the
		// weaker bound never above the stronger, the gap to the weaker one is never larger, so
		// this always fires once spinSpan is 1.
		if (spinSpan != 0 && (spinSpansSlots[spinSpan - 1].FarRight - userInputTorque) < (spinSpansSlots[spinSpan].FarRight - userInputTorque)) {
			spinSpan --;
		}		

		// The final torque is drawn inside the chosen span, so the user's drag only steers which
		// span is used, never the exact landing.
		return UnityEngine.Random.Range((float)spinSpansSlots[spinSpan].FarLeft, (float)spinSpansSlots[spinSpan].FarRight);
	}
}
