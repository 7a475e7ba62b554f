using UnityEngine;
using System.Collections.Generic;

// This class represents a timeline for some value type. Used primarily for lag compensation.
public class Timeline<T> {

	// Represents a single point in a timeline.
	struct TimelineEntry<U> {
		/// <summary>
		/// Absolute Photon time of the entry, always wrapped into the range 0 to maxTime.
		/// </summary>
		public double t;
		public U v;
	}

	// The entire timeline for the object
	private List<TimelineEntry<T>> timeline; 

	// PhotonNetwork.time() starts at zero whenever a new room is joined and goes up to  4,294,967 until it rolls over.
	// This is max time in seconds.
	private const double maxTime = 4294967.295;

	// Maximum size of difference in time that we assume to be intentional. Anything larger indicates that
	// PhotonNetwork.time has rolled over.
	private const double maxTimeDiff = 2147483.6475;

	// Maximum size of the timeline before it starts culling items
	private const int maxTimelineSize = 50;

	// A locked time indicates that time doesn't advance for this object, but maintains values in the future.
	private double lockedTime;
	private bool isTimeLocked;

	// For comparing times, tolerance of accuracy in seconds
	private const double eps = 0.05;
	
	// Constructor
	public Timeline () {
		timeline = new List<TimelineEntry<T>>();
	}
	
	// Returns true if the timeline is empty
	public bool IsEmpty () {
		if (timeline.Count == 0) {
			return true;
		}
		return false;
	}
	
	// Interpolates and returns a value from the timeline at the specified point t.
	// t is an offset in seconds ahead of the current network time.
	// For example: Get(0), gets the value at the current network time, Get(0.1), gets the value 100ms in the future.
	public T Get (double t) {

		// Empty timeline case
		if (timeline.Count == 0) {
			return default(T);
		}

		// Single entry timeline case
		if (timeline.Count == 1) {
			return timeline[0].v;
		}

		// Interpolate between points
		for (int i = timeline.Count - 1; i > 0; i--) {
			double e0t = RelativeTime(timeline[i-1].t);
			double e1t = RelativeTime(timeline[i].t);
			// Strict comparisons, so a t that lands exactly on an entry is caught by the equality
			// branches below.
			if (e0t < t && e1t > t) {
				return Interp(timeline[i-1].v, timeline[i].v, (t - e0t)/(e1t - e0t));
			// For a floating point error case
			} else if (e0t == t) {
				return timeline[i-1].v;
			} else if (e1t == t) {
				return timeline[i].v;
			}
		}
		
		// The time is beyond the far end of the timeline, extrapolate values.
		if (t > RelativeTime (timeline[timeline.Count-1].t)) {
			// Past the newest entry, extrapolate forward from the last two entries.
			return Extrap(timeline[timeline.Count-2], timeline[timeline.Count-1], t);
		} else {
			// Before the oldest entry, the fraction in Extrap goes negative and extrapolates
			// backward from the first two.
			return Extrap(timeline[0], timeline[1], t);
		}

	}
	
	// Linearly interpolates between two values at time t.
	T Interp(T v0, T v1, double t) {
		if (typeof (T) == typeof (Vector3)) {
			return (T) (object) Vector3.Lerp((Vector3) (object) v0, (Vector3) (object) v1, (float) t);
		} else if (typeof (T) == typeof (Quaternion)) {
			return (T) (object) Quaternion.Slerp((Quaternion) (object) v0, (Quaternion) (object) v1, (float) t);
		} else {
			Util.LogError("Interpolation not implemented for type "+typeof(T));
			return default(T);
		}
	}
	
	// Linearly extrapolates values at time t.
	private T Extrap(TimelineEntry<T> e0, TimelineEntry<T> e1, double t) {
		if (typeof (T) == typeof (Vector3)) {
			Vector3 result = (Vector3) (object) e0.v;
			// Example: e0 is (0,0,0) at 0 s, e1 is (1,0,0) at 1 s, t is 1.5, so the fraction is
			// 1.5 and the result is (1.5,0,0).
			result = result + (float) ((t - RelativeTime(e0.t)) / (RelativeTime(e1.t) - RelativeTime(e0.t))) * ((Vector3) (object) e1.v - (Vector3) (object) e0.v);
			return (T) (object) result;
		} else if (typeof (T) == typeof (Quaternion)) {
			// Rotations are not extrapolated; the newest known rotation is held.
			return e1.v;
		} else {
			Util.LogError("Extrapolation not implemented for type "+typeof(T));
			return default(T);
		}
	}
	
