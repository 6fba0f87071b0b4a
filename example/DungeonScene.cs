/*
 * Builds the Tempel Dungeon scene from code and supplies the shared pieces that other game scenes
 * reuse. build calls common first, which fills the static tile fields through tiles and then makes
 * sound, bullet pools, pathfinding, cameras, the grid, the HUD and the player. common wires the
 * HUD objects into the player, and the player back into the camera target and the minimap. build
 * then adds a tagged LevelInfo filled with fresh enemy, crate, box and weapon prefabs. Last comes
 * a RoomTemplates object holding room prefabs for each side, each room a walled tilemap with
 * doors, corridors and trigger filters at its openings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

// The pieces every game scene shares (tiles, bullets, cameras, HUD, the player) and the
// "Tempel Dungeon" builder.
public static class DungeonScene
{
    /// <summary>
    /// These fields are shared by every builder here and stay null until tiles runs; each call to
    /// tiles replaces them with new Tile objects, while anything built earlier keeps the old
    /// instances.
    /// </summary>
    public static Tile floorTile, wallTile, minimapTile, exitMinimapTile, exitTile;
    /// <summary>
    /// The directional wall tiles are only handed on to RoomTemplates by rooms; walled itself draws
    /// every border cell with wallTile.
    /// </summary>
    public static Tile wallL, wallR, wallU, wallD, wallUL, wallUR, wallDL, wallDR;

    /// <summary>
    /// A bare tile carrying only a name and a collider type; no sprite is set here.
    /// </summary>
    private static Tile tile(string name, Tile.ColliderType collider)
    {
        return new Tile { name = name, colliderType = collider };
    }

    /// <summary>
    /// This must run before walled, rooms or values, which read these fields. Only walls get a Grid
    /// collider type, so the TilemapCollider2D that walled adds gives shapes to wall cells alone,
    /// while floor, minimap and exit cells stay open.
    /// </summary>
    public static void tiles()
    {
        floorTile = tile("floor", Tile.ColliderType.None);
        wallTile = tile("wallTile", Tile.ColliderType.Grid);
        minimapTile = tile("minimap", Tile.ColliderType.None);
        exitMinimapTile = tile("exitMinimap", Tile.ColliderType.None);
        exitTile = tile("exitStairs", Tile.ColliderType.None);
        wallL = tile("wallL", Tile.ColliderType.Grid);
        wallR = tile("wallR", Tile.ColliderType.Grid);
        wallU = tile("wallU", Tile.ColliderType.Grid);
        wallD = tile("wallD", Tile.ColliderType.Grid);
        wallUL = tile("wallUL", Tile.ColliderType.Grid);
        wallUR = tile("wallUR", Tile.ColliderType.Grid);
        wallDL = tile("wallDL", Tile.ColliderType.Grid);
        wallDR = tile("wallDR", Tile.ColliderType.Grid);
    }

    /// <summary>
    /// A prefab with a sprite of the same name, used for every hit, spawn, blink, alert and
    /// explosion effect below; each call makes a new one.
    /// </summary>
    public static GameObject effect(string name)
    {
        GameObject effect = Art.prefab(name, typeof(SpriteRenderer));
        effect.GetComponent<SpriteRenderer>().sprite = Art.sprite(name);
        return effect;
    }

    /// <summary>
    /// The trigger circle of radius 0.1 reports overlaps without physical collisions. The tag
    /// passed in is the object tag, apart from the pool key that bulletPool uses. Whatever script
    /// is passed, the script component is cast to Bomb so that each bullet gets its own new Sparks
    /// prefab as hitEffect.
    /// </summary>
    public static GameObject bullet(string name, string tag, Type script)
    {
        GameObject bullet = Art.prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), script);
        bullet.tag = tag;
        bullet.layer = 2;
        CircleCollider2D collider = bullet.GetComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = 0.1f;
        ((Bomb)bullet.GetComponent(script)).hitEffect = effect("Sparks");
        return bullet;
    }

    /// <summary>
    /// One pool object with three entries. The pool keys differ from the object tags, so both enemy
    /// pools hold bullets tagged EnemyProjectile. Sizes are 30 player bullets, 60 enemy bullets and
    /// 30 shotgun bullets.
    /// </summary>
    public static void bulletPool()
    {
        BulletPool pool = Art.make("BulletPool", null, typeof(BulletPool)).GetComponent<BulletPool>();
        pool.pools.Add(new BulletPool.Pool { tag = "PlayerBullet", prefab = bullet("PlayerBullet", "Projectile", typeof(Bomb)), size = 30 });
        pool.pools.Add(new BulletPool.Pool { tag = "EnemyBullet", prefab = bullet("EnemyBullet", "EnemyProjectile", typeof(Bomb)), size = 60 });
        pool.pools.Add(new BulletPool.Pool { tag = "EnemyShotgunBullet", prefab = bullet("EnemyShotgunBullet", "EnemyProjectile", typeof(Bomb)), size = 30 });
    }

    /// <summary>
    /// pistol chooses the Pistol script over Weapon and adds an ExplBullet prefab; everything else
    /// is the same. weaponName is lower-cased, so Pistol becomes pistol, and the ability icon
    /// sprite is the name plus Ability, e.g. PistolAbility.
    /// </summary>
    public static GameObject weapon(string name, string type, int maxAmmo, float autoFireRate, bool pistol)
    {
        GameObject weapon = Art.prefab(name, typeof(Animator), pistol ? typeof(Pistol) : typeof(Weapon), typeof(SpriteRenderer));
        Weapon w = weapon.GetComponent<Weapon>();
        w.weaponName = name.ToLower();
        w.type = type;
        w.maxAmmo = maxAmmo;
        w.autoFireRate = autoFireRate;
        w.spread = 0.1f;
        w.UISprite = Art.sprite(name, 32, 16);
        w.abilityIcon = Art.sprite(name + "Ability");
        w.uniqueAbilityCD = 6;
        Art.set(w, "blasterEffectPrefab", effect("BlasterEffect"));
        if (pistol)
        {
            ((Pistol)w).explBullet = bullet("ExplBullet", "Projectile", typeof(ExplBullet));
        }
        return weapon;
    }

    // "Main Camera", "CameraPos", "Virtual Camera", "MinimapCamera"; the player follows
    public static CameraTarget cameras(Camera cam)
    {
        // The target gets the main camera and a threshold of 2 but no player yet; common fills
        // that in once the hero exists.
        CameraTarget target = Art.make("CameraPos", null, typeof(CameraTarget)).GetComponent<CameraTarget>();
        target.cam = cam;
        target.threshold = 2;
        // The Cinemachine camera follows the target object, not the player, with an orthographic
        // size of 4, matching mainCamera.
        GameObject virtualCamera = Art.make("Virtual Camera", null, typeof(CinemachineVirtualCamera), typeof(ScreenShake));
        CinemachineVirtualCamera vcam = virtualCamera.GetComponent<CinemachineVirtualCamera>();
        vcam.Follow = target.transform;
        vcam.m_Lens.OrthographicSize = 4;
        // The minimap camera starts disabled. common later looks it up by this exact name with
        // GameObject.Find to hand it the player, so renaming it breaks that lookup.
        Art.make("MinimapCamera", null, typeof(Camera), typeof(Minimap)).GetComponent<Camera>().enabled = false;
        return target;
    }

    /// <summary>
    /// Placed at z = -10 so that objects at z = 0 lie in front of it, with the same orthographic
    /// size of 4 as the virtual camera.
    /// </summary>
    public static Camera mainCamera()
    {
        GameObject cam = Art.make("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.GetComponent<Camera>().orthographicSize = 4;
        return cam.GetComponent<Camera>();
    }

    /// <summary>
    /// Heart prefabs for HealthBar: an Image showing the heart sprite, plus an Animator.
    /// </summary>
    private static GameObject heart(string name)
    {
        GameObject heart = Art.prefab(name, typeof(Image), typeof(Animator));
        heart.GetComponent<Image>().sprite = Art.sprite(name);
        return heart;
    }

    /// <summary>
    /// Each icon has a Cooldown text and a CooldownFill image, both hidden at first, and an
    /// always-shown Icon image.
    /// </summary>
    private static GameObject abilityIcon(string name, Transform parent)
    {
        GameObject icon = Art.make(name, parent, typeof(Image), typeof(Animator));
        Art.text("Cooldown", icon.transform, "").gameObject.SetActive(false);
        Art.make("CooldownFill", icon.transform, typeof(Image)).SetActive(false);
        Art.make("Icon", icon.transform, typeof(Image));
        return icon;
    }

    // the Canvas: pause menu, fade screen, force bar, hearts, status bar, weapon UI and ability icons;
    // the WeaponUI script is added once the player stands
    public static GameObject hud(out GameObject weaponUI, out GameObject abilityIcons)
    {
        // The pause buttons are wired to the canvas's own MenuNav, so the canvas must carry
        // MenuNav before they are made; the menu is hidden once built.
        GameObject canvas = Art.make("Canvas", null, typeof(MenuNav));
        MenuNav nav = canvas.GetComponent<MenuNav>();
        GameObject pause = Art.make("PauseMenu", canvas.transform);
        Art.text("Paused", pause.transform, "PAUSED");
        Art.button("Resume", pause.transform, "Resume", nav.buttonClick, nav.resumeGame);
        Art.button("Quit To Menu", pause.transform, "Quit to menu", nav.buttonClick, nav.quitToMenu);
        pause.SetActive(false);

        // The bar is 200 by 20. Fill is made after Bar, so as the later sibling it draws over the
        // light grey Bar in blue.
        GameObject force = Art.make("ForceBar", canvas.transform, typeof(ForceBar));
        force.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
        Art.make("Bar", force.transform, typeof(Image)).GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 1);
        Art.make("Fill", force.transform, typeof(Image)).GetComponent<Image>().color = new Color(0.2f, 0.4f, 1, 1);

        HealthBar health = Art.make("HealthBar", canvas.transform, typeof(HealthBar)).GetComponent<HealthBar>();
        health.fullHeart = heart("FullHeart");
        health.halfHeart = heart("HalfHeart");
        health.emptyHeart = heart("EmptyHeart");
        Art.make("StatusBar", canvas.transform, typeof(Text), typeof(StatusBar));

        // Handed back through out parameters so that common can pass both objects to player.
        weaponUI = Art.make("WeaponUI", canvas.transform);
        Art.text("Ammo", weaponUI.transform, "");
        Art.make("Weapon", weaponUI.transform, typeof(Image));
        abilityIcons = Art.make("Ability Icons", canvas.transform);
        // The four icons are made in this order: Recall, Blink, Hold, Weapon.
        foreach (string name in new[] { "Recall Ability", "Blink Ability", "Hold Ability", "Weapon Ability" })
        {
            abilityIcon(name, abilityIcons.transform);
        }

        // The fade screen is made last, so as the last sibling it draws over every other HUD
        // element, starting as opaque black.
        GameObject fade = Art.make("FadeScreen", canvas.transform, typeof(Image), typeof(FadeScreen));
        fade.GetComponent<Image>().color = new Color(0, 0, 0, 1);
        return canvas;
    }

    // "hero1": body, collider, sprite, animator, then its controller, abilities and shooting, in that order
    public static GameObject player(Camera cam, GameObject weaponUI, GameObject abilityIcons, Type controller, Type abilities, Type shooting)
    {
        // Tagged Player, which Host.screen uses to find it. Its collider radius of 0.3 matches the
        // enemies.
        GameObject hero = Art.make("hero1", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Animator));
        hero.tag = "Player";
        hero.GetComponent<CircleCollider2D>().radius = 0.3f;
        hero.GetComponent<SpriteRenderer>().sprite = Art.sprite("hero");
        // The weapon holder sits 0.5 above the hero's centre; the reload bar sits higher at 0.8
        // and starts hidden.
        GameObject fire = Art.at(Art.make("FireObject", hero.transform), 0, 0.5f);
        Art.make("Weapon", fire.transform, typeof(Weapon), typeof(Animator), typeof(SpriteRenderer));
        GameObject reload = Art.at(Art.make("Reload Bar", hero.transform, typeof(SpriteRenderer)), 0, 0.8f);
        Art.make("Bar", reload.transform, typeof(SpriteRenderer));
        reload.SetActive(false);

        // The three script types come from the caller, so a scene can pass other types. The casts
        // below need abilities and shooting to be Abilities and Shooting or types derived from
        // them, or they throw InvalidCastException.
        Art.set(hero.AddComponent(controller), "cam", cam);
        Abilities a = (Abilities)hero.AddComponent(abilities);
        a.cam = cam;
        a.forceStrength = 100;
        Art.set(a, "abilityIcons", abilityIcons);
        Art.set(a, "blinkEffectPrefab", effect("BlinkEffect"));
        Art.set(a, "echoEffectPrefab", effect("EchoEffect"));
        Art.set(a, "reEchoEffectPrefab", effect("ReEchoEffect"));
        Art.set(a, "reverseBlinkEffectPrefab", effect("ReverseBlinkEffect"));
        // Shooting gets the WeaponUI object and a magazine of 12, equal to the pistol's maxAmmo in
        // values.
        Shooting s = (Shooting)hero.AddComponent(shooting);
        s.weaponUIObject = weaponUI;
        s.maxAmmo = 12;
        return hero;
    }

    /// <summary>
    /// Every enemy has one FireObject 0.4 above its centre, and DualieTrooper alone gets a second
    /// one at the same offset. difficulty is stored as given, from 3 for Trooper up to 10.
    /// </summary>
    public static GameObject enemyPrefab(string name, Type script, float difficulty)
    {
        GameObject enemy = Art.prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Animator), script);
        enemy.tag = "Enemy";
        enemy.GetComponent<CircleCollider2D>().radius = 0.3f;
        // script must derive from Enemy for this cast to succeed.
        Enemy e = (Enemy)enemy.GetComponent(script);
        e.Difficulty = difficulty;
        e.alertEffectPrefab = effect("AlertEffect");
        e.blasterEffectPrefab = effect("BlasterEffect");
        GameObject fire = Art.at(Art.make("FireObject", enemy.transform), 0, 0.4f);
        Art.make("Weapon", fire.transform, typeof(Animator), typeof(SpriteRenderer));
        if (script == typeof(DualieTrooper))
        {
            GameObject fire2 = Art.at(Art.make("FireObject 2", enemy.transform), 0, 0.4f);
            Art.make("Weapon", fire2.transform, typeof(Animator), typeof(SpriteRenderer));
        }
        return enemy;
    }

    public static GameObject[] enemies()
    {
        // Eight prefabs in this order; values stores the array as it is.
        return new[]
        {
            enemyPrefab("Trooper", typeof(Trooper), 3), enemyPrefab("ShotgunTrooper", typeof(ShotgunTrooper), 5),
            enemyPrefab("BurstTrooper", typeof(BurstTrooper), 5), enemyPrefab("AHPTrooper", typeof(AHPTrooper), 6),
            enemyPrefab("BatonTrooper", typeof(BatonTrooper), 5), enemyPrefab("MinigunTrooper", typeof(MinigunTrooper), 10),
            enemyPrefab("DualieTrooper", typeof(DualieTrooper), 10), enemyPrefab("StaffTrooper", typeof(StaffTrooper), 10),
        };
    }

    private static GameObject broken(string name)
    {
        GameObject broken = Art.prefab(name);
        // Four debris pieces on a 2 by 2 grid spaced 0.3 apart. Piece i sits at (i % 2 * 0.3 -
        // 0.15, i / 2 * 0.3 - 0.15) with integer i / 2, so i = 0..3 give (-0.15, -0.15), (0.15,
        // -0.15), (-0.15, 0.15) and (0.15, 0.15).
        for (int i = 0; i < 4; i++)
        {
            GameObject piece = Art.at(Art.make("Piece", broken.transform, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Debris)), i % 2 * 0.3f - 0.15f, i / 2 * 0.3f - 0.15f);
            piece.tag = "Debris";
            piece.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        }
        return broken;
    }

    public static GameObject crate()
    {
        // The crate uses the Barrel script and the prefab name Barrel. Its five box sprites are
        // set by field name box0 to box4, and it starts showing box0.
        GameObject crate = Art.prefab("Barrel", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Barrel));
        crate.tag = "Object";
        crate.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        Barrel barrel = crate.GetComponent<Barrel>();
        foreach (string box in new[] { "box0", "box1", "box2", "box3", "box4" })
        {
            Art.set(barrel, box, Art.sprite(box));
        }
        crate.GetComponent<SpriteRenderer>().sprite = Art.sprite("box0");
        barrel.brokenPrefabs = new[] { broken("BrokenCrate") };
        // Of the three breakable objects built here, only the crate carries a Light2D child.
        Art.make("Light", crate.transform, typeof(Light2D));
        return crate;
    }

    public static GameObject box()
    {
        // Built like crate, but with a 0.8 by 0.6 collider, a Case script, no light and BrokenCase
        // debris.
        GameObject box = Art.prefab("Case", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Case));
        box.tag = "Object";
        box.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.6f);
        box.GetComponent<Case>().brokenPrefabs = new[] { broken("BrokenCase") };
        return box;
    }

    public static GameObject explBarrel(Type script)
    {
        // The script type is passed in; build passes ExplBarrel, and rooms hands this one instance
        // to every room's BattleGround.
        GameObject barrel = Art.prefab("ExplBarrel", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), script);
        barrel.tag = "Object";
        barrel.GetComponent<CircleCollider2D>().radius = 0.4f;
        Art.set(barrel.GetComponent(script), "explosionPrefab", effect("Explosion"));
        return barrel;
    }

    // the LevelInfo values, as the editor sets them
    public static void values(LevelInfo info)
    {
        // Each call builds new prefabs for the enemies, barrels, pistol and spawn effect. tiles
        // must have run already, or null tiles are stored.
        info.font = new Font();
        info.floorTile = floorTile;
        info.wallTile = wallTile;
        info.minimapTile = minimapTile;
        info.exitMinimapTile = exitMinimapTile;
        info.exitTile = exitTile;
        info.enemyPrefabs = enemies();
        info.barrelPrefabs = new[] { crate(), box() };
        // The starting pistol: SEMI, 12 rounds, auto fire rate 1, with the Pistol script.
        info.currWeapon = weapon("Pistol", "SEMI", 12, 1, true);
        info.spawnEffectPrefab = effect("SpawnEffect");
        info.barrelSpawnFactor = 0.3f;
        info.explBarrelSpawnFactor = 0.15f;
        info.enemySpawnFactor = 0.3f;
        info.enemySpread = 0.2f;
        info.enemyFireRate = 1;
        info.bulletSpeed = 12;
        info.enemyBulletSpeed = 6;
        info.enemySight = 12;
        info.maxHealth = 6;
        info.maxForceBar = 100;
        info.enemySpeed = 100;
        info.playerSpeed = 200;
        info.playerFireRate = 4;
        info.playerReloadSpeed = 1;
        info.maxRooms = 5;
        info.bossFloor = 4;
    }

    // walls round the rectangle from (x0, y0) to (x1, y1), floor inside, and open cells left as floor
    public static Tilemap walled(GameObject go, int x0, int y0, int x1, int y1, params Vector3Int[] open)
    {
        // The tilemap goes on go itself, and its collider follows the tiles' collider types; the
        // Minimap child only receives wall cells.
        Tilemap map = go.AddComponent<Tilemap>();
        go.AddComponent<TilemapCollider2D>();
        Tilemap minimap = Art.make("Minimap", go.transform, typeof(Tilemap)).GetComponent<Tilemap>();
        // Both ends are inclusive, so x0 = -6 and x1 = 5 give twelve columns. A cell is a wall
        // when it lies on the border and is not in open; Array.IndexOf compares Vector3Int by
        // coordinates. Listed border cells become floor, and a listed cell inside the rectangle
        // changes nothing.
        for (int x = x0; x <= x1; x++)
        {
            for (int y = y0; y <= y1; y++)
            {
                Vector3Int cell = new Vector3Int(x, y, 0);
                bool wall = (x == x0 || x == x1 || y == y0 || y == y1) && System.Array.IndexOf(open, cell) < 0;
                map.SetTile(cell, wall ? wallTile : floorTile);
                if (wall)
                {
                    minimap.SetTile(cell, minimapTile);
                }
            }
        }
        return map;
    }

    // the cells of a room of even width and height around its position; openings where its corridors start
    private static void roomTiles(GameObject room, int w, int h, bool[] openings)
    {
        // The opening cells are in L, U, R, D order, in the middle of each side. With w = h = 12
        // the rectangle runs -6..5, so the openings are (-6, 0), (0, 5), (5, 0) and (0, -6).
        Vector3Int[] cells = { new Vector3Int(-w / 2, 0, 0), new Vector3Int(0, h / 2 - 1, 0), new Vector3Int(w / 2 - 1, 0, 0), new Vector3Int(0, -h / 2, 0) };
        // The second lambda parameter of Where is the index, so openings[dir] keeps the cell of
        // each open side in the same order as open and outward.
        walled(room, -w / 2, -h / 2, w / 2 - 1, h / 2 - 1, cells.Where((cell, dir) => openings[dir]).ToArray());
        room.tag = "Map";
    }

    public static GameObject filter(Transform parent, float x, float y, float w, float h, Type script)
    {
        // A black trigger box scaled to w by h at local (x, y). It is a trigger, so it does not
        // block movement; room and corridor both give it an Activator.
        GameObject filter = Art.at(Art.make("Filter", parent, typeof(SpriteRenderer), typeof(BoxCollider2D), script), x, y);
        filter.layer = 2;
        filter.transform.localScale = new Vector3(w, h, 1);
        filter.GetComponent<BoxCollider2D>().isTrigger = true;
        filter.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 1);
        return filter;
    }

    // 0 left, 1 up, 2 right, 3 down: the cell outside each opening, and the way out of it
    private static readonly int[,] outward = { { -1, 0 }, { 0, 1 }, { 1, 0 }, { 0, -1 } };

    private static GameObject room(string name, int w, int h, bool[] openings, GameObject explBarrel)
    {
        // The root carries RoomManager and, through roomTiles, the room's tilemap and collider.
        GameObject room = Art.prefab(name, typeof(RoomManager));
        roomTiles(room, w, h, openings);
        Art.set(room.GetComponent<RoomManager>(), "exitTile", exitTile);
        // A black Activator filter over the whole room, centred on the room's origin.
        filter(room.transform, 0, 0, w, h, typeof(Activator));
        GameObject ground = Art.make("BattleGround", room.transform, typeof(BoxCollider2D), typeof(BattleGround));
        ground.layer = 2;
        ground.transform.localScale = new Vector3(w, h, 1);
        ground.GetComponent<BoxCollider2D>().isTrigger = true;
        // The collider size is relative to the w by h scale, so the trigger covers (w - 3) by (h -
        // 3) units: a 12 by 12 room gets a 9 by 9 area, 1.5 units in from each edge.
        ground.GetComponent<BoxCollider2D>().size = new Vector2((w - 3f) / w, (h - 3f) / h);
        ground.GetComponent<BattleGround>().explBarrelPrefab = explBarrel;
        for (int dir = 0; dir < 4; dir++)
        {
            if (!openings[dir])
            {
                continue;
            }
            // The door is centred on the opening cell. For w = 12 on the left, ox = -1 gives doorX
            // = -6 + 0.5 = -5.5 and doorY = 0.5, the centre of cell (-6, 0); up gives (0.5, 5.5),
            // cell (0, 5). The value of -w / 2 is integer division, exact for even sizes.
            int ox = outward[dir, 0], oy = outward[dir, 1];
            float doorX = ox == 0 ? 0.5f : ox < 0 ? -w / 2 + 0.5f : w / 2 - 0.5f;
            float doorY = oy == 0 ? 0.5f : oy < 0 ? -h / 2 + 0.5f : h / 2 - 0.5f;
            // Doors start invisible, with their collider off.
            GameObject door = Art.at(Art.make("Door", room.transform, typeof(Door), typeof(SpriteRenderer), typeof(BoxCollider2D)), doorX, doorY);
            door.tag = "Door";
            door.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            door.GetComponent<BoxCollider2D>().enabled = false;

            // The corridor origin is the corner of the cell just beyond the opening: on the left
            // of a 12 wide room that is (-5.5 - 0.5 - 1, 0) = (-7, 0).
            GameObject corridor = Art.at(Art.make("Corridor", room.transform, typeof(Tilemap), typeof(TilemapCollider2D), typeof(Corridor)), doorX - 0.5f + ox, doorY - 0.5f + oy);
            corridor.tag = "Corridor";
            // The lookup returns dir itself, so startDir is the side the corridor leaves from.
            corridor.GetComponent<Corridor>().startDir = new[] { 0, 1, 2, 3 }[dir];
            // The corridor's filter sits two cells further out, at local (-1.5, 0.5) on the left,
            // which is (-8.5, 0.5) in the room.
            filter(corridor.transform, 0.5f + 2 * ox, 0.5f + 2 * oy, 1, 1, typeof(Activator));
            Art.make("Minimap", corridor.transform, typeof(Tilemap));
            Art.make("Unknown", corridor.transform, typeof(SpriteRenderer)).SetActive(false);
        }
        return room;
    }

    // left, up, right, down openings
    private static bool[] open(string dirs)
    {
        // The order matches outward and roomTiles. The letters may come in any order, so
        // open("LR") and open("RL") are the same.
        return new[] { dirs.Contains("L"), dirs.Contains("U"), dirs.Contains("R"), dirs.Contains("D") };
    }

    public static void rooms(GameObject grid, GameObject explBarrel)
    {
        RoomTemplates templates = Art.make("Rooms", null, typeof(RoomTemplates)).GetComponent<RoomTemplates>();
        templates.tag = "Rooms";
        templates.grid = grid;
        // Every room in a set opens on the side the set is named for, e.g. each left room includes
        // L, and the last of each set opens on all four sides. Every set shares the same explosive
        // barrel prefab.
        templates.starting = new[] { room("Start", 12, 12, open("LURD"), explBarrel) };
        templates.left = new[] { room("L-R", 16, 12, open("LR"), explBarrel), room("L-UD", 12, 14, open("LUD"), explBarrel), room("L", 12, 10, open("L"), explBarrel), room("L-URD", 14, 14, open("LURD"), explBarrel) };
        templates.right = new[] { room("R-L", 16, 12, open("RL"), explBarrel), room("R-UD", 12, 14, open("RUD"), explBarrel), room("R", 12, 10, open("R"), explBarrel), room("R-ULD", 14, 14, open("LURD"), explBarrel) };
        templates.up = new[] { room("U-D", 12, 16, open("UD"), explBarrel), room("U-LR", 14, 12, open("ULR"), explBarrel), room("U", 10, 12, open("U"), explBarrel), room("U-LRD", 14, 14, open("LURD"), explBarrel) };
        templates.down = new[] { room("D-U", 12, 16, open("DU"), explBarrel), room("D-LR", 14, 12, open("DLR"), explBarrel), room("D", 10, 12, open("D"), explBarrel), room("D-LRU", 14, 14, open("LURD"), explBarrel) };
        Art.set(templates, "wallTileL", wallL);
        Art.set(templates, "wallTileR", wallR);
        Art.set(templates, "wallTileU", wallU);
        Art.set(templates, "wallTileD", wallD);
        Art.set(templates, "wallTileUL", wallUL);
        Art.set(templates, "wallTileUR", wallUR);
        Art.set(templates, "wallTileDL", wallDL);
        Art.set(templates, "wallTileDR", wallDR);
        Art.set(templates, "floorTile", floorTile);
        Art.set(templates, "minimapTile", minimapTile);
    }

    // the dialogue box and its TextManager, for the tutorial and the miniboss floor
    public static void textManager(Transform canvas)
    {
        // The box starts hidden under the given canvas, and the TextManager at the scene root
        // holds a reference to it.
        GameObject textBox = Art.make("TextBox", canvas, typeof(Image));
        Art.text("Text", textBox.transform, "");
        textBox.SetActive(false);
        TextManager text = Art.make("TextManager", null, typeof(TextManager)).GetComponent<TextManager>();
        text.textBox = textBox;
        text.newTextTime = 2;
        text.letterSpeed = 40;
    }

    // what every game scene has: sound, bullets, pathfinding, cameras, the grid and the HUD, and the player
    public static GameObject common(Type controller, Type abilities, Type shooting, out GameObject grid)
    {
        // The order matters. tiles runs before anything that reads tile fields, and mainCamera
        // before cameras and player. hud runs before player because its out objects go to player.
        // The player must exist before the camera target, the minimap and WeaponUI can point at
        // it.
        tiles();
        MenuScenes.soundManager();
        bulletPool();
        Art.make("Pathfinding", null, typeof(Pathfinding));
        Camera cam = mainCamera();
        CameraTarget target = cameras(cam);
        grid = Art.make("Grid");
        GameObject canvas = hud(out GameObject weaponUI, out GameObject abilityIcons);
        GameObject hero = player(cam, weaponUI, abilityIcons, controller, abilities, shooting);
        weaponUI.AddComponent<WeaponUI>();
        target.player = hero.transform;
        // GameObject.Find only returns active objects; this object is active even though its
        // Camera component is disabled.
        GameObject.Find("MinimapCamera").GetComponent<Minimap>().player = hero.transform;
        return hero;
    }

    public static void build()
    {
        // grid comes back through common and goes to RoomTemplates; the returned hero is not
        // needed here.
        common(typeof(PlayerController), typeof(Abilities), typeof(Shooting), out GameObject grid);
        GameObject info = Art.make("LevelInfo", null, typeof(LevelInfo));
        info.tag = "LevelInfo";
        // values runs after common because it reads the tile fields that tiles sets there.
        values(info.GetComponent<LevelInfo>());
        // One explosive barrel prefab is made here and shared by every room.
        rooms(grid, explBarrel(typeof(ExplBarrel)));
    }
}
