// The scenes and prefabs that Unity would load, built in code with blank sprites and clips: what the
// scripts look up, wired as a scene would wire it.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scenes builds every scene in code. MainMenu creates the GameManager object and its inactive
/// "Prefabs" holder. Tutorial and Endless read prefabs through GameManager.control and
/// SoundManager.sound, so they depend on what MainMenu built.
/// </summary>
public static class Scenes
{
    public const int IgnoreRaycast = 2, GroundLayer = 8, PlayerLayer = 9, EnemyLayer = 10, Props = 11;
    /// <summary>
    /// ORs one bit per layer. For example, Mask(GroundLayer, PlayerLayer) is 256 | 512 = 768.
    /// </summary>
    static int Mask(params int[] layers) => layers.Aggregate(0, (m, l) => m | 1 << l);

    public static void Register()
    {
        // These names must match the strings passed to LoadScene: "MainMenu" in Host.Start, and
        // "LEVEL ENDLESS" as the tutorial exit's level.
        SceneManager.AddScene("MainMenu", MainMenu);
        SceneManager.AddScene("LEVEL TUTORIAL", Tutorial);
        SceneManager.AddScene("LEVEL ENDLESS", Endless);
    }

    /// <summary>
    /// The object is parented without keeping its world position, so x and y are local to the
    /// parent, or world coordinates when there is no parent. z is always 0.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, int layer = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { layer = layer, tag = tag };
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static List<Sprite> Sprites(int n) => Enumerable.Range(0, n).Select(_ => new Sprite()).ToList();
    /// <summary>
    /// Mono audio at 1000 samples per second, so length in samples is seconds times 1000. Clip(60)
    /// gives 60000 samples; the default gives 500.
    /// </summary>
    static AudioClip Clip(float seconds = 0.5f) => AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);
    static AudioClip[] Clips(int n) => Enumerable.Range(0, n).Select(_ => Clip()).ToArray();
    /// <summary>
    /// Looks a prefab up by name under the GameManager's "Prefabs" child. It only works after
    /// MainMenu has built that child.
    /// </summary>
    static GameObject P(string name) => GameManager.control.transform.Find("Prefabs").Find(name).gameObject;

    /// <summary>
    /// Callers pass half the height as y so the box stands on the object's origin. Box(g, 1, 3,
    /// 1.5f) spans y 0 to 3.
    /// </summary>
    static BoxCollider2D Box(GameObject g, float w, float h, float y = 0, bool trigger = false)
    {
        var b = g.AddComponent<BoxCollider2D>();
        b.size = new Vector2(w, h);
        b.offset = new Vector2(0, y);
        b.isTrigger = trigger;
        return b;
    }

    /// <summary>
    /// Every trigger made here sits on the IgnoreRaycast layer at local y 0, with its box standing
    /// on the origin.
    /// </summary>
    static T Trigger<T>(string name, float x, float w = 1, float h = 1, Transform parent = null) where T : Component
    {
        GameObject g = Make(name, parent, x, 0, IgnoreRaycast);
        Box(g, w, h, h / 2, true);
        g.AddComponent<SpriteRenderer>();
        return g.AddComponent<T>();
    }

    static TextMeshProUGUI Text(string name, Transform parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();
    static Image Img(string name, Transform parent) => Make(name, parent).AddComponent<Image>();
    static Button Button(string name, Transform parent, UnityAction call)
    {
        var b = Make(name, parent).AddComponent<Button>();
        b.onClick.AddListener(call);
        return b;
    }

    /// <summary>
    /// One factor scales both enemy damage and enemy health. Player speed mirrors enemy speed
    /// around 1: Hard's 1.2 gives the player 0.8, and Easy's 0.8 gives 1.2. The hard flag switches
    /// on three rules together.
    /// </summary>
    static Difficulty Tier(string name, float enemy, float speed, int heal, bool hard) => new Difficulty
    {
        name = name, enemyDamageMultiplier = enemy, enemyHealthMultiplier = enemy, enemySpeedMultiplier = speed,
        playerSpeedMultiplier = 2 - speed, healthPerHeal = heal, discardBullets = hard, useHealthCap = hard, aimingSlowsPlayer = hard,
    };

    static void MainMenu()
    {
        GameObject root = Make("GameManager");
        var gm = root.AddComponent<GameManager>();
        gm.mainMenuAnim = Make("Main Menu Animation", root.transform).AddComponent<Animator>();
        gm.postProcessing = Make("Post Processing", root.transform).AddComponent<PostProcessVolume>();
        gm.postProcessing.profile = new PostProcessProfile();
        gm.postProcessing.profile.AddSettings<Vignette>();
        gm.postProcessing.profile.AddSettings<Bloom>();
        gm.postProcessing.profile.AddSettings<ColorGrading>();
        // Seven slots each, as many as the entries in gm.guns below.
        gm.playerData.ammo = new int[7];
        gm.playerData.ammoInClip = new int[7];
        // Order is Easy, Normal, Hard.
        gm.difficulties = new[] { Tier("Easy", 0.5f, 0.8f, 75, false), Tier("Normal", 1, 1, 50, false), Tier("Hard", 1.5f, 1.2f, 25, true) };
        GameObject prefabs = Make("Prefabs", root.transform);
        prefabs.SetActive(false);
        Prefabs(gm, prefabs.transform);

        GameObject sound = Make("SoundManager");
        sound.AddComponent<AudioSource>();
        var sm = sound.AddComponent<SoundManager>();
        // Two 60-second clips.
        sm.clips = new List<AudioClip> { Clip(60), Clip(60) };
        sm.mixer = new AudioMixer { name = "Mixer" };
        sound.AddComponent<AudioTimeScale>();
        GameObject music = Make("MusicManager");
        var sting = music.AddComponent<AudioSource>();
        sting.clip = Clip(3);
        // The first AudioSource on the music object is the sting, and it plays whenever
        // GameManager raises onDie.
        gm.onDie.AddListener(sting.Play);
        music.AddComponent<AudioSource>();
        // Tracks of 90 and 120 seconds.
        music.AddComponent<MusicManager>().tracks = new List<AudioClip> { Clip(90), Clip(120) };

        MainCamera();
        GameObject menu = Make("Menu");
        var main = menu.AddComponent<MainMenuManager>();
        var manager = menu.AddComponent<MenuManager>();
        var settings = menu.AddComponent<SettingsMenuManager>();
        manager.cameraParent = Make("Menu Cameras").transform;
        manager.posParent = Make("Menu Positions").transform;
        // Two virtual cameras and two positions at x = 0 and x = 20, as many as the panels in
        // manager.menus.
        for (int i = 0; i < 2; i++)
        {
            Make("Camera " + i, manager.cameraParent, i * 20).AddComponent<CinemachineVirtualCamera>();
            Make("Position " + i, manager.posParent, i * 20);
        }
        GameObject mainPanel = Make("Main", menu.transform), settingsPanel = Make("Settings", menu.transform);
        // Only the main panel starts visible.
        settingsPanel.SetActive(false);
        manager.menus = new List<GameObject> { mainPanel, settingsPanel };
        // Button names are what Host's "click" command looks up, for example "click Endless".
        Button("New", mainPanel.transform, main.New);
        Button("Load", mainPanel.transform, () => main.Load(false));
        Button("Load JSON", mainPanel.transform, () => main.Load(true));
        Button("Endless", mainPanel.transform, main.Endless);
        Button("Settings", mainPanel.transform, () => manager.ChangeMenu(1));
        Button("Quit", mainPanel.transform, main.Quit);
        Button("Back", settingsPanel.transform, () => manager.ChangeMenu(0));
        // Each label becomes a Button, and the array keeps the text object made under it, which
        // has the same name. Because the Button carries the label too, "click Bloom" finds it, and
        // clicking calls ToggleValue with that label.
        settings.toggles = new[] { "Vignette", "Bloom", "Disable Click To Aim", "Color Grading", "Show Ammo As Clips", "Show Screen Blood", "Dynamic Difficulty" }
            .Select(label => Text(label, Button(label, settingsPanel.transform, () => settings.ToggleValue(label)).transform)).ToArray();
        // Slider names are what "slide" passes, for example "slide Master Volume 0.5".
        settings.sliders = new[] { "Brightness", "Master Volume", "Music Volume" }.Select(n => Make(n, settingsPanel.transform).AddComponent<Slider>()).ToArray();
        settings.inputs = new[] { Make("Pixel Light Count", settingsPanel.transform).AddComponent<TMP_InputField>() };
        settings.dropdowns = new[] { "Health", "Difficulty" }.Select(n => Make(n, settingsPanel.transform).AddComponent<TMP_Dropdown>()).ToArray();
    }

    // Prefabs kept with GameManager under an inactive parent, so they do not run.
    static void Prefabs(GameManager gm, Transform holder)
    {
        // Every prefab sits at the holder's origin unless moved later.
        GameObject Prefab(string name, int layer = 0, string tag = "Untagged") => Make(name, holder, 0, 0, layer, tag);
        Prefab("Health Bar").AddComponent<SpriteRenderer>();
        foreach (string name in new[] { "Hit", "Blood", "Summon", "Debris" }) Prefab(name).AddComponent<SpriteRenderer>();
        foreach (string name in new[] { "Laser", "Muzzle Flash" })
        {
            GameObject line = Prefab(name);
            line.AddComponent<LineRenderer>();
            var fader = line.AddComponent<TrailFader>();
            // Laser and Muzzle Flash share the same fade-in, fade-out and delete-on-finish
            // settings, with a 0.2 fade time.
            fader.fadeIn = fader.fadeOut = fader.deleteOnFinish = true;
            fader.fadeTime = 0.2f;
            fader.smoothing = 0.05f;
        }
        GameObject bubble = Prefab("Bubble");
        GameObject canvas = Make("Canvas", bubble.transform, 0, 0);
        canvas.AddComponent<Animator>();
        // The bubble's text sits under an animated canvas child, not on the bubble itself.
        bubble.AddComponent<SpeechBubble>().text = Text("Speech", canvas.transform);

        GameObject bullet = Prefab("Bullet");
        bullet.AddComponent<SpriteRenderer>();
        bullet.AddComponent<TrailRenderer>();
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0;
        bullet.AddComponent<Bullet>();
        // Enemy bullets use the Props layer and the EnemyBullet tag. Their mask covers ground and
        // player (768).
        GameObject enemyBullet = Prefab("Enemy Bullet", Props, "EnemyBullet");
        enemyBullet.AddComponent<SpriteRenderer>();
        var bulletBody = enemyBullet.AddComponent<Rigidbody2D>();
        bulletBody.gravityScale = 0;
        bulletBody.mass = 0.1f;
        enemyBullet.AddComponent<CircleCollider2D>().isTrigger = true;
        enemyBullet.AddComponent<Animator>();
        var eb = enemyBullet.AddComponent<EnemyBullet>();
        eb.speed = 10;
        eb.layerMask = Mask(GroundLayer, PlayerLayer);
        var explosion = Prefab("Explosion").AddComponent<Explosion>();
        // Linear curve from (0, 0) to (1, 1).
        explosion.damageDissapation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        explosion.explosionForce = 500;
        explosion.explosionRadius = 6;

        // Casings ignore raycasts. A 0.1 box offset by 0.05 rests on the origin. The casing is the
        // only object prefab.
        GameObject casing = Prefab("Casing", IgnoreRaycast);
        casing.AddComponent<SpriteRenderer>();
        casing.AddComponent<Rigidbody2D>();
        Box(casing, 0.1f, 0.1f, 0.05f);
        casing.AddComponent<ObjectPos>().instantiated = true;
        gm.objectPrefabs = new[] { casing };

        // This local function shadows the type name Gun, which is why the array below writes
        // global::Gun.GunType. Every gun shares the bullet prefab, and the casing is used both as
        // clip and as bullet casing. Muzzle Flash must already exist under the holder when this
        // runs.
        Gun Gun(string name, Gun.GunType type, int damage, int clip, float reload, bool perBullet = false, int bullets = 1) => new Gun
        {
            gunName = name, type = type, damage = damage, ammoPerClip = clip, reloadTime = reload, reloadPerBullet = perBullet, bulletAmount = bullets,
            itemSprite = new Sprite(), ammoSprite = new Sprite(), clipSprite = new Sprite(), shotSound = Clip(), noAmmoSound = Clip(),
            reloadSound = Clip(), startReloadSound = Clip(), endReloadSound = Clip(), bulletPrefab = bullet, muzzleFlashPrefab = Find(holder, "Muzzle Flash"),
            clipPrefab = casing, bulletCasingPrefab = casing, spread = 0.01f, spreadPerShot = 1.25f, fireRate = 5,
        };
        gm.guns = new[]
        {
            Gun("Pistol", global::Gun.GunType.SemiAutomatic, 15, 16, 1), Gun("Revolver", global::Gun.GunType.SemiAutomatic, 30, 6, 1.5f),
            Gun("Rifle", global::Gun.GunType.SemiAutomatic, 25, 24, 2), Gun("Shotgun", global::Gun.GunType.SemiAutomatic, 10, 6, 0.5f, true, 6),
            Gun("Magnum", global::Gun.GunType.SemiAutomatic, 50, 7, 2), Gun("SMG", global::Gun.GunType.Automatic, 10, 50, 2),
            Gun("Crossbow", global::Gun.GunType.SemiAutomatic, 100, 1, 1, true),
        };

        // Each item's id is its position here, and the levels pick items by these indexes: 0 Key,
        // 3 Bandage, 6 Pistol, 8 Bat, 14 Ammo Box, 17 Ammo Crate. Reordering this list changes
        // what the levels place.
        string[] names = { "Key", "Special Key", "Ammo", "Bandage", "Bandages", "Candle", "Pistol", "Medkit", "Bat", "Revolver", "Rifle", "Shotgun",
            "Magnum", "Shells", "Ammo Box", "SMG", "Crossbow", "Ammo Crate" };
        gm.itemPrefabs = names.Select((n, id) =>
        {
            var item = Trigger<Item>("Item " + n, 0, 1, 1, holder);
            item.id = id;
            item.itemName = n;
            item.sprites = Sprites(3);
            return item.gameObject;
        }).ToArray();
        // Enemy ids 0, 1 and 2 give health 50, 75 and 100.
        gm.enemyPrefabs = new[] { Enemy("Grunt", holder, 0), Enemy("Spitter", holder, 1), Enemy("Brute", holder, 2) };
        gm.bossPrefabs = new[] { Boss(holder) };
        // The healer sits at local y 0.5, a height that Place keeps.
        GameObject healer = Make("Healer", holder, 0, 0.5f, Props, "BossHealer");
        healer.AddComponent<CircleCollider2D>().isTrigger = true;
        // The laser LineRenderer is on the healer object itself.
        healer.AddComponent<BossHealer>().laser = healer.AddComponent<LineRenderer>();
        var life = healer.AddComponent<Destroyable>();
        life.id = 2;
        life.health = 20;
        healer.GetComponent<HealthBar>().healthPrefab = Find(holder, "Health Bar");
        // Destroyable indexes used by Tutorial: 0 Crate, 1 Barrel, 2 Healer.
        gm.destroyablePrefabs = new[] { Crate("Crate", holder, holder, 0, 0), Crate("Barrel", holder, holder, 0, 1), healer };
        gm.throwablePrefabs = new[] { Throwable(holder) };
    }

    /// <summary>
    /// Looks up a direct child by name only.
    /// </summary>
    static GameObject Find(Transform prefabs, string name) => prefabs.Find(name).gameObject;

    /// <summary>
    /// For height 2, the head trigger sits at 1.7 and the body box spans y 0 to 1.4. For the boss's
    /// height 3, the head is at 2.7 and the box is 2.4 tall.
    /// </summary>
    static GameObject Character(string name, Transform prefabs, int layer, string tag, float height)
    {
        GameObject g = Make(name, prefabs, 0, 0, layer, tag);
        Make("Head", g.transform, 0, height - 0.3f, layer, "Head").AddComponent<CircleCollider2D>().isTrigger = true;
        Box(g, 0.8f, height - 0.6f, (height - 0.6f) / 2);
        g.AddComponent<SpriteRenderer>();
        return g;
    }

    /// <summary>
    /// HealthBar and Rigidbody2D are not added here but read from the object, so Body runs only
    /// after Enemy or Boss has been added.
    /// </summary>
    static void Body(GameObject g, Transform prefabs)
    {
        g.AddComponent<AudioSource>();
        g.AddComponent<AudioSource>();
        g.GetComponent<HealthBar>().healthPrefab = Find(prefabs, "Health Bar");
        var rb = g.GetComponent<Rigidbody2D>();
        rb.freezeRotation = true;
        rb.mass = 5;
        rb.drag = 0.2f;
        // Zero friction stops characters sticking to walls and floors through contact friction.
        rb.sharedMaterial = new PhysicsMaterial2D { friction = 0 };
    }

    static GameObject Enemy(string name, Transform prefabs, int id)
    {
        GameObject g = Character(name, prefabs, EnemyLayer, "Enemy", 2);
        var enemy = g.AddComponent<Enemy>();
        Body(g, prefabs);
        enemy.id = id;
        enemy.health = 50 + 25 * id;
        enemy.damage = 2;
        enemy.detectionRange = 15;
        enemy.FOV = 120;
        enemy.coverMask = Mask(GroundLayer, PlayerLayer);
        enemy.ground = Mask(GroundLayer);
        enemy.layerMask = Mask(GroundLayer, PlayerLayer);
        enemy.raycastOffset = new Vector3(0, 1, 0);
        enemy.shot = Make("Shot", g.transform, 0.5f, 1.2f).transform;
        enemy.bloodHitPrefab = Find(prefabs, "Blood");
        enemy.footstepSounds = Clips(3);
        enemy.deathSound = enemy.hurtSound = enemy.headShotSound = Clip();
        // The third attack is a Slam only for id 2 (Brute); for the others it is another Melee.
        // Claw has no prefab.
        enemy.attacks = new[]
        {
            new EnemyAttack { name = "Claw", type = global::Enemy.AttackType.Melee, delayAmount = 1, damage = 5, speed = 0.3f },
            new EnemyAttack { name = "Spit", type = global::Enemy.AttackType.Projectile, delayAmount = 2, damage = 3, speed = 1, prefab = Find(prefabs, "Enemy Bullet") },
            new EnemyAttack { name = "Slam", type = id == 2 ? global::Enemy.AttackType.Slam : global::Enemy.AttackType.Melee, delayAmount = 2, damage = 8, speed = 0.5f, prefab = Find(prefabs, "Debris") },
        };
        // A negative x scale mirrors the character. Boss does the same.
        g.transform.localScale = new Vector3(-1, 1, 1);
        return g;
    }

    /// <summary>
    /// The dead form is built first so the live boss can point to it through deadBossPrefab. Both
    /// sit under the prefab holder.
    /// </summary>
    static GameObject Boss(Transform prefabs)
    {
        GameObject dead = Make("Dead Boss", prefabs);
        dead.AddComponent<Animator>();
        // The dead body speaks "Spare me..." on start and is tagged DeadBoss.
        GameObject body = Make("Body", dead.transform, 0, 0, EnemyLayer, "DeadBoss");
        Box(body, 1, 2.5f, 1.25f);
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Animator>();
        body.AddComponent<AudioSource>();
        var talk = body.AddComponent<DialogGenerator>();
        talk.speechBubblePrefab = Find(prefabs, "Bubble");
        talk.talkOnStart = true;
        talk.dialog = Branch(null, 0, "Spare me...");
        var deadBoss = body.AddComponent<DeadBoss>();
        deadBoss.dieDialog = "Why...";
        deadBoss.dieSound = Clip();

        GameObject g = Character("Warden", prefabs, EnemyLayer, "Boss", 3);
        var boss = g.AddComponent<Boss>();
        Body(g, prefabs);
        boss.health = 100;
        boss.damage = 5;
        boss.detectionRange = 12;
        boss.coverMask = Mask(GroundLayer, PlayerLayer);
        boss.ground = Mask(GroundLayer);
        // Unlike enemies, the boss also hits Props: 256 | 512 | 2048 = 2816.
        boss.layerMask = Mask(GroundLayer, PlayerLayer, Props);
        boss.raycastOffset = new Vector3(0, 1.5f, 0);
        boss.shot = Make("Shot", g.transform, 0.6f, 2).transform;
        boss.laser = Make("Laser", g.transform, 0.6f, 2.2f).transform;
        boss.bulletPrefab = Find(prefabs, "Enemy Bullet");
        boss.laserPrefab = Find(prefabs, "Laser");
        boss.summonPrefab = Find(prefabs, "Summon");
        boss.deadBossPrefab = dead;
        boss.deathSound = boss.hurtSound = boss.headShotSound = Clip();
        boss.attacks = new List<Attack>
        {
            new Attack { name = "Smash", type = Attack.AttackType.Melee, delayAmount = 1.5f, damage = 2 },
            new Attack { name = "Laser", type = Attack.AttackType.Laser, delayAmount = 3, attackDelay = 0.5f, spread = 1, damage = 2 },
            new Attack { name = "Orb", type = Attack.AttackType.Projectile, delayAmount = 3, attackDelay = 0.3f, damage = 2 },
            new Attack { name = "Summon", type = Attack.AttackType.Summon, delayAmount = 6, attackDelay = 1, spread = 3, id = 0 },
        };
        g.transform.localScale = new Vector3(-1, 1, 1);
        return g;
    }

    /// <summary>
    /// The parent and the prefab holder are separate so Tutorial can place crates under its
    /// environment while still finding prefabs. Id 0 (Crate) has 30 health and makes Debris. Id 1
    /// (Barrel) has 20 health, makes an Explosion and explodes on destroy.
    /// </summary>
    static GameObject Crate(string name, Transform parent, Transform prefabs, float x, int id)
    {
        GameObject g = Make(name, parent, x, 0, Props, "Destroyable");
        Box(g, 1, 1, 0.5f);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Rigidbody2D>().mass = 2;
        var crate = g.AddComponent<Destroyable>();
        g.GetComponent<HealthBar>().healthPrefab = Find(prefabs, "Health Bar");
        crate.id = id;
        crate.health = 30 - 10 * id;
        // Player, enemy and props: 512 | 1024 | 2048 = 3584.
        crate.layerMask = Mask(PlayerLayer, EnemyLayer, Props);
        crate.instantiatePrefab = Find(prefabs, id == 0 ? "Debris" : "Explosion");
        if (id == 1) crate.onDestroy.AddListener(crate.Explode);
        return g;
    }

    /// <summary>
    /// A solid box handles physics, while a trigger circle on the same object handles overlap. A
    /// collision above 2 plays a sound, and one above 8 smashes the vase.
    /// </summary>
    static GameObject Throwable(Transform prefabs)
    {
        GameObject g = Make("Vase", prefabs, 0, 0, Props);
        Box(g, 0.8f, 0.8f, 0.4f);
        g.AddComponent<CircleCollider2D>().isTrigger = true;
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Rigidbody2D>().mass = 5;
        var t = g.AddComponent<Throwable>();
        t.sprites = Sprites(2);
        var sound = g.AddComponent<CollisionSound>();
        sound.threshold = 2;
        sound.hitSound = sound.slideSound = Clip();
        sound.hitPrefab = sound.slidePrefab = Find(prefabs, "Debris");
        var breaks = g.AddComponent<CollisionBreak>();
        breaks.smashThreshold = 8;
        breaks.smashPrefab = Find(prefabs, "Debris");
        return g;
    }

    /// <summary>
    /// Each branch gets its own UnityEvent, so listeners can be added later, as Tutorial does on
    /// the "Yes" branch.
    /// </summary>
    static DialogBranch Branch(string answer, int rep, string line, params DialogBranch[] next) => new DialogBranch
    {
        answer = answer, rep = rep, dialog = new List<string> { line }, branches = next.ToList(), onTalk = new UnityEvent(),
    };

    static void MainCamera()
    {
        GameObject cam = Make("Main Camera", null, 0, 0, 0, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        // The camera renders into a 480×270 texture with a 24-bit depth buffer.
        cam.AddComponent<Camera>().targetTexture = new RenderTexture(480, 270, 24);
        cam.AddComponent<CinemachineBrain>();
        GameObject pixel = Make("Pixel Camera", cam.transform);
        pixel.AddComponent<Camera>();
        // The child camera shakes by up to 0.3 in x and y and 2 in z rotation.
        var noise = pixel.AddComponent<Noise>();
        noise.positionShakeAmount = new Vector3(0.3f, 0.3f, 0);
        noise.rotationShakeAmount = new Vector3(0, 0, 2);
    }

    static Door Door(string name, Transform parent, float x, bool locked, bool special = false, bool boss = false)
    {
        GameObject g = Make(name, parent, x, 0, GroundLayer);
        // A solid 1×3 box plus a wider 3×3 trigger, both standing on the origin, on the Ground
        // layer.
        Box(g, 1, 3, 1.5f);
        Box(g, 3, 3, 1.5f, true);
        g.AddComponent<SpriteRenderer>();
        var door = g.AddComponent<Door>();
        door.dark = Make("Dark", g.transform);
        door.sprites = Sprites(3);
        door.sounds = Clips(3).ToList();
        door.locked = locked;
        door.special = special;
        door.requireDeadBoss = boss;
        return door;
    }

    /// <summary>
    /// Actions run in the order given each time the switch is used.
    /// </summary>
    static Interactable Switch(string name, float x, params UnityAction[] calls)
    {
        var i = Trigger<Interactable>(name, x, 1, 2);
        i.sprites = Sprites(3);
        foreach (UnityAction call in calls) i.onInteract.AddListener(call);
        return i;
    }

    // The parts every level has: camera, HUD and menus, the player, ground and the two loaders.
    static (Transform objects, Transform environment) Level(float length, float metal = 0, float drop = 0)
    {
        MainCamera();
        GameObject guiRoot = Make("GUI");
        var gui = guiRoot.AddComponent<GameGuiManager>();
        var menu = guiRoot.AddComponent<MenuManager>();
        var pause = guiRoot.AddComponent<PauseMenuManager>();
        Transform hud = Make("HUD", guiRoot.transform).transform;
        gui.health = Img("Health", hud);
        gui.health2 = Img("Health Ring", hud);
        gui.damage = Img("Screen Blood", hud);
        // Screen blood starts fully transparent.
        gui.damage.color = new Color(1, 1, 1, 0);
        gui.healSprite = new Sprite();
        gui.noteSprites = Sprites(2);
        gui.itemSprites = Sprites(3);
        gui.ammoText = Text("Ammo", hud);
        gui.ammoInClipText = Text("Ammo In Clip", hud);
        gui.keysText = Text("Keys", hud);
        gui.specialKeysText = Text("Special Keys", hud);
        gui.repText = Text("Reputation", hud);
        gui.timerText = Text("Timer", hud);
        gui.levelText = Text("Level", hud);
        gui.answers = Enumerable.Range(1, 4).Select(i => Text("Answer " + i, hud)).ToList();
        gui.progressSlider = Make("Loading", hud).AddComponent<Slider>();
        gui.item = Img("Item", hud);
        gui.itemBullet = Img("Item Bullet", hud);
        gui.itemClip = Img("Item Clip", hud);
        gui.note = Make("Note", guiRoot.transform);
        Img("Note Picture", gui.note.transform);
        gui.noteTitleText = Text("Note Title", gui.note.transform);
        gui.noteBodyText = Text("Note Body", gui.note.transform);
        gui.note.SetActive(false);
        gui.dark = Img("Fade", guiRoot.transform);
        gui.fadeFromStartTime = 1;
        gui.fadeFromStartSmoothing = 0.1f;
        // GUI and menu share the Cameras parent, which receives the three player cameras below.
        gui.cameraParent = menu.cameraParent = Make("Cameras").transform;
        gui.currentCamera = 0;
        pause.PauseMenu = Make("Pause Menu", guiRoot.transform);
        pause.PauseMenu.SetActive(false);
        menu.menus = new List<GameObject> { pause.PauseMenu, gui.note };
        // The HUD is hidden while any listed menu is open.
        menu.hideOnMenuOpen = new List<GameObject> { hud.gameObject };
        Button("Resume", pause.PauseMenu.transform, pause.UnPause);
        Button("Save", pause.PauseMenu.transform, () => pause.Save(false));
        Button("Save JSON", pause.PauseMenu.transform, () => pause.Save(true));
        Button("Main Menu", pause.PauseMenu.transform, pause.MainMenu);
        // Restart reloads the active scene by its name.
        Button("Restart", pause.PauseMenu.transform, () => pause.GoToScene(SceneManager.GetActiveScene().name));

        GameObject player = Make("Player", null, 0, 0, PlayerLayer, "Player");
        Box(player, 0.8f, 1.8f, 0.9f);
        var rb = player.AddComponent<Rigidbody2D>();
        rb.freezeRotation = true;
        rb.gravityScale = 3;
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<CharacterController2D>();
        var p = player.AddComponent<Player2D>();
        for (int i = 0; i < 3; i++) player.AddComponent<AudioSource>();
        player.AddComponent<TrajectorySimulation>();
        p.arms = Make("Arms", player.transform, 0, 1.2f).transform;
        // Items are Candle, Gun and Medkit, in that order, 0.3 ahead of the arms and all hidden.
        // The shot point hangs from index 1, the Gun.
        p.items = new[] { "Candle", "Gun", "Medkit" }.Select(n => Make(n, p.arms, 0.3f).transform).ToArray();
        foreach (Transform item in p.items) item.gameObject.SetActive(false);
        p.shot = Make("Shot", p.items[1], 0.6f, 0.1f).transform;
        // Layer 0 is included as well: 1 | 256 | 1024 | 2048 = 3329.
        p.layerMask = Mask(0, GroundLayer, EnemyLayer, Props);
        p.hitPrefab = P("Hit");
        p.enemyHitPrefab = P("Blood");
        p.textPrefab = P("Bubble");
        p.laserPrefab = p.shotLaserPrefab = P("Laser");
        p.itemSounds = Clips(2);
        p.noteSounds = Clips(2);
        p.dialogSounds = Clips(2);
        p.footstepSounds = Clips(3);
        p.hitSound = Clip();
        string[] cams = { "Follow Camera", "Aim Camera", "Dialog Camera" };
        for (int i = 0; i < 3; i++)
        {
            var vcam = Make(cams[i], gui.cameraParent).AddComponent<CinemachineVirtualCamera>();
            vcam.m_Follow = p.arms;
            // The follow camera gets priority 10 against 9 for the others, so it leads at the
            // start.
            vcam.Priority = i == 0 ? 10 : 9;
        }

        GameObject wall = Make("Wall", null, -20, 0, GroundLayer, "Ground");
        Box(wall, 1, 20, 10);
        // The left wall at x = -20 spans y 0 to 20. The right wall at x = length spans -10 to 20,
        // so it also bounds the lower ground.
        Box(Make("Wall", null, length, -10, GroundLayer, "Ground"), 1, 30, 15);
        float end = drop > 0 ? drop : length;
        // For Level(200, 46, 178) the edges are -20, 46, 56 and 178. That gives ground centred at
        // 13 with width 66, metal floor centred at 51 with width 10, and ground centred at 117
        // with width 122. Without metal there is one floor from -20 to the end.
        float[] edges = metal > 0 ? new[] { -20, metal, metal + 10, end } : new[] { -20, end };
        for (int i = 0; i < edges.Length - 1; i++)
        {
            GameObject ground = Make(i % 2 == 0 ? "Ground" : "Metal Floor", null, (edges[i] + edges[i + 1]) / 2, -0.5f, GroundLayer, "Ground");
            Box(ground, edges[i + 1] - edges[i], 1);
            // Only the odd pieces are metal, and they get a footstep override with id 2.
            if (i % 2 == 1) ground.AddComponent<FootstepSoundOverride>().id = 2;
        }
        // With a drop, a lower floor runs from the drop to the right wall with its top at y -10.
        // For the tutorial it is centred at 189 with width 22.
        if (drop > 0) Box(Make("Lower Ground", null, (drop + length) / 2, -10.5f, GroundLayer, "Ground"), length - drop, 1);
        GameObject environment = Make("Environment");
        environment.AddComponent<EnvironmentLoader>();
        return (Make("Objects").transform, environment.transform);
    }

    // A prefab instance standing in the scene.
    static GameObject Place(GameObject prefab, float x)
    {
        // Keeps the prefab's local y, so the healer stands at 0.5 and most others at 0. Setting
        // the name drops the "(Clone)" suffix Unity adds.
        GameObject g = Object.Instantiate(prefab, new Vector3(x, prefab.transform.localPosition.y, 0), Quaternion.identity);
        g.name = prefab.name;
        return g;
    }

    static void Tutorial()
    {
        var (objects, environment) = Level(200, 46, 178);
        Transform prefabs = GameManager.control.transform.Find("Prefabs");
        int[] first = { 0, 6, 5, 7, 8 }, rest = { 1, 2, 3, 4, 9, 10, 11, 12, 13, 14, 15, 16, 17 };
        // The first five items (Key, Pistol, Candle, Medkit, Bat) are spaced 3 apart at x 3 to 15.
        for (int i = 0; i < first.Length; i++) Place(GameManager.control.itemPrefabs[first[i]], 3 + 3 * i);
        Item crate = null;
        // The other 13 items go from x 62 to 98. The last one placed is index 17, the Ammo Crate,
        // which is kept after pickup.
        for (int i = 0; i < rest.Length; i++) crate = Place(GameManager.control.itemPrefabs[rest[i]], 62 + 3 * i).GetComponent<Item>();
        crate.destroyOnPickup = false;

        var note = Trigger<Note>("Note", 18);
        note.title = "Welcome";
        note.body = "Find the key to open the door.";
        note.sprites = Sprites(2);

        var guide = Switch("Guide", 21);
        var talk = guide.gameObject.AddComponent<DialogGenerator>();
        talk.speechBubblePrefab = Find(prefabs, "Bubble");
        talk.dialog = Branch(null, 0, "Will you help us?", Branch("Yes", 5, "Thank you!"), Branch("No", -5, "Too bad."),
            Branch("Maybe", 0, "Come back soon."), Branch("Who are you?", 0, "I keep this cave."));
        // The Bandage at x 22 stays hidden until the guide's "Yes" branch is spoken.
        GameObject gift = Place(GameManager.control.itemPrefabs[3], 22);
        gift.SetActive(false);
        talk.dialog.branches[0].onTalk.AddListener(() => gift.SetActive(true));
        // The marker is a UI element under the GUI that follows the guide.
        var hint = new GameObject("Guide Marker", typeof(RectTransform)).AddComponent<UIFollowObject>();
        hint.transform.SetParent(GameObject.FindObjectOfType<GameGuiManager>().transform, false);
        hint.target = guide.transform;
        hint.follow = true;
        hint.multiplier = 1;

        // This locked door closes again when the player leaves the spawn trigger further right.
        Door door = Door("Door", objects, 25, true);
        Door("Side Door", objects, 101, true, true).gameObject.AddComponent<SideDoor>();
        // The blocked door at 113 starts disabled. The switch at 104 and opening the boss door at
        // 145 enable it, and entering the arena at 122 closes and disables it.
        Door blocked = Door("Blocked Door", objects, 113, false);
        blocked.disabled = true;
        Door("Boss Door", objects, 145, false, false, true).onOpen.AddListener(blocked.Enable);
        Place(GameManager.control.throwablePrefabs[0], 28);
        Place(GameManager.control.destroyablePrefabs[0], 31);
        Place(GameManager.control.destroyablePrefabs[1], 34);
        Place(GameManager.control.enemyPrefabs[0], 40);
        Box(Make("Ladder", null, 44, 0, IgnoreRaycast, "Climbable"), 1, 5, 2.5f, true);
        var area = Trigger<SoundArea>("Cave", 48, 2, 4);
        area.clipIndex = 1;
        // The snapshot uses the SoundManager mixer created in MainMenu.
        area.snapshot = new AudioMixerSnapshot { name = "Cave", audioMixer = SoundManager.sound.mixer };
        var radio = Trigger<DialogGenerator>("Radio", 50, 2, 2);
        radio.useTrigger = true;
        radio.speechBubblePrefab = Find(prefabs, "Bubble");
        radio.dialog = Branch(null, 0, "Static...");

        var spawner = Make("Spawner", null, 58).AddComponent<EnemySpawner>();
        spawner.id = 1;
        spawner.healthMultiplier = 2;
        spawner.damageMultiplier = 2;
        spawner.speedMultiplier = 2;
        spawner.spawnPrefab = Find(prefabs, "Summon");
        var trigger = Make("Spawn Trigger", null, 54, 1, IgnoreRaycast).AddComponent<TriggerEvent>();
        trigger.gameObject.AddComponent<AudioSource>().clip = Clip();
        trigger.GetComponent<CircleCollider2D>().isTrigger = true;
        trigger.delay = 0.5f;
        trigger.playSoundOnTrigger = true;
        trigger.enterVolume = trigger.exitVolume = trigger.enterPitch = trigger.exitPitch = 1;
        // Entering spawns from the id 1 spawner at x 58 with health, damage and speed doubled.
        // Leaving closes the first door.
        trigger.onEnter.AddListener(() => spawner.Spawn());
        trigger.onExit.AddListener(door.Close);

        GameObject blast = Make("Blast Door", objects, 107, 6, GroundLayer);
        blast.AddComponent<SpriteRenderer>().size = new Vector2(1, 6);
        blast.AddComponent<AudioSource>().clip = Clip(2);
        var blastDoor = blast.AddComponent<BlastDoor>();
        // The blast door at x 107 moves between 0.5 and 6 in length.
        blastDoor.retractedLength = 0.5f;
        blastDoor.extendedLength = 6;
        blastDoor.mask = Mask(PlayerLayer, EnemyLayer, Props);
        Switch("Switch", 104, blastDoor.Interact, blocked.Enable);
        GameObject fire = Make("Fire", null, 111, 0, Props);
        Box(fire, 1, 1.5f, 0.75f, true);
        // The fire stands 3 units right of the sprinkler, inside the 5-unit ray Host.Frame casts
        // from playing particle systems. Once the valve starts the water, that ray can reach the
        // fire.
        fire.AddComponent<ExtinguishableFire>();
        Make("Flames", fire.transform).AddComponent<ParticleSystem>();
        Make("Smoke", fire.transform, 0, 1).AddComponent<ParticleSystem>();
        GameObject sprinkler = Make("Sprinkler", null, 108, 0.5f, IgnoreRaycast);
        var water = sprinkler.AddComponent<ParticleSystem>();
        // The sprinkler stays off until the Valve switch plays it.
        water.isPlaying = false;
        sprinkler.AddComponent<ParticleCollision>();
        Switch("Valve", 109.5f, water.Play);
        GameObject box = Make("Box", objects, 118, 0, Props);
        Box(box, 1, 1, 0.5f);
        box.AddComponent<Rigidbody2D>();
        box.AddComponent<ObjectPos>();
        box.AddComponent<RoundPos>();

        var arena = Make("Arena Trigger", null, 122, 1, IgnoreRaycast).AddComponent<TriggerEvent>();
        arena.GetComponent<CircleCollider2D>().isTrigger = true;
        arena.onEnter.AddListener(blocked.Close);
        arena.onEnter.AddListener(blocked.Disable);
        Boss boss = Place(GameManager.control.bossPrefabs[0], 135).GetComponent<Boss>();
        Destroyable healer = Place(GameManager.control.destroyablePrefabs[2], 135.8f).GetComponent<Destroyable>();
        // If the boss dies while the healer still exists, the healer takes 100 damage, against its
        // health of 20.
        boss.onDie.AddListener(() => { if (healer) healer.Damage(100); });

        // The old boss floats at y 2 with no gravity. Host.Frame sends it Fire when its Animator's
        // Attacking flag turns on.
        GameObject old = Make("Old Boss", null, 160, 2, EnemyLayer);
        old.AddComponent<SpriteRenderer>();
        old.AddComponent<Animator>();
        old.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box(old, 2, 2);
        var oldBoss = old.AddComponent<BossOld>();
        old.GetComponent<HealthBar>().healthPrefab = Find(prefabs, "Health Bar");
        oldBoss.laser = Make("Laser", old.transform);
        oldBoss.laserBeamPrefab = Find(prefabs, "Laser");
        oldBoss.speed = 0.2f;
        oldBoss.detectionRange = 10;
        oldBoss.layerMask = Mask(GroundLayer, PlayerLayer, Props);
        oldBoss.health = 200;
        oldBoss.attacks = new List<AttackOld>
        {
            new AttackOld { type = 0, id = 0, damage = 2, spread = 5, delay = 2, amount = 3 },
            new AttackOld { type = 0, id = 1, damage = 2, spread = 5, delay = 1 },
            new AttackOld { type = 0, id = 2, damage = 2, spread = 5, delay = 1 },
        };
        oldBoss.destroyPrefab = new List<GameObject> { Find(prefabs, "Explosion") };
        // There are two power cells under the environment, each dealing 100 damage when destroyed,
        // set against the old boss's health of 200.
        foreach (float x in new[] { 155f, 165f })
        {
            GameObject cell = Crate("Power Cell", environment, prefabs, x, 0);
            cell.GetComponent<Destroyable>().onDestroy.AddListener(() => oldBoss.Damage(100));
        }

        var fan = Make("Fan", null, 170, 4).AddComponent<Turn>();
        fan.speed = 90;
        GameObject waterfall = Make("Waterfall", null, 172, 3);
        waterfall.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        waterfall.AddComponent<AnimateTiledTexture>();
        GameObject banner = Make("Banner", null, 174, 3);
        banner.AddComponent<MeshRenderer>();
        banner.AddComponent<TextureScaleChange>().x = 3;
        Make("Rock", null, 176, 5, GroundLayer).AddComponent<PolygonMesh2D>();
        var sky = Make("Sky", null, 100, 5).AddComponent<Parallaxing>();
        sky.layers = new[] { Make("Clouds", sky.transform, 0, 0).transform, Make("Mountains", sky.transform, 0, 0).transform };
        sky.layers[0].position = new Vector3(100, 8, 5);
        sky.layers[1].position = new Vector3(100, 5, 2);
        Make("Crosshair").AddComponent<MousePos>().multiplier = 0.25f;
        var variator = Make("Lamp", null, 177, 3).AddComponent<SpeedVariator>();
        variator.gameObject.AddComponent<Animator>();
        variator.parameter = "Speed";
        variator.min = 0.5f;
        variator.max = 1.5f;
        var next = Trigger<NextLevel>("Exit", 185, 1, 3);
        // Moved down to y -10, the top of the lower ground, so the exit stands on that floor.
        next.transform.position = new Vector3(185, -10, 0);
        // Must match the name registered for the endless scene.
        next.level = "LEVEL ENDLESS";
        next.fadeTime = 1;
        next.fadeSmoothing = 0.25f;
        // The loader goes on the Objects holder last, after the doors, blast door and box are
        // placed under it.
        objects.gameObject.AddComponent<ObjectLoader>();
    }

    static void Endless()
    {
        // With no metal or drop there is a single floor from -20 to 60.
        var (objects, _) = Level(60);
        EnemySpawner Spawner(float x, int id)
        {
            var s = Make("Spawner", null, x).AddComponent<EnemySpawner>();
            s.id = id;
            return s;
        }
        // Spawner id 1 is at x -15 and id 2 at x 30.
        EnemySpawner left = Spawner(-15, 1), right = Spawner(30, 2);
        // The items are Pistol, Ammo Box and Bat, placed at x 3, 6 and 9.
        int[] weapons = { 6, 14, 8 };
        for (int i = 0; i < weapons.Length; i++) Place(GameManager.control.itemPrefabs[weapons[i]], 3 + 3 * i);
        foreach (float x in new[] { 0f, 20f })
        {
            var zone = Make("Spawn Zone", null, x, 1, IgnoreRaycast).AddComponent<TriggerEvent>();
            zone.GetComponent<CircleCollider2D>().isTrigger = true;
            // The zones stay active after the player leaves them. Each entry spawns from both
            // spawners, so walking between x 0 and 20 keeps adding enemies.
            zone.disableOnExit = false;
            zone.onEnter.AddListener(() => left.Spawn());
            zone.onEnter.AddListener(() => right.Spawn());
        }
        objects.gameObject.AddComponent<ObjectLoader>();
    }
}
