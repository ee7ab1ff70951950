/*
 * Plays a sprite-sheet animation by tiling the renderer's shared material into columns by rows
 * cells and stepping the texture offset through them at framesPerSecond.
 */
using UnityEngine;
using System.Collections;

class AnimateTiledTexture : MonoBehaviour
{
    public int columns = 2;
    public int rows = 2;
    public float framesPerSecond = 10f;

    // Position of the current frame in the tiled texture
    int index = 0;

    void Start()
    {
        StartCoroutine(updateTiling());

        // Size of every tile
        Vector2 size = new Vector2(1.0f / columns, 1.0f / rows);

        // Set tile size
        GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", size);
    }

    IEnumerator updateTiling()
    {
        while (true)
        {
            // Move to the next index
            index++;
            if (index >= rows*columns)
                index = 0;

            // Split into x and y indexes
            Vector2 offset = new Vector2((float)index / columns - (index / columns), (float)(index / columns) / rows);

            // Apply offset
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);

            yield return new WaitForSeconds(1f / framesPerSecond);
        }
    }
}
