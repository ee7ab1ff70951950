// The start: does the engine's part. It registers the scenes, loads MainMenu and runs frames,
// turning the commands typed on standard input into input for the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Host turns lines from standard input into frames and game input. Its only state across calls is
/// the `firing` set, which Start clears.
/// </summary>
public static class Host
{
    /// <summary>
    /// Holds bosses whose Animator "Attacking" flag was already true on an earlier frame, so Fire
    /// is sent once each time the flag turns on. For example, if the flag is true on frames 5 to 9,
    /// Fire is sent on frame 5 only. If it is false on frame 10 the boss is removed, so the flag
    /// turning true again on frame 12 fires again.
    /// </summary>
    static readonly HashSet<BossOld> firing = new HashSet<BossOld>();

    public static void Main(string[] args)
    {
        // The data folder is the first argument, or ".side-scroller" under the user profile when
        // no argument is given.
        Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".side-scroller"));
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null) Run(line);
        Application.Quit();
    }

    public static void Start(string dataFolder)
    {
        // Start can run again in the same process, so the engine and the `firing` set are reset
        // first; otherwise a boss from the earlier run would stay in the set.
        Engine.Reset();
        firing.Clear();
        Directory.CreateDirectory(dataFolder);
        // The folder is created before it becomes persistentDataPath, so anything saved there has
        // an existing directory.
        Application.persistentDataPath = dataFolder;
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // One frame after loading lets the menu scene's objects exist before the first command
        // arrives.
        Frame();
    }

    // One frame, with what the engine's animation events and particles would add to it.
    public static void Frame()
    {
        Engine.Frame();
        // Every 20th frame (frames 20 and 40, but not 41), any body carrying a Player2D or Enemy
        // and moving faster than 0.5 horizontally gets a "FootStep" message.
        if (Time.frameCount % 20 == 0)
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                if (Mathf.Abs(body.velocity.x) > 0.5f && (body.GetComponent<Player2D>() || body.GetComponent<Enemy>())) body.SendMessage("FootStep");
        foreach (BossOld boss in Object.FindObjectsOfType<BossOld>())
        {
            bool attacking = boss.GetComponent<Animator>().GetBool("Attacking");
            if (attacking && firing.Add(boss)) boss.SendMessage("Fire");
            if (!attacking) firing.Remove(boss);
        }
        if (Time.frameCount % 10 == 0)
            foreach (ParticleSystem particles in Object.FindObjectsOfType<ParticleSystem>())
            {
                // The mask leaves out the player layer, the particle object's own layer and bit
                // value 4, which is layer 2 (Scenes.IgnoreRaycast). For a particle object on layer
                // 0 that is 512 | 1 | 4 = 517, inverted. The ray is 5 units long along the
                // object's local right.
                RaycastHit2D hit = Physics2D.Raycast(particles.transform.position, particles.transform.right, 5f, ~(1 << Scenes.PlayerLayer | 1 << particles.gameObject.layer | 4));
                if (particles.isPlaying && hit) particles.Collide(hit.collider);
            }
    }

    public static void Frames(int n)
    {
        // The loop ends early once quitting, so a long "wait" after Quit returns at once.
        for (int i = 0; i < n && !Application.isQuitting; i++) Frame();
    }

    /// <summary>
    /// Returns the first component of type T whose object name matches exactly, or null when there
    /// is none.
    /// </summary>
    static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);

    // Runs one command line; see README for the commands.
    public static void Run(string line)
    {
        Console.WriteLine("> " + line);
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string rest = string.Join(" ", w.Skip(1));
        // For "slide Master Volume 0.5", w is [slide, Master, Volume, 0.5], so rest is "Master
        // Volume 0.5", name is "Master Volume" and last is "0.5". With only one word after the
        // command, name is empty.
        string last = w[w.Length - 1], name = string.Join(" ", w.Skip(1).Take(w.Length - 2));
        // Invariant culture makes "0.5" parse the same on every locale.
        float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        SettingsMenuManager Settings() => Object.FindObjectOfType<SettingsMenuManager>();
        switch (w[0])
        {
            case "wait": Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
            // The button reads as held for exactly one frame, then is released.
            case "press": Input.SetButton(rest, true); Frame(); Input.SetButton(rest, false); break;
            case "hold": Input.SetButton(rest, true); break;
            case "release": Input.SetButton(rest, false); break;
            case "axis": Input.SetAxis(name, Number(last)); break;
            case "mouse": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2])); break;
            case "click":
                Button button = Named<Button>(rest);
                // A missing button is reported and no frame is run.
                if (button == null) { Console.WriteLine("No button " + rest + " on the screen."); break; }
                button.onClick.Invoke();
                Frame();
                break;
            // slide, type and choose set the control's value, then call the matching
            // SettingsMenuManager handler with the same name. None of them advances a frame.
            case "slide": Named<Slider>(name).value = Number(last); Settings().SlideValue(name); break;
            case "type": Named<TMP_InputField>(name).text = last; Settings().InputValue(name); break;
            case "choose": Named<TMP_Dropdown>(name).value = int.Parse(last); Settings().DropdownValue(name); break;
            default: Console.WriteLine("Unknown command: " + w[0]); break;
        }
    }
}
