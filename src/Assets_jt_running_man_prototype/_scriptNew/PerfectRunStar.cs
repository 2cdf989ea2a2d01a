/*
 * Animates a perfect-run star: it steps an outer segment through five 72-degree positions and
 * blinks an inner star between two colours. Both are derived from Time.time on every frame.
 */
using UnityEngine;
using Happy.UI;

public class PerfectRunStar : MonoBehaviour {

    [SerializeField]
    private GameObject RotatingSegment;

    [SerializeField]
    private HappyImage InnerStar;

    [SerializeField]
    private Color InnerStarOff;

    [SerializeField]
    private Color InnerStarOn;

    private bool innerStarIsOn;

    [SerializeField]
    private float RotationPeriod = 0.1f;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Advance .rotation between the equivilant of [0....4] in 72 degree increments
        int ring = (int)((Time.time % (5 * this.RotationPeriod)) / this.RotationPeriod);
        // With RotationPeriod 0.1 and Time.time 0.37: 0.37 mod 0.5 = 0.37, and 0.37 / 0.1 = 3.7,
        // which truncates to 3, giving 216 degrees.
        RotatingSegment.transform.rotation = Quaternion.AngleAxis(ring * 72.0f,Vector3.forward);

        // Toggle Inner Star
        bool innerStarShouldBeOn = (Time.time % (RotationPeriod * 2)) > RotationPeriod;
        // The inner star is on during the second half of each two-period window. Its colour is
        // assigned only when that state flips.
        if (innerStarShouldBeOn != innerStarIsOn)
        {
            innerStarIsOn = innerStarShouldBeOn;
            if (innerStarShouldBeOn)
            {
                InnerStar.color = InnerStarOn;
            }
            else
            {
                InnerStar.color = InnerStarOff;
            }
        }


	}
}
