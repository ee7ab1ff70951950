/*
 * Plays NPC dialog as a tree of DialogBranch nodes. StartDialog switches to the dialog camera and
 * runs the Dialog coroutine, which spawns a speech bubble per line, timed by line length. It then
 * offers the branch answers through the GUI and waits for Update to record a 1–4 key press. When a
 * branch has no children, the coroutine saves the game and calls StopDialog, which restores the
 * previous camera and clears the talking flag. currentDialog, dialogNum, pressed and selected are
 * shared between the coroutine and Update.
 */
using UnityEngine;
using Cinemachine;

using System.Collections;
using System.Collections.Generic;

public class DialogGenerator : MonoBehaviour
{

    public IEnumerator runningDialog;

    public GameObject speechBubblePrefab;
    GameObject speechBubble;

    public int dialogNum = 0;

    public Vector3 offset = new Vector3(0.5f, 2, 0);

    public bool talkOnStart = false;

    public bool useTrigger = false;

    public bool destroyOnEndDialog;

    [HideInInspector]
    public DialogBranch currentDialog;
    public DialogBranch dialog;

    bool pressed = false;
    int selected;

    /// <summary>
    /// A value of -1 means no camera is remembered, so StopDialog leaves the camera as it is.
    /// </summary>
    int lastCam = -1;

    private void Start()
    {
        currentDialog = dialog;
        if (talkOnStart)
        {
            StartDialog();
        }
    }

    public void StartDialog()
    {
        lastCam = GameManager.gui.currentCamera;
        // Camera slot 2 is used for dialog and is set to follow this speaker.
        GameManager.gui.cameras[2].m_Follow = transform;
        GameManager.gui.UpdateCamera(2);
        dialogNum = 0;
        GameManager.control.talkingToNpc = true;
        runningDialog = Dialog();
        StartCoroutine(runningDialog);
    }

    public void StopDialog()
    {
        if (lastCam != -1) GameManager.gui.UpdateCamera(lastCam);
        lastCam = -1;
        if (runningDialog != null) StopCoroutine(runningDialog);
        GameManager.control.talkingToNpc = false;
        if (speechBubble == null) return;
        speechBubble.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
        Destroy(speechBubble, 5);
    }

    private void Update()
    {
        // A key counts only if the current branch has that many answers; the choice is then read
        // by the coroutine's WaitUntil.
        if (Input.GetKeyDown("1") && currentDialog.branches.Count >= 1)
        {
            selected = 0;
            pressed = true;
        }
        else if (Input.GetKeyDown("2") && currentDialog.branches.Count >= 2)
        {
            selected = 1;
            pressed = true;
        }
        else if (Input.GetKeyDown("3") && currentDialog.branches.Count >= 3)
        {
            selected = 2;
            pressed = true;
        }
        else if (Input.GetKeyDown("4") && currentDialog.branches.Count >= 4)
        {
            selected = 3;
            pressed = true;
        }
    }

    public IEnumerator Dialog()
    {
        
        currentDialog = dialog;
        while (true)
        {
            // Reputation is added each time a branch is entered, including the root on every
            // restart.
            GameManager.control.playerData.reputation += currentDialog.rep;
            for(int i = dialogNum; i < currentDialog.dialog.Count; i++)
            {
                dialogNum = i;
                speechBubble = Instantiate(speechBubblePrefab, transform.position + offset, transform.rotation);
                
                TMPro.TextMeshProUGUI text = speechBubble.GetComponent<SpeechBubble>().text;
                text.text = currentDialog.dialog[i];

                if (i != currentDialog.dialog.Count - 1)
                {
                    // Each line stays up 0.1 seconds per character plus 1 second, so a
                    // 30-character line shows for 4 seconds, then fades and is destroyed 5 seconds
                    // later.
                    yield return new WaitForSeconds(0.1f * currentDialog.dialog[i].Length + 1f);
                    speechBubble.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                    Destroy(speechBubble, 5);
                }
                else if (currentDialog.branches.Count > 0)
                {
                    // The last line of a branch with answers gets no extra second, and its bubble
                    // stays up while the answers are shown.
                    yield return new WaitForSeconds(0.1f * currentDialog.dialog[i].Length);
                }
                else
                {
                    yield return new WaitForSeconds(0.1f * currentDialog.dialog[i].Length + 1f);
                    speechBubble.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                    Destroy(speechBubble, 5);
                }

                // Clearing pressed after each line discards key presses made before the answers
                // appear.
                pressed = false;
            }
            currentDialog.onTalk.Invoke();
            if (currentDialog.branches.Count > 0)
            {

                List<string> answers = new List<string>();
                foreach (DialogBranch b in currentDialog.branches)
                {
                    answers.Add(b.answer);
                }

                GameManager.gui.OpenDialogAnswers(answers);

                yield return new WaitUntil(() => pressed == true);

                DialogBranch next = currentDialog.branches[selected];
                // The chosen branch is removed from its parent's list, so it is not offered again
                // while this DialogBranch data persists.
                currentDialog.branches.Remove(next);
                currentDialog = next;
                dialogNum = 0;
                GameManager.gui.CloseDialogAnswers();

                pressed = false;
                speechBubble.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(speechBubble, 5);
            }
            else
            {
                speechBubble.GetComponentInChildren<Animator>().SetTrigger("Fade Out");
                Destroy(speechBubble, 5);
                break;
            }
        }

        // When the dialog ends, the speaker object can be removed before the save runs.
        if (destroyOnEndDialog) Destroy(gameObject);

        Debug.Log("Started save from end of dialog");
        GameManager.control.Save(false);

        StopDialog();
    }

    /// <summary>
    /// Entering the trigger restarts the dialog from the root, and StopDialog first ends any
    /// running one.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(useTrigger && collision.tag == "Player")
        {
            StopDialog();
            StartDialog();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (useTrigger && collision.tag == "Player")
        {
            if (destroyOnEndDialog) Destroy(gameObject);
            StopDialog();
        }
    }

    /// <summary>
    /// Restores the camera and the talking flag if the object is destroyed mid-dialog.
    /// </summary>
    private void OnDestroy()
    {
        StopDialog();
    }
}

/// <summary>
/// Serializable dialog node. answer is the text offered to pick it, dialog holds its lines,
/// branches its follow-up choices, rep the reputation gained on entry, and onTalk fires after its
/// lines.
/// </summary>
[System.Serializable]
public class DialogBranch
{
    public string answer;

    [Multiline]
    public List<string> dialog;
    
    public List<DialogBranch> branches;

    public int rep;

    public UnityEngine.Events.UnityEvent onTalk;
}
