/*
 * Places a UI element at the target's screen position scaled by multiplier. When follow is off, it
 * keeps using the last stored pos.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class UIFollowObject : MonoBehaviour
{
    public Transform target;
    public bool follow;
    public Vector3 pos;
    public float multiplier;

    public void FixedUpdate()
    {
        if (follow)
        {
            pos = Camera.main.WorldToScreenPoint(target.position);
        }
        GetComponent<RectTransform>().localPosition = pos * multiplier;
    }
}
