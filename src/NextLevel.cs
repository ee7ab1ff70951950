/*
 * When a Player-tagged collider enters this trigger, or GoToLevel is called, starts the gui's fade
 * coroutine with this level's color, timing and name.
 */
using UnityEngine;

public class NextLevel : MonoBehaviour
{
    public string level;
    public float fadeTime, fadeSmoothing;
    public Color fade = Color.black;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            
            GoToLevel();
        }
    }
    public void GoToLevel()
    {
        StartCoroutine(GameManager.gui.FadeTo(fadeTime, fadeSmoothing, fade, level));
    }
}
