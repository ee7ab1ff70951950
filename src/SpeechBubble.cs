/*
 * Holds a reference to a TextMeshPro label for a speech bubble.
 */
using UnityEngine;
using TMPro;

public class SpeechBubble : MonoBehaviour
{
    public TextMeshProUGUI text;
}
