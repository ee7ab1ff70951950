/*
 * Handles a boss's defeated form: it turns to face the player each frame, and Die disables its
 * collider, optionally plays the kill sequence, then fades out, saves the game and destroys
 * itself. With murder true, Die adds a chromatic aberration override, changes a child camera's
 * orthographic size, plays dieSound, replaces the dialog with dieDialog and counts the kill. The
 * camera size is reset and the aberration removed after two seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class DeadBoss : MonoBehaviour
{
    private DialogGenerator dialog;
    private SpriteRenderer sprite;

    [Multiline]
    public string dieDialog;

    private Animator anim;
    private AudioSource audioSource;
    public AudioClip dieSound;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        dialog = GetComponent<DialogGenerator>();
        sprite = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (GameManager.control.player.transform.position.x > transform.position.x)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public IEnumerator Die(bool murder = true)
    {
        // Disabled first so that further shots pass through during the sequence.
        GetComponent<Collider2D>().enabled = false;
        if (murder)
        {
            ChromaticAberration chroma = GameManager.control.postProcessing.profile.AddSettings<ChromaticAberration>();
            chroma.intensity.Override(1);
            Camera.main.transform.GetChild(0).GetComponent<Camera>().orthographicSize = -.5f;

            audioSource.clip = dieSound;
            audioSource.Play();

            anim.SetTrigger("Die");

            dialog.StopDialog();
            dialog.dialog.branches.Clear();
            dialog.dialog.dialog.Clear();
            dialog.dialog.dialog.Add(dieDialog);
            dialog.dialogNum = 0;
            dialog.StartDialog();
            GameManager.control.playerData.bossesKilled++;
        }
        transform.parent.GetComponent<Animator>().SetTrigger("Die");
        yield return new WaitForSeconds(2f);
        Camera.main.transform.GetChild(0).GetComponent<Camera>().orthographicSize = .5f;
        if (murder) GameManager.control.postProcessing.profile.RemoveSettings<ChromaticAberration>();

        Color col = new Color(1, 1, 1, 1);
        float a = .5f;
        // Fades from half alpha in steps of 0.025 every 0.1 seconds, about 20 steps or two
        // seconds, before the save.
        while (a >= 0)
        {
            col = new Color(1, 1, 1, a);
            sprite.color = col;
            yield return new WaitForSeconds(0.1f);
            a -= 0.025f;
        }
        Debug.Log("Started save from dying boss");
        GameManager.control.Save(false);
        Destroy(gameObject);
        yield break;
    }

    /// <summary>
    /// Entry point for callers that do not start the coroutine themselves, as Bullet does when it
    /// hits a DeadBoss.
    /// </summary>
    public void _Die(bool murder = true)
    {
        StartCoroutine(Die(murder));
    }
}
