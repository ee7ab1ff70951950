/*
 * Each frame, shifts every layer horizontally by the camera's x movement since the last frame,
 * scaled by the layer's depth. A Lerp eases each layer toward that shifted position.
 */
using UnityEngine;

public class Parallaxing : MonoBehaviour
{

    public Transform[] layers;
    public float smoothing = 1f;

    float[] scales;
    Transform cam;
    Vector3 previousCamPos;

    private void Awake()
    {
        cam = Camera.main.transform;
    }

    void Start()
    {
        previousCamPos = cam.position;

        scales = new float[layers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            // The scale is the negated z: a layer at z = -2 gets 2, so a camera move of +1 in x
            // aims the layer 2 units left.
            scales[i] = layers[i].position.z * -1;
        }
    }

    void Update()
    {
        for (int i = 0; i < layers.Length; i++)
        {
            float diff = (previousCamPos.x - cam.position.x) * scales[i];
            float newX = layers[i].position.x + diff;
            Vector3 newPos = new Vector3(newX, layers[i].position.y, layers[i].position.z);
            // With smoothing 1 at 60 fps, each frame the layer covers about 1/60 of the distance
            // to its target.
            layers[i].position = Vector3.Lerp(layers[i].position, newPos, smoothing * Time.deltaTime);
        }
        previousCamPos = cam.position;
    }

}
