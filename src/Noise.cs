/*
 * Shakes its object each frame by Perlin noise scaled by GameManager.control.screenShake and by
 * per-axis amounts.
 */
using UnityEngine;

public class Noise : MonoBehaviour
{
    Vector3 shakeOffset;
    Vector3 shake;
    Vector3 lastShake;
    public Vector3 positionShakeAmount;
    public Vector3 rotationShakeAmount;
    void Start()
    {
        // Random offsets give each axis and each object its own noise row.
        shakeOffset.x = Random.Range(-100, 100);
        shakeOffset.y = Random.Range(-100, 100);
        shakeOffset.z = Random.Range(-100, 100);
    }
    void Update()
    {
        // Perlin output of roughly 0 to 1 is halved and scaled by screenShake. The offset already
        // applied is subtracted, so only the change moves the object.
        shake.x = Mathf.PerlinNoise(Time.time*5, shakeOffset.x) / 2 * GameManager.control.screenShake - lastShake.x;
        shake.y = Mathf.PerlinNoise(Time.time*5, shakeOffset.y) / 2 * GameManager.control.screenShake - lastShake.y;
        shake.z = Mathf.PerlinNoise(Time.time*5, shakeOffset.z) / 2 * GameManager.control.screenShake - lastShake.z;
        Vector3 shakeFinal = new Vector3(shake.x * positionShakeAmount.x, shake.y * positionShakeAmount.y, shake.z * positionShakeAmount.z);
        transform.position += shakeFinal;
        transform.rotation *= Quaternion.Euler(shake.x * rotationShakeAmount.x, shake.y * rotationShakeAmount.y, shake.z * rotationShakeAmount.z);
        // lastShake now equals this frame's full offset, so the added steps sum to it and cancel
        // back out as screenShake reaches zero.
        lastShake += shake;
    }
}
