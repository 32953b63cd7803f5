/*
 * Moves, rotates and scales the object through waypoints taken from children named "1", "2", …
 * under "Positions". Start captures each waypoint's world position, rotation and local scale,
 * places the object on the first, then calls setupNextPosition to prepare one leg. Update
 * interpolates that leg over stepTime seconds and prepares the next one when it ends. Without
 * doLoop the component disables itself on reaching the last waypoint.
 */
using System.Collections;
using UnityEngine;

public class Moving : MonoBehaviour
{
	private ArrayList aPositions;
	private ArrayList aRotations;
	private ArrayList aScales;
	private Transform positionParent;
	private int numPositions;
	private int currentPositionIndex;
	private int nextPositionIndex;
	private float currentJourneyTime;
	private float currentStartTime;

    private Vector3 currentPositionRel = Vector3.zero;
    private Vector3 nextPositionRel = Vector3.zero;
    private Vector3 currentCenter = Vector3.zero;

    private Quaternion currentRotation = new Quaternion();
    private Quaternion nextRotation = new Quaternion();

    private Vector3 currentScale = Vector3.zero;
    private Vector3 nextScale = Vector3.zero;
    private Vector3 originalScale = Vector3.zero;

    public bool doLoop = true;
	public float stepTime = 5f; // time for each step
	

	// Use this for initialization
	void Start ()
	{
		aPositions = new ArrayList();
		aRotations = new ArrayList();
		aScales = new ArrayList();

		Transform positionParent = transform.Find("Positions");
		// Child "1" is required; numbering stops at the first gap, so children 1, 2 and 4 give two
		// waypoints.
		if (positionParent == null || positionParent.Find("1") == null) {
			Debug.Log("WARNING: Moving: Start(): no positions defined!");
			enabled = false;
			return;
		}

		Transform posTransform = null;
		int i = 0;
		do {
			i++;
			posTransform = positionParent.Find(i.ToString());
			if (posTransform != null) {
				aPositions.Add(posTransform.position);
				aRotations.Add(posTransform.rotation);
				// Waypoint scales are multipliers applied to the object's own scale: (2,1,1) on an
				// original (0.5,0.5,0.5) gives (1,0.5,0.5).
				aScales.Add(posTransform.localScale);
			}
		}
		while (posTransform != null);

		numPositions = aPositions.Count;
		originalScale = transform.localScale;

        if (aPositions.Count > 0) {
			// nextPositionIndex is still 0 here, so the object starts on waypoint "1".
			transform.position = (Vector3)aPositions[nextPositionIndex];
			transform.rotation = (Quaternion)aRotations[nextPositionIndex];
			Vector3 startScale = (Vector3)aScales[nextPositionIndex];
			startScale.Scale(originalScale);
			transform.localScale = startScale;
        }

        setupNextPosition();
	}

	private void setupNextPosition() {
		// The previous target becomes the start of the new leg.
		currentPositionIndex = nextPositionIndex;
		nextPositionIndex++;
		// With a single waypoint and looping, start and target are both index 0, so the object
		// stays put.
		if (nextPositionIndex >= numPositions) {
			if (doLoop) {
				nextPositionIndex = 0;
			}
			else {
				enabled = false;
				return;
			}
		}

        currentJourneyTime = stepTime;
        // Scaled Time.time is used, so legs pause while Time.timeScale is 0.
        currentStartTime = Time.time;
        currentPositionRel = (Vector3)aPositions[currentPositionIndex];
        nextPositionRel = (Vector3)aPositions[nextPositionIndex];
        // Endpoints are stored relative to their midpoint and the midpoint is added back in
        // Update; for (0,0,0) and (4,0,0) the center is (2,0,0) and the offsets are -2 and +2 on
        // x.
        currentCenter = (currentPositionRel + nextPositionRel);
        currentCenter /= 2.0f;
        currentPositionRel -= currentCenter;
        nextPositionRel -= currentCenter;
        currentRotation = (Quaternion)aRotations[currentPositionIndex];
        nextRotation = (Quaternion)aRotations[nextPositionIndex];
        currentScale = (Vector3)aScales[currentPositionIndex];
        nextScale = (Vector3)aScales[nextPositionIndex];
		currentScale.Scale(originalScale);
        nextScale.Scale(originalScale);
    }

	// Update is called once per frame
	void Update ()
	{
		// p is the elapsed fraction of the leg; Lerp and Slerp clamp it to 0..1, and once it
		// reaches 1 the next leg is set up and the loop repeats with p reduced by one.
		for (float p = ((Time.time - currentStartTime) / currentJourneyTime); p > 0; p--) {
			// position:
			transform.position = Vector3.Lerp(currentPositionRel, nextPositionRel, p);
			transform.position += currentCenter;

			// rotation:
			transform.rotation = Quaternion.Slerp(currentRotation, nextRotation, p);

			// scale:
			transform.localScale = Vector3.Lerp(currentScale, nextScale, p);

			if (p >= 1.0f) {
				setupNextPosition();
				// A stepTime of 0 makes p infinite, and p-- would never bring it to zero, so the
				// loop stops there.
				if (!enabled || float.IsInfinity(p)) break;
			 }
		}
	}
}
