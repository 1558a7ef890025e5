/*
 * Builds a two-point path for this boss rocket: first a random point 0 to 2 left of and 1 to 2
 * below its start, then one 1 to 3 right of and 0.5 to 2 above the target. Movement starts from
 * the first point, and becoming visible schedules the tap tutorial after one second when it is
 * enabled.
 */
using UnityEngine;

public class MoveBoss2RocketScript : MoveBossRocketScript {

    public override void SetRocketWaypoints()
    {
        Points.Clear();
        tempEulerAngle = Vector3.zero;

        Vector3 posA = new Vector3(rocketTransform.position.x + UnityEngine.Random.Range(-0f, -2f), rocketTransform.position.y + UnityEngine.Random.Range(-1f, -2f), rocketTransform.position.z);
        Points.Add(posA);
        posA = new Vector3(Target.transform.position.x + UnityEngine.Random.Range(1f, 3f), Target.transform.position.y + UnityEngine.Random.Range(0.5f, 2), rocketTransform.position.z);
        Points.Add(posA);

        trajectoryPoints = Points;
        currentWayPointIdx = 0;
        CurrentWaypoint = trajectoryPoints[0];
        deflection = 0;
        canMove = true;
    }

    void OnBecameVisible()
    {
        if (showBossTapTutor)
        {
            Invoke("ShowTapTutorial", 1f);
        }
    }
}
