// The two scenes and their prefabs, built in code where the Unity editor would read scene files.
// Art is a blank placeholder: a material, sprite or clip with a name and nothing else.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Engine.LoadScene looks each name up in its table and runs the builder after unloading the
    /// current scene. A scene load must name one of these two, since that table is indexed
    /// directly.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("MainGame", MainGame);
    }

    /// <summary>
    /// Engine.LoadScene runs this builder with Wake turned off, so no Awake fires while it builds.
    /// Every script first wakes after the builder returns, by which time Engine.Set has filled its
    /// fields, so within a builder the order of AddComponent and Set does not matter for Awake.
    /// </summary>
    public static void MainMenu()
    {
        // Camera.main (Engine.MainCamera) looks for an enabled Camera with this tag, so this
        // camera is the menu's main camera.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject startButton = new GameObject("StartButton");
        // The buttons are bare objects one unit above and one below the origin; the manager
        // receives only their transforms.
        startButton.transform.localPosition = new Vector3(0f, 1f, 0f);
        GameObject exitButton = new GameObject("ExitButton");
        exitButton.transform.localPosition = new Vector3(0f, -1f, 0f);
        // Each property name of the anonymous object must equal a serialized field of
        // MainMenuManager. Engine.Set throws ArgumentException on the first name it cannot find.
        Engine.Set(new GameObject("MainMenu").AddComponent<MainMenuManager>(), new { startGameButton = startButton.transform, exitButton = exitButton.transform });
    }

    public static void MainGame()
    {
        // The material carries nothing but its name, so only names tell rooms and items apart in a
        // dump or inspect.
        Material Mat(string name) => new Material { name = name };

        GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
        {
            GameObject go = new GameObject(name);
            // The parent is set before the position, so x, y and z are local to the parent. A
            // stall made at (2, -4, -2) under a room is placed relative to that room.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        BoxCollider Box(GameObject go, Vector3 size, bool trigger)
        {
            // In Engine, only trigger boxes produce trigger messages, and Engine.Raycast skips
            // them. The non-trigger boxes of enemies and the player are what rays can hit, and two
            // non-triggers never touch.
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        GameObject Effect(string name, bool sound)
        {
            // The effect is a one-second prefab that removes itself. Sound effects get an
            // AudioSource with a clip named after the effect; the others get a ParticleSystem.
            GameObject effect = new GameObject(name);
            if (sound)
            {
                effect.AddComponent<AudioSource>().clip = new AudioClip { name = name };
            }
            else
            {
                effect.AddComponent<ParticleSystem>();
            }
            Engine.Set(effect.AddComponent<DisappearOverTime>(), new { duration = 1f });
            // Marking the effect a prefab after Set keeps this template inert. Wake skips prefabs,
            // physics and dumps ignore them, and only clones made from it act.
            return Engine.Prefab(effect);
        }

        // The hitbox is turned 90° about x so that the box's y runs forward.
        GameObject Zone<T>(string name) where T : Attack
        {
            GameObject zone = new GameObject(name);
            zone.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.right);
            // m_hitBox points at a collider inside this object, so Engine.Instantiate redirects it
            // to the clone's own collider. Each spawned attack therefore checks its own box.
            Engine.Set(zone.AddComponent<T>(), new { m_hitBox = Box(zone, Vector3.one, true) });
            return Engine.Prefab(zone);
        }

        // World: a room spans -5..5 on x and z; characters stand at y = -4. North is +x, East -z.
        GameObject mainCamera = Make("Main Camera", null, 0f, 10f, 0f);
        // Tagged like the menu camera so Camera.main finds it; it hangs 10 units above the origin,
        // 14 above the characters at y = -4.
        mainCamera.tag = "MainCamera";
        mainCamera.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.right);
        mainCamera.AddComponent<Camera>();
        Light light = Make("Light", null, 0f, 10f, 0f).AddComponent<Light>();
        AudioSource music = Make("Music").AddComponent<AudioSource>();
        Renderer background1 = Make("Background1", null, 0f, -6f, 0f).AddComponent<Renderer>();
        Renderer background2 = Make("Background2", null, 0f, -7f, 0f).AddComponent<Renderer>();
        Renderer floor = Make("Floor", null, 0f, -4.5f, 0f).AddComponent<Renderer>();

        GameObject canvas = Make("Canvas");
        CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
        // Both canvases scale against the same 1920 by 1080 reference, and each adapter receives
        // its own scaler.
        scaler.referenceResolution = new Vector2(1920f, 1080f);
        Engine.Set(canvas.AddComponent<CanvasResolutionAdapter>(), new { scaler });
        Image foreground = Make("Foreground", canvas.transform).AddComponent<Image>();
        GameObject hud = Make("HUD", canvas.transform);
        Engine.Set(hud.AddComponent<HUDManager>(), new
        {
            skill1image = Make("Skill1", hud.transform).AddComponent<Image>(),
            skill2image = Make("Skill2", hud.transform).AddComponent<Image>(),
            skill3image = Make("Skill3", hud.transform).AddComponent<Image>(),
        });
        GameObject gold = Make("Gold", canvas.transform);
        Engine.Set(gold.AddComponent<GoldFeedback>(), new { m_goldCount = gold.AddComponent<Text>() });

        GameObject popUp = Make("PopUp");
        Canvas popUpCanvas = popUp.AddComponent<Canvas>();
        // The pop-up canvas starts disabled, so a dump shows it as "Canvas off" until something
        // enables it. Its text is a child of the pop-up object.
        popUpCanvas.enabled = false;
        CanvasScaler popUpScaler = popUp.AddComponent<CanvasScaler>();
        popUpScaler.referenceResolution = new Vector2(1920f, 1080f);
        Engine.Set(popUp.AddComponent<ReverseCanvasResolutionAdapter>(), new { scaler = popUpScaler });
        InteractionPopUp interactionPopUp = popUp.AddComponent<InteractionPopUp>();
        Engine.Set(interactionPopUp, new { interactionText = Make("PopUpText", popUp.transform).AddComponent<Text>(), interactionCanvas = popUpCanvas });

        GameObject deathScreenObject = Make("DeathScreen");
        CanvasGroup group = deathScreenObject.AddComponent<CanvasGroup>();
        // Alpha 0 and a disabled continue text hide the death screen at start. The curve rises
        // from 0 at time 0 to 1 at time 1, and this engine's AnimationCurve is linear between
        // keys, so time 0.5 gives 0.5.
        group.alpha = 0f;
        DeathScreen deathScreen = deathScreenObject.AddComponent<DeathScreen>();
        Text continueText = Make("ContinueText", deathScreenObject.transform).AddComponent<Text>();
        continueText.text = "Jump to continue";
        continueText.enabled = false;
        Engine.Set(deathScreen, new
        {
            m_group = group,
            m_interactionText = continueText,
            m_displayOpacityCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)),
            m_displayTime = 1f,
        });

        // Each exit is a trigger just outside its edge: the clamped player reaches it, the player
        // placed at ±4.5 does not.
        Transform rooms = Make("Rooms").transform;
        List<MapExit> exits = new List<MapExit>();
        // Worked case: ExitNorth sits at x = 5.5 with a box 0.6 deep in x, so it spans x 5.2 to
        // 5.8, z -5 to 5 and y -5 to -3, which covers characters at y = -4. East and West use the
        // transposed box, at z = -5.5 and 5.5.
        foreach ((string name, Direction direction, float x, float z) in new[] { ("ExitNorth", Direction.North, 5.5f, 0f), ("ExitSouth", Direction.South, -5.5f, 0f), ("ExitEast", Direction.East, 0f, -5.5f), ("ExitWest", Direction.West, 0f, 5.5f) })
        {
            GameObject exit = Make(name, null, x, -4f, z);
            Box(exit, x != 0f ? new Vector3(0.6f, 2f, 10f) : new Vector3(10f, 2f, 0.6f), true);
            MapExit mapExit = exit.AddComponent<MapExit>();
            // Each exit gets its own direction and its own renderer.
            Engine.Set(mapExit, new { exitDirection = direction, renderer = exit.AddComponent<Renderer>() });
            exits.Add(mapExit);
        }
        MapManager mapManager = Make("MapManager").AddComponent<MapManager>();
        // The four exits are root scene objects, outside every room prefab; Rooms is an empty
        // transform passed as m_mapParent.
        Engine.Set(mapManager, new { m_mapParent = rooms, m_exits = exits });

        // Rooms are prefabs, each with its MapDescriptor of the same name.
        MapDescriptor Map(GameObject room, Color lightColor)
        {
            // Call Map only after the room's contents exist. Engine.Prefab marks the room and the
            // children it has at that moment, and a child added later would not be marked. Asset
            // names derive from the room's name, so MeleeRoom yields MeleeRoomMusic,
            // MeleeRoomBackground and so on.
            string name = room.name;
            return new MapDescriptor
            {
                name = name,
                prefab = Engine.Prefab(room),
                mapClip = new AudioClip { name = name + "Music" },
                lightColor = lightColor,
                backgroundMaterial = Mat(name + "Background"),
                groundMaterial = Mat(name + "Ground"),
                exitGroundMaterial = Mat(name + "ExitGround"),
                foregroundImage = new Sprite { name = name + "Foreground" },
            };
        }

        // One particle prefab serves every enemy and the player as their damage effect.
        GameObject damageParticles = Effect("DamageParticles", false);

        T Enemy<T>(string name, GameObject room, float x, float z) where T : Enemy
        {
            // Each enemy is created under its room, so Map's Prefab call on that room also marks
            // the enemy and its children.
            GameObject go = Make(name, room.transform, x, -4f, z);
            go.tag = "Enemy";
            // This is a non-trigger unit box, so it pairs only with triggers, such as attack hit
            // boxes and exits, and rays can hit it.
            BoxCollider box = Box(go, Vector3.one, false);
            go.AddComponent<DeadBodyCleaner>();
            GameObject lifebar = Make("Lifebar", go.transform, 0f, 1f, 0f);
            Animator animator = Make("Model", go.transform).AddComponent<Animator>();
            T enemy = go.AddComponent<T>();
            // T must declare serialized fields with these four names, or Set throws; all three
            // enemy types are built through this.
            Engine.Set(enemy, new { m_collider = box, m_lifebar = lifebar, m_animator = animator, m_damageTakenParticlesPrefab = damageParticles });
            return enemy;
        }

        GameObject meleeRoom = new GameObject("MeleeRoom");
        // The melee attack template is a root prefab of its own, not inside MeleeRoom. The enemy
        // keeps a reference to its script component rather than to the object.
        GameObject meleeAttack = new GameObject("EnemyMeleeAttack");
        EnemyMeleeAttack meleeAttackScript = meleeAttack.AddComponent<EnemyMeleeAttack>();
        Engine.Set(meleeAttackScript, new { m_hitBox = Box(meleeAttack, Vector3.one, true) });
        Engine.Prefab(meleeAttack);
        // m_attackRange is an int: the 1.5 of the design holds as 1.
        Engine.Set(Enemy<MeleeEnemy>("Melee", meleeRoom, 3f, 3f), new
        {
            m_life = 3, m_money = 4, m_movementSpeed = 2, m_attackDamage = 1, m_attackRange = 1, m_attackCooldown = 2f,
            m_attackDuration = 0.5f, m_attackSize = 1f, m_attackStunDuration = 0.3f, m_enemyMeleeAttackPrefab = meleeAttackScript,
        });
        MapDescriptor melee = Map(meleeRoom, new Color(1f, 0.8f, 0.6f));

        GameObject rangedRoom = new GameObject("RangedRoom");
        Engine.Set(Enemy<RangedEnemy>("Ranged", rangedRoom, 3f, -3f), new
        {
            m_life = 2, m_money = 3, m_movementSpeed = 2, m_attackDamage = 1, m_attackRange = 6, m_fleeRange = 3f,
            m_attackCooldown = 2.5f, m_cannonBallSpeed = 5f, m_cannonBallMaxDuration = 3f,
        });
        MapDescriptor ranged = Map(rangedRoom, new Color(0.6f, 0.8f, 1f));

        GameObject bossRoom = new GameObject("BossRoom");
        // MmeBroadside takes the ranged enemy's fields plus m_orbitSize and m_patternDuration, and
        // Set throws if its type lacks any of them.
        Engine.Set(Enemy<MmeBroadside>("Broadside", bossRoom, 3f, 0f), new
        {
            m_life = 10, m_money = 20, m_movementSpeed = 1, m_attackDamage = 1, m_attackRange = 6, m_fleeRange = 3f,
            m_attackCooldown = 1f, m_cannonBallSpeed = 4f, m_cannonBallMaxDuration = 4f, m_orbitSize = 1f, m_patternDuration = 4f,
        });
        MapDescriptor boss = Map(bossRoom, new Color(1f, 0.4f, 0.4f));

        Item MakeItem(string name, int cost, string dialog, params Item.Bonus[] bonuses)
        {
            // The Item asset is built with an initializer. bonuses then goes through Set, which
            // assigns the params array as it is if the field is an Item.Bonus array, or copies it
            // into a new list if the field is a List.
            Item item = new Item { name = name, cost = cost, material = Mat(name), sprite = new Sprite { name = name }, shopDialog = dialog };
            Engine.Set(item, new { bonuses });
            return item;
        }

        GameObject shopRoom = new GameObject("ShopRoom");
        List<BuyItemTriggerArea> stalls = new List<BuyItemTriggerArea>();
        // There are two stalls at x = 2, toward North, at z = -2 and 2. Each gets its own trigger
        // box, buy sound and renderer.
        foreach ((string name, float z) in new[] { ("Stall1", -2f), ("Stall2", 2f) })
        {
            GameObject stall = Make(name, shopRoom.transform, 2f, -4f, z);
            Box(stall, Vector3.one, true);
            BuyItemTriggerArea area = stall.AddComponent<BuyItemTriggerArea>();
            AudioSource stallAudio = stall.AddComponent<AudioSource>();
            stallAudio.clip = new AudioClip { name = "BuySound" };
            Engine.Set(area, new { m_audio = stallAudio, m_renderer = stall.AddComponent<Renderer>() });
            stalls.Add(area);
        }
        // ShopRoom gets both stalls and a pool of three items. Each dialog repeats its item's cost
        // (3, 4 and 2 gold), so changing a price means changing both.
        Engine.Set(shopRoom.AddComponent<ShopRoom>(), new
        {
            itemTriggers = stalls,
            itemsPool = new List<Item>
            {
                MakeItem("Sharp Teeth", 3, "Sharp Teeth: +1 basic attack damage for 3 gold.",
                    new Item.Bonus { effect = Item.Effect.Skill1Damage, value = 1f }),
                MakeItem("Big Mouth", 4, "Big Mouth: a wider and longer special attack for 4 gold.",
                    new Item.Bonus { effect = Item.Effect.Skill2Width, value = 1f },
                    new Item.Bonus { effect = Item.Effect.Skill2Length, value = 1f }),
                MakeItem("Light Shoes", 2, "Light Shoes: faster steps and basic attacks for 2 gold.",
                    new Item.Bonus { effect = Item.Effect.MovementSpeed, value = 1f },
                    new Item.Bonus { effect = Item.Effect.Skill1Cooldown, value = -0.1f }),
            },
        });
        MapDescriptor shop = Map(shopRoom, new Color(1f, 1f, 0.7f));

        GameObject helperRoom = new GameObject("HelperRoom");
        GameObject giftObject = Make("GoldGift", helperRoom.transform, 2f, -4f, -2f);
        Box(giftObject, Vector3.one, true);
        PunctualHelperTriggerArea gift = giftObject.AddComponent<PunctualHelperTriggerArea>();
        GameObject blessingObject = Make("GoldBlessing", helperRoom.transform, 2f, -4f, 2f);
        Box(blessingObject, Vector3.one, true);
        DurableHelperTriggerArea blessing = blessingObject.AddComponent<DurableHelperTriggerArea>();
        // The two helpers point at each other through otherHelper. Both lie inside the helper room
        // prefab, so in a clone of the room the copies point at each other, not at the template.
        Engine.Set(gift, new { onTriggerDialog = "Gold Gift: take 5 gold now.", otherHelper = blessing, goldAmountGiven = 5 });
        Engine.Set(blessing, new { onTriggerDialog = "Gold Blessing: enemies drop more gold.", otherHelper = gift, furtherGoldObtainedIncreaseProportion = 0.5f });
        MapDescriptor helper = Map(helperRoom, new Color(0.7f, 1f, 0.7f));

        GameObject stairsRoom = new GameObject("StairsRoom");
        GameObject stairsObject = Make("Stairs", stairsRoom.transform, 2f, -4f, 0f);
        Box(stairsObject, Vector3.one, true);
        // The stairs effect is another Effect prefab, with particles only.
        Engine.Set(stairsObject.AddComponent<Stairs>(), new { particlesPrefab = Effect("StairsParticles", false) });
        MapDescriptor stairs = Map(stairsRoom, new Color(0.8f, 0.8f, 0.8f));

        // These four maps form the pool of the first generated level. The second level copies them
        // into a new list and adds the boss, so pool itself keeps four and the second pool holds
        // five.
        List<MapDescriptor> pool = new List<MapDescriptor> { melee, ranged, shop, helper };
        LevelGenerator levelGenerator = Make("LevelGenerator").AddComponent<LevelGenerator>();
        Engine.Set(levelGenerator, new
        {
            levelDescriptors = new List<LevelGenerator.LevelGenerationParametersDescriptor>
            {
                new LevelGenerator.LevelGenerationParametersDescriptor { roomsAmount = 4, mapPool = pool, stairsMap = stairs },
                new LevelGenerator.LevelGenerationParametersDescriptor { roomsAmount = 6, mapPool = new List<MapDescriptor>(pool) { boss }, stairsMap = stairs },
            },
        });

        GameObject heart = new GameObject("Heart");
        // The heart template is scaled to 0.3, which a dump prints after its position.
        // LifebarsManager receives this prefab and a 0.1 gap between hearts.
        heart.transform.localScale = Vector3.one * 0.3f;
        heart.AddComponent<Renderer>().material = Mat("Heart");
        LifebarsManager lifebarsManager = Make("LifebarsManager").AddComponent<LifebarsManager>();
        Engine.Set(lifebarsManager, new { heartPrefab = Engine.Prefab(heart), distanceBetweenTwoHeartsBorders = 0.1f });

        GameObject coin = new GameObject("Coin");
        coin.AddComponent<Coin>();
        // In this engine, clones of the coin fall. The Rigidbody has gravity on by default and
        // nothing stops it, so each frame adds -0.1962 to velocity.y. The prefab itself does not
        // move, since physics skips prefabs.
        coin.AddComponent<Rigidbody>();
        Box(coin, Vector3.one * 0.5f, true);
        // Prefab returns the object, so GetComponent picks the Coin script, which is what the
        // factory's field holds.
        Engine.Set(Make("CoinFactory").AddComponent<CoinFactory>(), new { m_coinPrefab = Engine.Prefab(coin).GetComponent<Coin>() });

        GameObject ball = new GameObject("CannonBall");
        // Unlike the coin, the cannon ball has no Rigidbody, so the engine's gravity never acts on
        // it.
        ball.AddComponent<CannonBall>();
        Box(ball, Vector3.one * 0.5f, true);
        Engine.Set(Make("CannonBallFactory").AddComponent<CannonBallFactory>(), new { m_cannonBallPrefab = Engine.Prefab(ball).GetComponent<CannonBall>() });

        GameObject playerObject = Make("Player", null, 0f, -4f, 0f);
        playerObject.tag = "Player";
        // The player's box is a non-trigger unit cube spanning y -4.5 to -3.5, so it meets trigger
        // boxes at y = -4: exits, stalls, helpers and the stairs.
        Box(playerObject, Vector3.one, false);
        Animator playerAnimator = Make("Model", playerObject.transform).AddComponent<Animator>();
        Player player = playerObject.AddComponent<Player>();
        // Zone returns the prefab object, so GetComponent yields its attack script. The player
        // holds prefabs of both zone attacks and of three effects, and shares the damage particles
        // with the enemies.
        Engine.Set(player, new
        {
            m_gold = 10,
            movementSpeed = 4f,
            m_zoneAttackPrefab = Zone<ZoneAttack>("ZoneAttack").GetComponent<ZoneAttack>(),
            m_finisherAttackPrefab = Zone<FinisherAttack>("FinisherAttack").GetComponent<FinisherAttack>(),
            m_animator = playerAnimator,
            m_spitParticlesPrefab = Effect("Spit", false),
            m_damageTakenAudioPrefab = Effect("DamageSound", true),
            m_damageTakenParticlesPrefab = damageParticles,
            m_coinGainedAudioPrefabs = new List<GameObject> { Effect("CoinSound", true) },
            basicAttackDamage = 1, basicAttackWidth = 1, basicAttackLength = 2, basicAttackDuration = 0.1f,
            basicAttackStunDuration = 0.5f, basicAttackCooldown = 0.5f,
            specialAttackDamage = 2, specialAttackWidth = 2, specialAttackLength = 3, specialAttackDuration = 0.1f,
            specialAttackStunDuration = 1f, specialAttackCooldown = 3f,
            ultimateAttackDamage = 99, ultimateAttackWidth = 3, ultimateAttackLength = 3, ultimateAttackDuration = 0.1f,
            ultimateAttackStunDuration = 1f, ultimateAttackCooldown = 3, ultimateAttackHealthThreshold = 3, ultimateAttackGoldRatio = 2f,
        });

        LevelDescriptor.MapData Data(MapDescriptor map, params (Direction, int)[] links)
        {
            // Each link is a direction and a map id. In level1 below, the ids match positions in
            // the maps list, and every link has its reverse: map 0 North leads to 1, and map 1
            // South leads back to 0.
            LevelDescriptor.MapData data = new LevelDescriptor.MapData { map = map, exits = new List<LevelDescriptor.ExitToMap>() };
            foreach ((Direction direction, int id) in links)
            {
                data.exits.Add(new LevelDescriptor.ExitToMap { exitDirection = direction, mapId = id });
            }
            return data;
        }

        // nextLevel is empty, so the generator takes over after its stairs.
        LevelDescriptor level1 = new LevelDescriptor { name = "Level1" };
        // Starting from melee at 0, North leads to ranged, then the boss, then the stairs; East
        // leads to the shop and West to the helper room.
        Engine.Set(level1, new
        {
            maps = new List<LevelDescriptor.MapData>
            {
                Data(melee, (Direction.North, 1), (Direction.East, 2), (Direction.West, 3)),
                Data(ranged, (Direction.South, 0), (Direction.North, 4)),
                Data(shop, (Direction.West, 0)),
                Data(helper, (Direction.East, 0)),
                Data(boss, (Direction.South, 1), (Direction.North, 5)),
                Data(stairs, (Direction.South, 4)),
            },
        });

        // The shorthand members take their names from the locals (player, mapManager,
        // interactionPopUp and the rest). Renaming one of those locals changes the field Set looks
        // for and makes it throw; audio and lighting are named explicitly.
        Engine.Set(Make("GameManager").AddComponent<GameManager>(), new
        {
            player, mapManager, startingLevel = level1, interactionPopUp, lifebarsManager, levelGenerator,
            audio = music, lighting = light, background1, background2, floor, foreground, deathScreen,
        });
    }
}
