/*
 * Drops four objects, s, a, l and e, from their hang transforms to their scene positions with a
 * bounce, and Hide lifts them back. Start records each scene position as the shown spot, parks the
 * object at its hang point and can show at once. Show and Hide first stop running tweens, then
 * hand out delays of 0.1 to 0.7 seconds in shuffled order.
 */
using UnityEngine;

public class SalesHang : MonoBehaviour {
	
	public const float FALL_TIME = 2f;
	
	public bool showOnStart;
	public GameObject s;
	public GameObject a;
	public GameObject l;
	public GameObject e;
	
	public Transform sH;
	public Transform aH;
	public Transform lH;
	public Transform eH;
	
	Vector3 sStart;
	Vector3 sEnd;
	
	Vector3 aStart;
	Vector3 aEnd;
	
	Vector3 lStart;
	Vector3 lEnd;
	
	Vector3 eStart;
	Vector3 eEnd;
	
	/// <summary>
	/// Any missing object or hang transform removes this component at once, so Start never runs on
	/// it.
	/// </summary>
	void Awake() {
		if (s == null || sH == null ||
		    a == null || aH == null ||
		    l == null || lH == null ||
		    e == null || eH == null) {
			DestroyImmediate(this);
		}
	}
	
	void Start() {
		sStart = s.transform.position;
		sEnd = sH.position;
		// Each object starts parked at its hang point; its recorded scene position is where Show
		// moves it.
		s.transform.position = sEnd;
		
		aStart = a.transform.position;
		aEnd = aH.position;
		a.transform.position = aEnd;
		
		lStart = l.transform.position;
		lEnd = lH.position;
		l.transform.position = lEnd;
		
		eStart = e.transform.position;
		eEnd = eH.position;
		e.transform.position = eEnd;
		
		if (showOnStart) {
			Show ();
		}
		
	}
	
	public void Show() {
		float[] delays = new float[] {.1f, .3f, .5f, .7f};
		// A random comparer shuffles the four delays, so the objects land in a varying order on
		// each call.
		System.Array.Sort(delays, (f0, f1) => Random.Range(-1, 2) );
		
		// Stopping the running tweens first keeps a Show that interrupts a Hide, or the reverse,
		// from fighting over the same object.
		try{iTween.Stop(s);}catch{}
		try{iTween.Stop(a);}catch{}
		try{iTween.Stop(l);}catch{}
		try{iTween.Stop(e);}catch{}
		
		iTween.MoveTo(s, iTween.Hash(
			"delay", delays[0],
			"time", FALL_TIME,
			"position", sStart,
			"easetype", iTween.EaseType.easeOutBounce
		));
		
		iTween.MoveTo(a, iTween.Hash(
			"delay", delays[1],
			"time", FALL_TIME,
			"position", aStart,
			"easetype", iTween.EaseType.easeOutBounce
		));
		
		iTween.MoveTo(l, iTween.Hash(
			"delay", delays[2],
			"time", FALL_TIME,
			"position", lStart,
			"easetype", iTween.EaseType.easeOutBounce
		));
		
		iTween.MoveTo(e, iTween.Hash(
			"delay", delays[3],
			"time", FALL_TIME,
			"position", eStart,
			"easetype", iTween.EaseType.easeOutBounce
		));
	}
	
	/// <summary>
	/// Hide uses the same bounce and fall time, so the objects bounce as they reach their hang
	/// points.
	/// </summary>
	public void Hide() {
		float[] delays = new float[] {.1f, .3f, .5f, .7f};
		System.Array.Sort(delays, (f0, f1) => Random.Range(-1, 2) );
		
		try{iTween.Stop(s);}catch{}
		try{iTween.Stop(a);}catch{}
		try{iTween.Stop(l);}catch{}
		try{iTween.Stop(e);}catch{}
		
		iTween.MoveTo(s, iTween.Hash(
			"delay", delays[0],
			"time", FALL_TIME,
			"position", sEnd,
			"easetype", iTween.EaseType.easeOutBounce
		));
		
		iTween.MoveTo(a, iTween.Hash(
			"delay", delays[1],
			"time", FALL_TIME,
			"position", aEnd,
			"easetype", iTween.EaseType.easeOutBounce
		));
		
		iTween.MoveTo(l, iTween.Hash(
			"delay", delays[2],
			"time", FALL_TIME,
			"position", lEnd,
			"easetype", iTween.EaseType.easeOutBounce
		));
		
		iTween.MoveTo(e, iTween.Hash(
			"delay", delays[3],
			"time", FALL_TIME,
			"position", eEnd,
			"easetype", iTween.EaseType.easeOutBounce
		));
	}
	
}
