/*
 * Draws a predicted ballistic path into a LineRenderer. It advances a point in segments of about
 * segmentScale length, adding gravity each step. Each segment is ray-cast against mask.
 */
using UnityEngine;

public class TrajectorySimulation : MonoBehaviour
{
    public static void PhysicsCast(Vector2 pos, Vector2 dir, float velocity, LineRenderer sightLine, int segmentCount, LayerMask mask, float mass = 1.0f, float segmentScale = 1)
    {
        Vector2[] segments = new Vector2[segmentCount];

        segments[0] = pos;

        // This is the starting displacement per frame: speed divided by mass, times the frame
        // time.
        Vector2 segMovement = dir * velocity / mass * Time.deltaTime;

        for (int i = 1; i < segmentCount; i++)
        {
            // rayCastDist is the fraction of segMovement that covers segmentScale. For example,
            // segmentScale 1 and a movement length of 4 give 0.25.
            float rayCastDist = segMovement.sqrMagnitude == 0 ? 0f : segmentScale / segMovement.magnitude;
            segMovement += Physics2D.gravity * mass * rayCastDist;

            RaycastHit2D hit = Physics2D.Raycast(segments[i - 1], segMovement, segmentScale, mask);

            // The point advances when the ray along the new direction hits nothing within
            // segmentScale, and stops at the hit point when it does.
            if (hit.collider == null)
            {
                segments[i] = segments[i - 1] + segMovement * rayCastDist;
            }
            else
            {
                segments[i] = hit.point;
            }
        }

        sightLine.positionCount = segmentCount;

        for (int i = 0; i < segmentCount; i++)
        {
            sightLine.SetPosition(i, segments[i]);
        }
    }
}
