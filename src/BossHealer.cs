/*
 * Stores a healer's heal rate and the laser line it draws.
 */
using UnityEngine;

public class BossHealer : MonoBehaviour
{
    public float amount = 1f;
    public LineRenderer laser;
}
