/*
 * Keeps one persistent manager for the save file, the settings file, scene changes and difficulty.
 * Scene objects register in its lists. Save asks each live one to append its record to saveData,
 * adds player state and writes JSON. Load reads that JSON back, sets loading and calls GoToScene,
 * which adjusts the working difficulty before loading the scene. The sceneLoaded hook reapplies
 * settings after each load, and Die either reloads the save or restarts an endless level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [Header("References")]
    public Animator mainMenuAnim;
    public static GameManager control;
    public PostProcessVolume postProcessing;
    public GameObject player;
    public static GameGuiManager gui;
    public static Menus.PauseMenuManager pauseMenu;
    public EnvironmentLoader environmentLoader;
    public ObjectLoader objectLoader;
    
    [Header("Other")]
	public UnityEvent onDie;
    public Gun[] guns;
    public Difficulty[] difficulties;
    /// <summary>
    /// The working difficulty used during play. ChangeSettings or GoToScene replace it, so it may
    /// be a shared element of difficulties or an adjusted copy.
    /// </summary>
    public Difficulty difficulty;
    [Header("In-Game Data")]
    public PlayerData playerData;
    public Vector3 playerPos;
    public bool talkingToNpc;
    public bool endlessMode;
    [Header("Prefabs")]
    public GameObject[] itemPrefabs;
    public GameObject[] enemyPrefabs;
    public GameObject[] bossPrefabs;
    public GameObject[] destroyablePrefabs;
    public GameObject[] throwablePrefabs;
    public GameObject[] objectPrefabs;
    [Header("Save Data")]
    public SaveData saveData;
    public List<Enemy> enemies;
    public List<Item> items;
    public List<Boss> bosses;
    public List<Door> doors;
    public List<BlastDoor> blastDoors;
    public List<Destroyable> destroyables;
    public List<ObjectPos> objects;
    public List<Throwable> throwables;

    [Header("Scene Load Data")]
    public bool loading;
    /// <summary>
    /// Holds Time.time at the last save and starts at zero, so the first save adds all time since
    /// startup to playerData.time.
    /// </summary>
    private float lastSaveTime;
    /// <summary>
    /// Range only limits the inspector slider. Update lowers the value by one per second, so 0.5
    /// fades out in half a second.
    /// </summary>
    [Range(0, 1)]
    public float screenShake = 0f;
    [Header("Settings")]
    public SettingData settings = new SettingData();

    void Awake()
    {
        // Keeps the first manager across scene loads; any copy in a later scene destroys its own
        // object.
        if (control == null)
        {
            control = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (control != this)
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        LoadSettings();
        // Subscribed here, so OnLevelLoad runs for each scene loaded afterwards, not for the scene
        // already open.
        SceneManager.sceneLoaded += OnLevelLoad;
        playerData.scene = SceneManager.GetActiveScene().name;
        endlessMode = playerData.scene == "LEVEL ENDLESS";
    }
    void Update() {
        if (screenShake > 0)
            screenShake -= 1 * Time.deltaTime;
        else
            screenShake = 0;
    }
    
    public void ResetPlayerData()
    {
        loading = false;
        // Play time is carried over so that a new run keeps the total already counted.
        float temporaryTime = playerData.time;
        // A fresh PlayerData also restores field defaults such as health 100 and gun -1. Both ammo
        // arrays get one zeroed slot per entry in guns.
        playerData = new PlayerData
        {
            ammo = new int[guns.Length],
            ammoInClip = new int[guns.Length],
            time = temporaryTime
        };
        playerPos = new Vector3(0f, 0f, 0);
    }
    public void New()
    {
        ResetPlayerData();
        StartCoroutine(GoToScene("LEVEL TUTORIAL", 0));
        
    }
    public void Save(bool json = false)
    {
        // Endless runs are never written, so the save file stays as it was.
        if (endlessMode) return;
        // Each list is cleared before its entities append, so a save never keeps records from an
        // earlier one.
        saveData.items.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            // Destroyed Unity objects compare equal to null. They are dropped, and i is stepped
            // back so the entry shifted into slot i is not skipped.
            if (items[i] != null)
            {
                items[i].Save();
            }
            else
            {
                items.Remove(items[i]);
                i--;
            }
            
        }
        Debug.Log("Saved Item Data");
        saveData.enemies.Clear();
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null)
            {
                enemies[i].Save();
            }
            else
            {
                enemies.Remove(enemies[i]);
                i--;
            }
        }
        Debug.Log("Saved Enemy Data");
        saveData.bosses.Clear();
        for (int i = 0; i < bosses.Count; i++)
        {
            if (bosses[i] != null)
            {
                bosses[i].Save();
            }
            else
            {
                bosses.Remove(bosses[i]);
                i--;
            }
        }
        Debug.Log("Saved Boss Data");
        saveData.doors.Clear();
        for (int i = 0; i < doors.Count; i++)
        {
            if (doors[i] != null)
            {
                doors[i].Save();
            }
            else
            {
                doors.Remove(doors[i]);
                i--;
            }
        }
        Debug.Log("Saved Door Data");
        saveData.throwables.Clear();
        for (int i = 0; i < throwables.Count; i++)
        {
            if (throwables[i] != null)
            {
                throwables[i].Save();
            }
            else
            {
                throwables.Remove(throwables[i]);
                i--;
            }
        }
        Debug.Log("Saved Throwable Data");
        saveData.objects.Clear();
        saveData.instantiatedObjects.Clear();
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {
                objects[i].Save();
            }
            else
            {
                objects.Remove(objects[i]);
                i--;
            }
        }
        Debug.Log("Saved Miscellaneous Object Data");
        saveData.destroyables.Clear();
        for (int i = 0; i < destroyables.Count; i++)
        {
            if (destroyables[i] != null)
            {
                destroyables[i].Save();
            }
            else
            {
                destroyables.Remove(destroyables[i]);
                i--;
            }
        }
        Debug.Log("Saved Destroyable Data");
        saveData.blastDoors.Clear();
        for (int i = 0; i < blastDoors.Count; i++)
        {
            if (blastDoors[i] != null)
            {
                blastDoors[i].Save();
            }
            else
            {
                blastDoors.Remove(blastDoors[i]);
                i--;
            }
        }
        Debug.Log("Saved Blast Door Data");
        playerData.scene = SceneManager.GetActiveScene().name;
        
        // Adds the time played since the last save. Example: last save at 40 s and now 100 s adds
        // 60 s.
        playerData.time += Time.time - lastSaveTime;
        lastSaveTime = Time.time;
        playerData.playerX = player.transform.position.x;
        playerData.playerY = player.transform.position.y;
        playerData.playerZ = player.transform.position.z;
        // playerData is stored by reference, so saveData.player and playerData are the same object
        // after this line.
        saveData.player = playerData;
        Debug.Log("Saved Player Data");


        // Both branches write identical JSON text; the flag only picks the file name.
        if (json)
        {
            File.WriteAllText(Application.persistentDataPath + "/Save.ken.json", JsonUtility.ToJson(saveData));
            
        }
        else
        {
            File.WriteAllText(Application.persistentDataPath + "/Save.ken", JsonUtility.ToJson(saveData));
        }
        Debug.Log("Finished Saving Data");
    }

  
    public void Load(bool json = false)
    {
        // The flag picks which file must exist; with no matching file a new game starts instead.
        if ((json == true && File.Exists(Application.persistentDataPath + "/Save.ken.json")) || (json == false && File.Exists(Application.persistentDataPath + "/Save.ken")))
        {
            loading = true;
            if(json == true)
            {
                saveData = JsonUtility.FromJson<SaveData>(File.ReadAllText(Application.persistentDataPath + "/Save.ken.json"));
            }
            else
            {
                saveData = JsonUtility.FromJson<SaveData>(File.ReadAllText(Application.persistentDataPath + "/Save.ken"));
            }
            playerData = saveData.player;
            playerPos = new Vector3(saveData.player.playerX, saveData.player.playerY, saveData.player.playerZ);
            Debug.Log("Loaded last saved game");
            StartCoroutine(GoToScene(saveData.player.scene,0));
        }
        else
        {
            New();
        }
        
    }
    public void Quit()
    {
        Application.Quit();
    }
    public IEnumerator GoToScene(string scene, int type = 0)
    {
        // Type 1 counts a win and type 2 a death, each resetting the other count; any other type
        // keeps the current counts.
        if (settings.dynamicDifficulty)
        {
            if (type == 1)
            {
                playerData.deaths = 0;
                playerData.wins = playerData.wins + 1;
            }
            else if (type == 2)
            {
                playerData.deaths = playerData.deaths + 1;
                playerData.wins = 0;
            }
            int oldTier = settings.difficulty;
            int diff = oldTier;
            // The tier moves at most one step from settings.difficulty, which is never changed
            // here, and deaths win over wins. Example: setting 1 of 3 tiers with deaths 2 gives
            // tier 0; wins 2 and deaths 0 gives tier 2.
            if (playerData.deaths > 1 && oldTier > 0)
            {
                diff = oldTier - 1;
            }
            else if (playerData.wins > 1 && oldTier < difficulties.Length - 1)
            {
                diff = oldTier + 1;
            }
            // A JSON round trip copies the selected tier, so editing the copy leaves the array
            // element alone. Only the four multipliers come from the shifted tier, and the name
            // stays the selected tier's.
            difficulty = JsonUtility.FromJson<Difficulty>(JsonUtility.ToJson(difficulties[oldTier]));
            difficulty.enemyDamageMultiplier = difficulties[diff].enemyDamageMultiplier;
            difficulty.enemyHealthMultiplier = difficulties[diff].enemyHealthMultiplier;
            difficulty.enemySpeedMultiplier = difficulties[diff].enemySpeedMultiplier;
            difficulty.playerSpeedMultiplier = difficulties[diff].playerSpeedMultiplier;
        }
        playerData.scene = scene;
        endlessMode = playerData.scene == "LEVEL ENDLESS";
        // Any later return to the menu through this method skips the menu animation.
        settings.skipMenuAnim = true;
        Time.timeScale = 1f;
        AsyncOperation op = SceneManager.LoadSceneAsync(scene);
        // Without a gui, the coroutine does not wait for the load and logs at once.
        if(gui != null)
        {
            while (op.isDone == false)
            {
                // Unity reports at most 0.9 until the scene activates, so dividing by 0.9 maps
                // loading onto 0 to 1. Example: progress 0.45 shows 0.5.
                float progress = Mathf.Clamp01(op.progress / .9f);
                gui.UpdateProgress(progress);
                yield return null;
            }
        }

        Debug.Log("Going to scene: " + scene);
    }
    void OnLevelLoad(Scene scene, LoadSceneMode mode)
    {
        Debug.Log(scene.buildIndex == 0);
        // Only the enemies list is cleared for each scene; the other lists keep their entries
        // until Save prunes destroyed ones.
        enemies.Clear();
        ChangeSettings();
        if (scene.buildIndex == 0)
            mainMenuAnim.SetBool("Skip", settings.skipMenuAnim);
    }

    public IEnumerator Die()
    {
        onDie.Invoke();
        // WaitForSeconds uses scaled time, so at a time scale of 0.3 the 0.5 s pause lasts about
        // 1.67 real seconds.
        Time.timeScale = 0.3f;
        yield return new WaitForSeconds(0.5f);
        // Outside endless mode the last save is reloaded, or a new game starts when there is none.
        if(!endlessMode)
            Load();
        else
        {
            // Restarts the same scene with fresh player data but keeps the death count, and type 2
            // adds this death for dynamic difficulty.
            string currentScene = playerData.scene;
            int deaths = playerData.deaths;
            ResetPlayerData();
            playerData.deaths = deaths;
            StartCoroutine(GoToScene(currentScene, 2));
        }
        GameManager.control.screenShake = 0;
        
    }

    public void OnApplicationQuit()
    {
        SaveSettings();
    }
    void SaveSettings()
    {
        File.WriteAllText(Application.persistentDataPath + "/Settings.json", JsonUtility.ToJson(settings));
    }
    void LoadSettings()
    {
        // With no settings file, the SettingData defaults stay and are not applied here.
        if (File.Exists(Application.persistentDataPath + "/Settings.json"))
        {
            settings = JsonUtility.FromJson<SettingData>(File.ReadAllText(Application.persistentDataPath + "/Settings.json"));
            ChangeSettings();
        }
    }

    public void ChangeSettings()
    {
        // Values go to the mixer's exposed parameters unchanged, so these settings are in the
        // mixer's own units.
        SoundManager.sound.mixer.SetFloat("Music Volume", settings.musicVolume);
        SoundManager.sound.mixer.SetFloat("Master Volume", settings.masterVolume);
        QualitySettings.pixelLightCount = settings.pixelLightCount;
        RenderSettings.ambientLight = new Color(settings.ambientBrightness, settings.ambientBrightness, settings.ambientBrightness);
        Debug.Log("Set ambient brightness to " + settings.ambientBrightness);
        // A fixed difficulty is always reset to the selected tier. A dynamic one is kept while its
        // name matches that tier, which holds for the copy GoToScene makes.
        if (!settings.dynamicDifficulty || difficulty.name != difficulties[settings.difficulty].name) difficulty = difficulties[settings.difficulty];
        postProcessing.profile.TryGetSettings(out Vignette vig);
        vig.enabled.Override(settings.vignette);
        postProcessing.profile.TryGetSettings(out Bloom bloom);
        bloom.enabled.Override(settings.bloom);
        postProcessing.profile.TryGetSettings(out ColorGrading col);
        col.enabled.Override(settings.colorGrading);
    }
    /// <summary>
    /// Returns true with probability chance. Random.value is never below 0, so Chance(0) is never
    /// true.
    /// </summary>
    public static bool Chance(float chance)
    {
        return Random.value < chance;
    }

}
/// <summary>
/// Plain serializable records that JsonUtility writes into the save file; rotations are kept as
/// quaternion x, y, z and w.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public float playerX;
    public float playerY;
    public float playerZ;
    public int health = 100;
    public int reputation = 0;
    public float time;
    public int keys;
    public int specialKeys;
    public int healAmmo;
    /// <summary>
    /// Indexed like guns; ResetPlayerData sizes both arrays to guns.Length.
    /// </summary>
    public int[] ammo;
    public int[] ammoInClip;
    public bool hasCandle;
    public bool hasMedkit;
    public bool hasBat;
    /// <summary>
    /// Starts at -1, below any valid index into guns.
    /// </summary>
    public int gun = -1;
    public int bossesKilled;
    public string scene;
    /// <summary>
    /// Read by dynamic difficulty in GoToScene; a count above one shifts the tier.
    /// </summary>
    public int deaths;
    public int wins;
}

[System.Serializable]
public class ItemData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;

    public string itemName;
    public bool destroyOnPickup;
    public bool disabled;
}
[System.Serializable]
public class EnemyData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public float dirX;
    public int health;
    public int id;
}
[System.Serializable]
public class BossData
{
    public float dirX;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int health;
    public int id;
}
[System.Serializable]
public class DoorData
{
    public int index;
    public bool open;
    public bool locked;
    public bool disabled;
    public bool special;
    public bool requireDeadBoss;
}
[System.Serializable]
public class BlastDoorData
{
    public int index;
    public bool open;
}
[System.Serializable]
public class DestroyableData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;
    public int health;
}
[System.Serializable]
public class ThrowableData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;
}
[System.Serializable]
public class ObjectData
{
    public int id;
    public int index;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public bool instantiated;
}

/// <summary>
/// Holds the whole save file. Load replaces it from JSON, and Save clears and refills each list.
/// </summary>
[System.Serializable]
public class SaveData
{
    public List<EnemyData> enemies;
    public List<BossData> bosses;
    public List<ItemData> items;
    public List<DoorData> doors;
    public List<BlastDoorData> blastDoors;
    public List<DestroyableData> destroyables;
    public List<ThrowableData> throwables;
    public List<ObjectData> objects;
    public List<ObjectData> instantiatedObjects;
    public PlayerData player;

}
/// <summary>
/// These defaults are what a first run uses, since LoadSettings changes nothing when no settings
/// file exists.
/// </summary>
[System.Serializable]
public class SettingData
{
    public float ambientBrightness = 0;
    public float masterVolume = 1;
    public float musicVolume = 1;
    public int pixelLightCount = 20;
    public bool vignette = true;
    public bool bloom = true;
    public bool disableClickToAim = true;
    public bool colorGrading = true;
    public bool showAmmoAsClips = false;
    public bool showScreenBlood = true;
    public bool skipMenuAnim = false;
    public bool dynamicDifficulty = true;
    public int healthBar = 0;
    public int difficulty = 1;
}
[System.Serializable]
public class Difficulty
{
    public string name = "Difficulty";
    [Header("Enemies")]
    public float enemyDamageMultiplier = 1;
    public float enemyHealthMultiplier = 1;
    public float enemySpeedMultiplier = 1;
    [Header("Player")]
    public float playerSpeedMultiplier = 1;
    public int healthPerHeal = 50;
    public bool discardBullets = false;
    public bool useHealthCap = false;
    public bool aimingSlowsPlayer = false;
}
