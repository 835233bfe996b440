/*
 * Temporarily replaces path following. SetLine disables FollowPath and sets a target and an end
 * time, and Update moves the aircraft toward that target until then. After that, FollowPath
 * resumes from the race path's next node and this component removes itself.
 */
using UnityEngine;

public class FollowLine : MonoBehaviour {
    private Vector3 targetposition;
    private float endTime;
    private AircraftControl aircraft;
    private Vector3 dir;
    void Start() {
        aircraft = GetComponent<AircraftControl>();
    }

    void Update() {
        aircraft.MoveTo(targetposition, 2.5f);
        // endTime starts at 0, so Update hands control back at once if SetLine has not been called
        // yet.
        if (endTime <= Time.time) {
            gameObject.GetComponent<FollowPath>().enabled = true;
            GetComponent<FollowPath>().Init(GetComponent<Aircraft>().RacePath.PathNodes, GetComponent<Aircraft>().RacePath.NextNode);
            Destroy(this);
        }
    }

    public void SetLine(Vector3 targetposition, float duration) {
        GetComponent<FollowPath>().enabled = false;
        this.targetposition = targetposition;
        this.endTime = Time.time + duration;
        dir = targetposition - transform.position;
    }
}
