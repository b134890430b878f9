/*
 * Moves this object around a looping list of waypoint transforms and turns cam toward the current
 * waypoint's rotation. It needs at least two targets, because Start begins at target[0] and heads
 * for index 1.
 */
using UnityEngine;

public class Smooth : MonoBehaviour
{
    public Transform[] target;
    public Transform cam;
    public int target_ind;
    float speed_move;
    float speed_rotation;
    float per;
    public Vector3 dir = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        transform.position = target[0].position;
        transform.rotation = target[0].rotation;
        target_ind = 1;
        speed_move = 0.03f;
        dir = Vector3.zero;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Transform target_sel = target[target_ind];
        // per rises by 0.01 each frame, so the old direction fades out over 100 frames.
        per = Mathf.Min(1.0f, per + 0.01f);

        Vector3 p1 = Vector3.MoveTowards(transform.position, target_sel.position, speed_move);
        if (Vector3.Distance(p1, target_sel.position) < 1.0f)
        {
            // Within one unit of the target, the index advances and wraps; with four targets,
            // index 3 goes to 0.
            target_ind = (target_ind + 1) % target.Length;
            per = 0.0f;
            dir = p1 - transform.position;
        }
        Vector3 p2 = p1 - transform.position;

        // At per 0.5, the move is half the stored direction and half the new step.
        Vector3 dir_real = dir * (1.0f - per) + p2 * per;

        transform.position = transform.position + dir_real;

        float rot_dist = Quaternion.Angle(cam.rotation, target_sel.rotation);
        float pos_dist = Vector3.Distance(transform.position, target_sel.position);
        // The allowed angle is 5 degrees per unit of distance. Beyond it, turning speeds up by
        // 0.001 per frame up to 0.15; otherwise it slows, down to 0.0005.
        float rot_limit = pos_dist * 5.0f;

        if (rot_dist > rot_limit)
        {
            speed_rotation = Mathf.Min(0.15f, speed_rotation + 0.001f);

        }
        else
        {
            speed_rotation = Mathf.Max(0.0005f, speed_rotation - 0.001f);
        }
        cam.rotation = Quaternion.RotateTowards(cam.rotation, target_sel.rotation, speed_rotation);
    }
}
