/*
 * Extension methods that push a Rigidbody2D away from a point with a force that weakens linearly
 * with distance. The second overload also adds a fixed upward push whose strength depends only on
 * upliftModifier and explosionRadius.
 */
using UnityEngine;

//This script provide extension method for Rigidbody to provide a single AddExplosionForce method that support both 3D and 2D
public static class Rigidbody2DExtension
{
    //This function allow adding an explosive force to a ragdoll
    public static void AddExplosionForce(this Rigidbody2D body,float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        var dir = (body.transform.position - explosionPosition);
        // wearoff drops from 1 at the centre to 0 at explosionRadius. For example, radius 10 and
        // distance 4 give 0.6 of explosionForce.
        float wearoff = 1 - (dir.magnitude / explosionRadius);
        body.AddForce(dir.normalized * explosionForce * wearoff);
    }


    //This extension method replicate Rigidbody.AddExplosionForce with a 2D implementation
    public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius, float upliftModifier)
    {
        var dir = (body.transform.position - explosionPosition);
        float wearoff = 1 - (dir.magnitude / explosionRadius);
        Vector3 baseForce = dir.normalized * explosionForce * wearoff;
        body.AddForce(baseForce);

        // The uplift ignores the body's distance. For example, upliftModifier 2 with radius 10
        // gives 0.8 of explosionForce straight up.
        float upliftWearoff = 1 - upliftModifier / explosionRadius;
        Vector3 upliftForce = Vector2.up * explosionForce * upliftWearoff;
        body.AddForce(upliftForce);
    }
}