	// Sets a value in the timeline.
	// t is an offset in seconds from the current network time.
	// -1.0 would be one second in the past. 
	// 1.0 would be one second in the future.
	public void Set (double t, T v) {
		// Absolute time now
		TimelineEntry<T> e;
		e.t = AbsoluteTime(t);
		e.v = v;
		
		// Empty timeline
		if (timeline.Count == 0) {
			timeline.Add(e);
			Cull ();
			return;
		}

		// Scans from newest to oldest. A time within eps (0.05 s) of an existing entry replaces
		// that entry, so the list stays sorted and holds no near-duplicates.
		for (int i = timeline.Count - 1; i > 0; i--) {
		
			// Replace ignoring epsilon if it's already in the timeline
			if (EqualsTime (e.t, timeline[i].t)) {
				timeline[i] = e;
				Cull();
				return;
			// Replace with epsilon if it's already in the timeline
			} else if (EqualsTime (e.t, timeline[i-1].t)) {
				timeline[i-1] = e;
				Cull();
				return;
			// It is new, and it lies between i-1 and i, so insert it at i
			} else if (e.t < timeline[i].t && e.t > timeline[i-1].t) {
				timeline.Insert(i, e);
				Cull();
				return;
			}
		}
		
		// It's the earliest to be entered
		if (e.t < timeline[0].t) {
			timeline.Insert(0, e);
		
		// It's the latest to be entered
		} else if (e.t > timeline[timeline.Count-1].t) {
			timeline.Add(e);
		}
		
		// Cull if oversize
		Cull();

	}
	
	// Cull unnecessary events
	void Cull() {
		// Cull runs after every insert, so the count never passes 50; at 50 the oldest 40 are
		// dropped and 10 remain.
		if (timeline.Count >= maxTimelineSize) {
			// Remove a bunch of old entries
			timeline.RemoveRange(0, 40);
		}
	}
	
	// Locked time
	public void LockTime() {
		// Freezes "now" at the current network time, so relative offsets stop moving until
		// UnlockTime.
		isTimeLocked = true;
		lockedTime = PhotonNetwork.time;
	}
	
	public void UnlockTime() {
		isTimeLocked = false;
	}

	// Returns time t in relative terms. ie. -1.0 = one second ago, 1.0 = one second in the future
	public double RelativeTime(double t) {
	
		double now = isTimeLocked? lockedTime : PhotonNetwork.time;
	
		// If the difference is too big, this indicates one value is before photonTime rolled over and the other is after.
		if (Mathf.Abs((float)(t - now)) > maxTimeDiff) {
			if (t > now) {
				t -= maxTime;
			} else {
				now -= maxTime;
			}
		}

		return (t - now);
	}
	
	// Compare times with tolerance
	public bool EqualsTime (double t0, double t1) {
		if (t0-t1 < eps && t0-t1 > -eps) {
			return true;
		}
		return false;
	}
	
	// Returns a ... absolute time for setting.
	public double AbsoluteTime(double t) {
		double now = isTimeLocked? lockedTime : PhotonNetwork.time;
		
		double time = now + t;
		// Example: now 4294967.0 plus 0.5 gives 4294967.5, which wraps to 0.205.
		if (time >= maxTime) {
			time -= maxTime;
		}
		return time;
	}

	// Clears the timeline
	public void Clear() {
		timeline.Clear();
	}

	public void Draw(LineRenderer lr) {
	}
	
	// Print the latest added items in the timeline
	public void PrintLast (int count) {
		// Clamped so a request larger than the timeline prints every entry.
		if (count > timeline.Count) {
			count = timeline.Count;
		}
		
		Util.Log("///// Last "+count+" known values for timeline:");
		for (int i = timeline.Count-count; i < timeline.Count; i++) {
			Util.Log("\t(" + RelativeTime(timeline[i].t) + ", " + timeline[i].v+")");
		}
		Util.Log("\\\\\\\\\\");
	}
	
	// Clear any points ahead in time to allow for patching
	public void ClearFutures () {
		double now = isTimeLocked? lockedTime : PhotonNetwork.time;

		// Walks from the newest entry and stops at the first one not after now; this relies on the
		// list being sorted.
		for (int i = timeline.Count-1; i >= 0; i--) {
			if (timeline[i].t > now) {
				timeline.RemoveAt(i);
			} else {
				return;
			}
		}
	}
}
