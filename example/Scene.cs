// The example host: builds in code what Unity would load from the game's scene, with the prefabs
// (blank placeholder art) registered for Resources under the names the data uses.
using System.Collections.Generic;
using GooglePlayGames;
using TMPro;
using Tordalor;
using Tordalor.Audio;
using Tordalor.Levels;
using Tordalor.Localization;
using Tordalor.PipeItems;
using Tordalor.Pipes;
using Tordalor.Save;
using Tordalor.Services;
using Tordalor.Tordalor.Avatars;
using Tordalor.Tordalor.Services;
using Tordalor.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Avatar = Tordalor.Avatar;

namespace Example
{
    /// <summary>
    /// Settings read by Build; a null or false member leaves that part at its default, and only a
    /// non-null CloudFolder turns on GameWorld's cloud save.
    /// </summary>
    public class SceneOptions
    {
        public string ResourcesFolder;
        public string PrefsFile;
        public string CloudFolder;
        /// <summary>
        /// When null, Build does not seed the random generator.
        /// </summary>
        public int? Seed;
        public bool NoAds;
    }

    public class Scene
    {
        public const float PIPE_RADIUS = 1f;
        public const float BALL_RADIUS = 0.2f;
        // Distance from the tube's axis to the ball's centre (and to coins, power-ups, obstacle parts).
        public const float ROLL_RADIUS = PIPE_RADIUS - BALL_RADIUS;

        // The scene's root objects in creation order (the order scripts run in).
        public readonly List<GameObject> Roots = new List<GameObject>();
        /// <summary>
        /// Both are set while Build runs, by BuildGame and BuildPlayer, and are left for the
        /// caller.
        /// </summary>
        public GameWorld GameWorld;
        public Player Player;

        /// <summary>
        /// Kept for BuildGame, which reads CloudFolder from it.
        /// </summary>
        private readonly SceneOptions vOptions;
        /// <summary>
        /// The six roots made by NewRoot in Build; the builders attach components and children to
        /// them.
        /// </summary>
        private GameObject vServices, vGame, vWorld, vPlayer, vShowcase, vCanvas;
        /// <summary>
        /// The shared dialogs and the options layout are created early in BuildUi because
        /// BuildServices reads vGotIt, and BuildHud and BuildGame read vConfirmation and
        /// vOptionsLayout.
        /// </summary>
        private GotItLayout vGotIt;
        private ConfirmationLayout vConfirmation;
        private OptionsLayout vOptionsLayout;
        /// <summary>
        /// Set in BuildPrefabs before the level cell prefab calls Stars, which sets it on every
        /// stars row.
        /// </summary>
        private Star vStarPrefab;

        private Scene(SceneOptions parOptions)
        {
            vOptions = parOptions;
        }

        // Resets the engine stand-in, applies the options, builds every object inactive, sets the
        // serialized fields, then activates the roots in order (ServiceProvider awakes first).
        public static Scene Build(SceneOptions parOptions)
        {
            EngineHost.Reset();
            // Without --resources, resources come from a Resources folder under the program's base
            // directory.
            EngineHost.SetResourcesFolder(parOptions.ResourcesFolder ?? System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources"));
            if (parOptions.PrefsFile != null)
            {
                EngineHost.SetPrefsFile(parOptions.PrefsFile);
            }
            if (parOptions.Seed.HasValue)
            {
                EngineHost.SeedRandom(parOptions.Seed.Value);
            }
            // Passed even when null.
            PlayGamesPlatform.SetCloudFolder(parOptions.CloudFolder);
            Advertisement.SetNeverReady(parOptions.NoAds);

            Scene locScene = new Scene(parOptions);
            // Every root exists before any builder runs because builders reach across roots:
            // BuildMenu adds the AvatarShowcase to vShowcase, and BuildLevelSelection and
            // BuildGame put objects under vWorld.
            locScene.vServices = locScene.NewRoot("Services");
            locScene.vGame = locScene.NewRoot("Game");
            locScene.vWorld = locScene.NewRoot("World");
            locScene.vPlayer = locScene.NewRoot("Player");
            locScene.vShowcase = locScene.NewRoot("AvatarShowcase");
            locScene.vCanvas = locScene.NewRoot("Canvas");
            // The order matters: prefabs first because stars and cells use them, UI before
            // services because the notification service takes vGotIt, player before game because
            // GameWorld.player is the Player, and game last because it reads the UI entries and
            // the showcase.
            locScene.BuildPrefabs();
            locScene.BuildUi();
            locScene.BuildServices();
            locScene.BuildPlayer();
            locScene.BuildGame();
            foreach (GameObject locRoot in locScene.Roots)
            {
                Wiring.FillAll(locRoot);
            }
            foreach (GameObject locRoot in locScene.Roots)
            {
                locRoot.SetActive(true);
            }
            return locScene;
        }

        #region Helpers
        /// <summary>
        /// A root starts inactive so that nothing built under it is switched on until Build
        /// activates all roots at the end.
        /// </summary>
        private GameObject NewRoot(string parName)
        {
            GameObject locRoot = new GameObject(parName);
            locRoot.SetActive(false);
            Roots.Add(locRoot);
            return locRoot;
        }

        /// <summary>
        /// SetParent with false keeps the local position, rotation and scale instead of the world
        /// ones; with parIsActive false the node starts hidden, as the dialogs and optional panels
        /// do.
        /// </summary>
        private static GameObject Node(string parName, Transform parParent, bool parIsActive = true)
        {
            GameObject locNode = new GameObject(parName);
            locNode.transform.SetParent(parParent, false);
            locNode.SetActive(parIsActive);
            return locNode;
        }

        private static T Add<T>(string parName, Transform parParent, bool parIsActive = true) where T : Component
        {
            return Node(parName, parParent, parIsActive).AddComponent<T>();
        }

        // A child of parParent (default: the owner) set as the owner's field.
        private static T Ref<T>(Component parOwner, string parField, string parName, Transform parParent = null, bool parIsActive = true) where T : Component
        {
            T locComponent = Add<T>(parName, parParent ?? parOwner.transform, parIsActive);
            // Sets the owner's field of that name to the new component: Ref<Button>(parHud,
            // "pauseButton", ...) fills the HUD's pauseButton.
            Wiring.Set(parOwner, parField, locComponent);
            return locComponent;
        }

        // A button with its localized label.
        private static Button Labeled(Component parOwner, string parField, string parName, Transform parParent, string parKey)
        {
            Button locButton = Ref<Button>(parOwner, parField, parName, parParent);
            // The label child takes the button's name with "Button" replaced: ResumeButton gets a
            // ResumeLabel child.
            Label(locButton.transform, parName.Replace("Button", "Label"), parKey);
            return locButton;
        }

        private static TextMeshProUGUI Text(Component parOwner, string parField, string parName, Transform parParent = null)
        {
            return Ref<TextMeshProUGUI>(parOwner, parField, parName, parParent);
        }

        // A fixed label, localized by the key.
        private static void Label(Transform parParent, string parName, string parKey)
        {
            GameObject locNode = Node(parName, parParent);
            // The text is left empty here and only the localization keyword is set, so Show prints
            // nothing for it while the text is empty.
            locNode.AddComponent<TextMeshProUGUI>();
            Wiring.Set(locNode.AddComponent<TextLocalizationComponent>(), "keyword", parKey);
        }

        // What an icon shows, as a text (not a localized label).
        private static void Icon(Transform parParent, string parName, string parText)
        {
            // A fixed text that Show prints as it stands, such as `PickedIcon: picked`.
            Add<TextMeshProUGUI>(parName, parParent).text = parText;
        }

        /// <summary>
        /// A registered asset can be loaded from Resources by parName; an unregistered one only
        /// reaches the scene through the fields it is set on.
        /// </summary>
        private static T Asset<T>(string parName, bool parIsRegistered = true) where T : Object, new()
        {
            T locAsset = new T();
            locAsset.name = parName;
            if (parIsRegistered)
            {
                EngineHost.RegisterResource(parName, locAsset);
            }
            return locAsset;
        }

        private static AudioClip Clip(string parName, float parLength)
        {
            // One channel at 1000 samples per second, not streamed, so seconds times 1000 is the
            // sample count: 0.5 seconds gives 500 samples. The cast truncates any fraction.
            return AudioClip.Create(parName, (int)(parLength * 1000), 1, 1000, false);
        }

        private static T Prefab<T>(string parName) where T : Component
        {
            // Registers the prefab's game object, so Resources finds it under parName.
            T locPrefab = EngineHost.CreatePrefab(parName).AddComponent<T>();
            EngineHost.RegisterResource(parName, locPrefab.gameObject);
            return locPrefab;
        }

        private static TordalorSphereCollider Collider(string parName, Transform parParent, Vector3 parPosition, float parRadius)
        {
            TordalorSphereCollider locCollider = Add<TordalorSphereCollider>(parName, parParent);
            locCollider.transform.localPosition = parPosition;
            Wiring.Set(locCollider, "radius", parRadius);
            return locCollider;
        }

        // A point on the tube at a ring angle, as the items and the ball place themselves.
        private static Vector3 OnRing(float parAngle)
        {
            // Rotates the point directly below the axis, (0, -0.8, 0), about x by the angle: 0
            // keeps it at the bottom, and 180 moves it to (0, 0.8, 0) at the top.
            return Quaternion.Euler(parAngle, 0f, 0f) * new Vector3(0f, -ROLL_RADIUS, 0f);
        }
        #endregion

        #region Prefabs
        /// <summary>
        /// Prefabs kept so that later builders can set them on fields of the game, the pipe system,
        /// the obstacles manager, the level selection and the stars rows.
        /// </summary>
        private Pipe vPipePrefab;
        private TunnelEnd vTunnelEndPrefab;
        private Coin vCoinPrefab;
        private PowerUp vPowerUpPrefab;
        private ObstacleDoughnut vDoughnutPrefab;
        private LevelSelectionCellLayout vLevelCellPrefab;
        private AvatarSelectionCellLayout vSkinCellPrefab;

        private void BuildPrefabs()
        {
            // Registered, so these materials and sprites can be loaded from Resources under these
            // names.
            foreach (string locName in new[] { "PipeMaterial1", "PipeMaterial2", "PipeUiMaterial1", "PipeUiMaterial2", "AvatarMaterial", "AvatarMaterialEmber", "AvatarMaterialNebula" })
            {
                Asset<Material>(locName);
            }
            foreach (string locName in new[] { "AvatarSprite", "AvatarSpriteEmber", "AvatarSpriteNebula" })
            {
                Asset<Sprite>(locName);
            }

            // The pipe prefab is not registered as a resource; it reaches the game through
            // PipeSystem's pipePrefab field.
            vPipePrefab = EngineHost.CreatePrefab("Pipe").AddComponent<Pipe>();
            Wiring.Set(vPipePrefab, "pipeRadius", PIPE_RADIUS);
            Wiring.Set(vPipePrefab, "pipeSegmentCount", 12);
            Wiring.Set(vPipePrefab, "meshRenderer", vPipePrefab.GetComponent<MeshRenderer>());

            // Obstacles: parts on the ring at the given angles; the ball passes at the passages.
            Obstacle("ObstacleBar", new float[] { 0f, 180f }, 0.25f, new float[] { 90f, 270f });
            // Seven parts, 30° apart, cover the half from 0 to 180, leaving the single passage at
            // 270 on the far side.
            Obstacle("ObstacleHalfRing", new float[] { 0f, 30f, 60f, 90f, 120f, 150f, 180f }, 0.25f, new float[] { 270f });
            // Four parts at right angles, with the passages between them on the diagonals.
            Obstacle("ObstacleCross", new float[] { 0f, 90f, 180f, 270f }, 0.2f, new float[] { 45f, 135f, 225f, 315f });

            vDoughnutPrefab = Prefab<ObstacleDoughnut>("ObstacleDoughnut");
            Ref<MeshRenderer>(vDoughnutPrefab, "meshRenderer", "Mesh");
            // The Ice child starts inactive and is the only entry in the doughnut's freezeObjects
            // list.
            Wiring.SetList(vDoughnutPrefab, "freezeObjects", Add<Transform>("Ice", vDoughnutPrefab.transform, false));

            vTunnelEndPrefab = Prefab<TunnelEnd>("TunnelEnd");
            Transform locRotater = Ref<Transform>(vTunnelEndPrefab, "rotater", "Rotater");
            // A collider with the pipe's full radius at the rotater's centre spans the whole cross
            // section of the tube.
            Collider("FinishLine", locRotater, Vector3.zero, PIPE_RADIUS);

            vCoinPrefab = Prefab<Coin>("Coin");
            Transform locShape = Item(vCoinPrefab, "coinShapeTransform");
            // The tagged shape is also the one that carries the item's sphere collider.
            locShape.tag = "Coin";
            Ref<MeshRenderer>(vCoinPrefab, "meshRenderer", "Mesh", locShape);
            // Neither coin material is registered; each reaches the coin only through its field.
            Wiring.Set(vCoinPrefab, "defaultMaterial", Asset<Material>("CoinMaterial", false));
            Wiring.Set(vCoinPrefab, "magnetizedMaterial", Asset<Material>("CoinMagnetizedMaterial", false));

            vPowerUpPrefab = Prefab<PowerUp>("PowerUp");
            Item(vPowerUpPrefab, "cubeShape");

            // The avatar prefab is registered under "Avatar" and is not set on any field here.
            Avatar locAvatar = Prefab<Avatar>("Avatar");
            Ref<MeshRenderer>(locAvatar, "meshRenderer", "Mesh");
            Ref<Animator>(locAvatar, "deathAnimator", "DeathAnimator");

            // Not registered; the star prefab reaches the game through the starPrefab fields that
            // Stars sets.
            vStarPrefab = EngineHost.CreatePrefab("Star").AddComponent<Star>();
            BuildStar(vStarPrefab);

            // The level cell carries its RectTransform, Button and Image on its root; NameCells
            // renames each instance to `Level` plus its number text.
            vLevelCellPrefab = EngineHost.CreatePrefab("LevelCell").AddComponent<LevelSelectionCellLayout>();
            vLevelCellPrefab.gameObject.AddComponent<RectTransform>();
            Wiring.Set(vLevelCellPrefab, "button", vLevelCellPrefab.gameObject.AddComponent<Button>());
            Wiring.Set(vLevelCellPrefab, "backgroundImage", vLevelCellPrefab.gameObject.AddComponent<Image>());
            Text(vLevelCellPrefab, "levelNumberText", "LevelNumber");
            Stars(vLevelCellPrefab, "starsDisplayComponent", "Stars", vLevelCellPrefab.transform);
            Label(Ref<RectTransform>(vLevelCellPrefab, "lockedPanel", "Locked"), "LockedText", "MENU_LOCKED");
            Label(Ref<RectTransform>(vLevelCellPrefab, "perfectPanel", "Perfect"), "PerfectText", "MENU_PERFECT");
            Wiring.Set(vLevelCellPrefab, "unlockedTextColor", Color.white);
            Wiring.Set(vLevelCellPrefab, "lockedTextColor", Color.gray);
            Wiring.Set(vLevelCellPrefab, "perfectTextColor", Color.yellow);
            Wiring.Set(vLevelCellPrefab, "unlockedBackgroundColor", Color.blue);
            Wiring.Set(vLevelCellPrefab, "lockedBackgroundColor", Color.black);

            // Built like the level cell but without stars; NameCells names each instance `Skin`
            // plus its skin's name once a skin is set.
            vSkinCellPrefab = EngineHost.CreatePrefab("SkinCell").AddComponent<AvatarSelectionCellLayout>();
            vSkinCellPrefab.gameObject.AddComponent<RectTransform>();
            Wiring.Set(vSkinCellPrefab, "button", vSkinCellPrefab.gameObject.AddComponent<Button>());
            Wiring.Set(vSkinCellPrefab, "backgroundImage", vSkinCellPrefab.gameObject.AddComponent<Image>());
            Text(vSkinCellPrefab, "nameText", "SkinName");
            Label(Ref<RectTransform>(vSkinCellPrefab, "lockedPanel", "Locked"), "LockedText", "MENU_LOCKED");
            Icon(Ref<RectTransform>(vSkinCellPrefab, "pickedIcon", "Picked"), "PickedIcon", "picked");
            Label(Ref<RectTransform>(vSkinCellPrefab, "newlyUnlockedPanel", "NewlyUnlocked"), "NewText", "MENU_NEW");
            Wiring.Set(vSkinCellPrefab, "unlockedTextColor", Color.white);
            Wiring.Set(vSkinCellPrefab, "lockedTextColor", Color.gray);

            // The prefabs get their own FillAll pass here, separate from the pass over the roots
            // in Build.
            foreach (Component locPrefab in new Component[] { vPipePrefab, vDoughnutPrefab, vTunnelEndPrefab, vCoinPrefab, vPowerUpPrefab, locAvatar, vStarPrefab, vLevelCellPrefab, vSkinCellPrefab })
            {
                Wiring.FillAll(locPrefab.gameObject);
            }
        }

        /// <summary>
        /// Registers an obstacle prefab with one sphere-collider part per angle, placed on the ring
        /// with a mesh renderer each, and its passage angles as a list. ObstacleBar gets Part0 and
        /// Part180 of radius 0.25 and passages at 90 and 270.
        /// </summary>
        private void Obstacle(string parName, float[] parPartAngles, float parPartRadius, float[] parPassages)
        {
            PipeObstacle locObstacle = Prefab<PipeObstacle>(parName);
            Wiring.Set(locObstacle, "passageAngles", new List<float>(parPassages));
            List<MeshRenderer> locRenderers = new List<MeshRenderer>();
            foreach (float locAngle in parPartAngles)
            {
                // Names use the angle cut to an integer, as in Part90.
                TordalorSphereCollider locPart = Collider("Part" + (int)locAngle, locObstacle.transform, OnRing(locAngle), parPartRadius);
                locRenderers.Add(locPart.gameObject.AddComponent<MeshRenderer>());
            }
            // One renderer per part, in the order of the part angles.
            Wiring.Set(locObstacle, "meshRenderers", locRenderers);
        }

        // A pipe item: its rotater, then the shape on the ring with the item's sphere collider.
        private static Transform Item(PipeItem parItem, string parShapeField)
        {
            Transform locRotater = Ref<Transform>(parItem, "rotater", "Rotater");
            Transform locOnRing = Add<Transform>("OnRing", locRotater);
            // Puts the shape ROLL_RADIUS below the rotater's axis, on the line where the ball
            // rolls.
            locOnRing.localPosition = OnRing(0f);
            Transform locShape = Ref<Transform>(parItem, parShapeField, "Shape", locOnRing);
            // The item's collider has the ball's radius, 0.2.
            Wiring.Set(locShape.gameObject.AddComponent<TordalorSphereCollider>(), "radius", BALL_RADIUS);
            return locShape;
        }

        private static void BuildStar(Star parStar)
        {
            // Filled starts hidden and holds a `*` icon while Empty stays active, so Show prints
            // `Star: *` only for stars whose Filled node is switched on.
            Transform locFilled = Ref<Transform>(parStar, "filledTransform", "Filled", null, false);
            Icon(locFilled, "Star", "*");
            Ref<Transform>(parStar, "emptyTransform", "Empty");
        }

        // A stars row with three stars.
        private StarsDisplayComponent Stars(Component parOwner, string parField, string parName, Transform parParent)
        {
            // The row gets both the star prefab field and STARS_COUNT_PER_LEVEL prebuilt children
            // named Star1, Star2 and so on, each built by BuildStar like the prefab.
            StarsDisplayComponent locStars = Ref<StarsDisplayComponent>(parOwner, parField, parName, parParent);
            Wiring.Set(locStars, "starPrefab", vStarPrefab);
            for (int i = 0; i < GameWorld.STARS_COUNT_PER_LEVEL; i++)
            {
                BuildStar(Add<Star>("Star" + (i + 1), locStars.transform));
            }
            return locStars;
        }
        #endregion

        #region Services
        private void BuildServices()
        {
            // Every service is a child of Services that is set on the ServiceProvider field of the
            // same role.
            ServiceProvider locProvider = vServices.AddComponent<ServiceProvider>();
            Transform locParent = vServices.transform;
            Ref<ObjectPoolingServiceImpl>(locProvider, "objectPoolingService", "ObjectPool");

            AudioServiceImpl locAudio = Ref<AudioServiceImpl>(locProvider, "audioService", "Audio");
            AudioMixer locMixer = Asset<AudioMixer>("Mixer", false);
            foreach (string locChannel in new[] { "musicChannel", "sfxChannel" })
            {
                // Builds a Music and an Sfx child, each with a mixer group of the same name on one
                // shared mixer; Music gets 2 layers and Sfx gets 6.
                SoundChannel locSoundChannel = Ref<SoundChannel>(locAudio, locChannel, locChannel == "musicChannel" ? "Music" : "Sfx");
                AudioMixerGroup locGroup = Asset<AudioMixerGroup>(locSoundChannel.name, false);
                locGroup.audioMixer = locMixer;
                Wiring.Set(locSoundChannel, "audioMixerGroup", locGroup);
                Wiring.Set(locSoundChannel, "layerCount", locChannel == "musicChannel" ? 2 : 6);
            }
            Wiring.Set(locAudio, "outgameMusic", Clip("MenuMusic", 60f));
            Wiring.SetList(locAudio, "ingameMusics", Clip("GameMusic1", 45f), Clip("GameMusic2", 50f));
            Wiring.Set(locAudio, "outgameMusicCrossfadeLength", 1f);
            Wiring.Set(locAudio, "ingameMusicCrossfadeLength", 1f);
            Wiring.Set(locAudio, "explosionSound", Clip("Explosion", 1f));
            Wiring.Set(locAudio, "powerUpEndSound", Clip("PowerUpEnd", 0.5f));
            Wiring.SetList(locAudio, "coinCollectSounds", Clip("Coin1", 0.2f), Clip("Coin2", 0.2f));
            Wiring.SetList(locAudio, "coinCollectBonusSounds", Clip("CoinBonus", 0.4f));
            List<object> locPowerUpSounds = new List<object>();
            // One entry per PowerUpType value, given as alternating field names and values; its
            // clip is named PowerUp plus the value's name, as in PowerUpSHIELD.
            foreach (PowerUpType locType in System.Enum.GetValues(typeof(PowerUpType)))
            {
                locPowerUpSounds.Add(new object[] { "powerUpType", locType, "sound", Clip("PowerUp" + locType, 0.5f) });
            }
            Wiring.SetList(locAudio, "powerUpCollectSounds", locPowerUpSounds.ToArray());
            Wiring.SetList(locAudio, "obstaclePassedSounds", Clip("ObstaclePassed", 0.3f));

            Ref<AvatarSkinServiceImpl>(locProvider, "avatarSkinService", "AvatarSkins");
            Ref<PowerUpsServiceImpl>(locProvider, "powerUpsService", "PowerUps");
            // Takes the GotIt dialog that BuildUi made, which is why BuildUi runs first.
            Wiring.Set(Ref<NotificationServiceImpl>(locProvider, "notificationService", "Notifications"), "gotItLayout", vGotIt);
            LifeServiceImpl locLives = Ref<LifeServiceImpl>(locProvider, "lifeService", "Lives");
            // Life counts and recharge minutes, with separate values in the fields ending in
            // Infinite.
            Wiring.Set(locLives, "maxLivesCount", 5);
            Wiring.Set(locLives, "maxLivesCountInfinite", 3);
            Wiring.Set(locLives, "lifeChargeDurationInMinutes", 20);
            Wiring.Set(locLives, "lifeChargeDurationInMinutesInfinite", 30);
            Ref<EconomyServiceImpl>(locProvider, "economyService", "Economy");
        }
        #endregion

        #region Player and game
        private void BuildPlayer()
        {
            Player = vPlayer.AddComponent<Player>();
            Wiring.Set(Player, "rotationVelocity", 25f);
            Wiring.Set(Player, "defaultTouchSensibility", 0.5f);
            Wiring.Set(Player, "mobileTouchSensibilityScaling", 1f);
            Wiring.Set(Player, "maxSidewayRotationAngle", 30f);
            Wiring.Set(Player, "remainingPipesCountBeforeFadeOut", 2);
            // The chain is Player, AvatarRotater, Jump, then Ball, which carries the effects and
            // the collider.
            Transform locAvatarRotater = Ref<Transform>(Player, "avatarRotater", "AvatarRotater");
            JumpController locJump = Ref<JumpController>(Player, "jumpController", "Jump", locAvatarRotater);
            // Jump sits ROLL_RADIUS below the rotater's axis, so a ball of BALL_RADIUS there
            // reaches the wall: 0.8 + 0.2 = 1 = PIPE_RADIUS.
            locJump.transform.localPosition = new Vector3(0f, -ROLL_RADIUS, 0f);

            AvatarEffects locEffects = Ref<AvatarEffects>(Player, "avatarEffects", "Ball", locJump.transform);
            Wiring.Set(locEffects, "sidewayRotationLerpStep", 10f);
            Wiring.Set(locEffects, "powerUpSphereFixedMaterial", Asset<Material>("PowerUpSphereMaterial", false));
            // One colour per listed power-up type, in the same name and value form: cyan for
            // SHIELD, yellow for INVINCIBILITY.
            Wiring.SetList(locEffects, "powerUpSphereColors",
                new object[] { "powerUpType", PowerUpType.SHIELD, "color", new Color(0f, 1f, 1f, 1f) },
                new object[] { "powerUpType", PowerUpType.INVINCIBILITY, "color", Color.yellow });
            // The power-up sphere, its lost effect and the coin magnet all start hidden.
            Ref<MeshRenderer>(locEffects, "powerUpSphere", "PowerUpSphere", null, false);
            Ref<Transform>(locEffects, "powerUpSphereLost", "PowerUpSphereLost", null, false);
            Wiring.Set(Ref<AvatarCoinMagnet>(locEffects, "coinMagnet", "CoinMagnet", null, false), "radius", 1.5f);
            // Wiring.Set returns the object it is given, so the collider gets both its player and
            // its radius, equal to the ball's, in one line.
            Wiring.Set(Wiring.Set(locEffects.gameObject.AddComponent<AvatarCollider>(), "player", Player), "radius", BALL_RADIUS);

            Transform locCamera = Ref<Transform>(Player, "cameraRotater", "CameraRotater");
            // The end-game rotater is nested under the camera rotater.
            Ref<Transform>(Player, "cameraEndGameRotater", "CameraEndGameRotater", locCamera);
            PowerUpActiveEffect locActiveEffect = Ref<PowerUpActiveEffect>(Player, "powerUpActiveEffect", "PowerUpActiveEffect");
            Wiring.Set(locActiveEffect, "explosionEndDuration", 0.5f);
        }

        private void BuildGame()
        {
            GameWorld = vGame.AddComponent<GameWorld>();
            // player is a public field set directly; every other field is set by name through
            // Wiring.
            GameWorld.player = Player;
            LevelPicker locPicker = vGame.AddComponent<LevelPicker>();
            SaveManager locSaveManager = vGame.AddComponent<SaveManager>();
            Wiring.Set(locSaveManager, "cloudSaveManager", vGame.AddComponent<CloudSaveManager>());
            Wiring.Set(GameWorld, "levelPicker", locPicker);
            Wiring.Set(GameWorld, "saveManager", locSaveManager);
            Wiring.Set(GameWorld, "world", vWorld.transform);
            // StarsCoinsCount is not one of the assets registered in this file.
            Wiring.Set(GameWorld, "starsCoinsCount", Resources.Load<StarsCoinsCount>("StarsCoinsCount"));
            Wiring.Set(GameWorld, "coinPrefab", vCoinPrefab);
            Wiring.Set(GameWorld, "powerUpPrefab", vPowerUpPrefab);
            Wiring.Set(GameWorld, "isUsingCurvedCoins", false);
            // Cloud save is on only when a cloud folder was given.
            Wiring.Set(GameWorld, "doesEnableCloudSave", vOptions.CloudFolder != null);

            // PipeSystem goes under the World root, not Game, and the obstacles manager shares its
            // object.
            PipeSystem locPipeSystem = Ref<PipeSystem>(GameWorld, "pipeSystem", "PipeSystem", vWorld.transform);
            Wiring.Set(locPipeSystem, "pipePrefab", vPipePrefab);
            Wiring.Set(locPipeSystem, "tunnelEndPrefab", vTunnelEndPrefab);
            Wiring.Set(locPipeSystem, "pipeCount", 8);
            Wiring.Set(locPipeSystem, "doesGenerateObstacles", true);
            Wiring.Set(locPipeSystem, "obstaclesDistanceDecreaseOnMaxSpeed", 0.01f);
            Wiring.Set(locPipeSystem, "minObstaclesDistance", 0.5f);
            Wiring.Set(locPipeSystem, "minCoinsInPipe", 3);
            Wiring.Set(locPipeSystem, "powerUpForbiddenTunnelEndPipeCount", 1f);
            Wiring.Set(locPipeSystem, "requiredPercentageOfPipesAbleToContainCoins", 0.3f);
            PipeObstaclesManager locObstacles = locPipeSystem.gameObject.AddComponent<PipeObstaclesManager>();
            Wiring.Set(locPipeSystem, "pipeObstaclesManager", locObstacles);
            Wiring.Set(locObstacles, "obstacleMaterial", Asset<Material>("ObstacleMaterial", false));
            Wiring.Set(locObstacles, "obstacleDoughnutMaterial", Asset<Material>("ObstacleDoughnutMaterial", false));
            Wiring.Set(locObstacles, "obstacleBreakableMaterial", Asset<Material>("ObstacleBreakableMaterial", false));
            Wiring.Set(locObstacles, "obstacleDoughnutPrefab", vDoughnutPrefab);

            // Each name is both the GameWorld field and the vUi key that BuildUi or BuildMenu
            // stored; a name with no stored key throws KeyNotFoundException, so every new entry
            // here needs a matching vUi entry.
            foreach (string locField in new[] { "menuPanel", "menuScrollSnap", "levelSelectionLayout", "hud", "gameOverLayout", "introTutorialLayout",
                "levelProgressionLayout", "emptyLivesPopupLayout", "adLauncher", "avatarSelectionGrid" })
            {
                Wiring.Set(GameWorld, locField, vUi[locField]);
            }
            Wiring.Set(GameWorld, "optionsLayout", vOptionsLayout);
            // The AvatarShowcase was added by BuildMenu during BuildUi.
            Wiring.Set(GameWorld, "avatarShowcase", vShowcase.GetComponent<AvatarShowcase>());
            Wiring.Set(GameWorld, "avatarSelectionCellPrefab", vSkinCellPrefab);
        }
        #endregion

        #region UI
        /// <summary>
        /// UI components keyed by the GameWorld field they go to; filled by BuildUi and BuildMenu,
        /// read by BuildGame.
        /// </summary>
        private readonly Dictionary<string, Component> vUi = new Dictionary<string, Component>();

        private void BuildUi()
        {
            Transform locCanvas = vCanvas.AddComponent<RectTransform>();
            vCanvas.AddComponent<Canvas>();
            // In screen order, later ones drawn on top: the shared dialogs last.
            GameObject locMenu = Node("Menu", locCanvas);
            // Menu is the only screen active at start; the HUD and every screen after it start
            // hidden.
            HUD locHud = Add<HUD>("HUD", locCanvas, false);
            // The level progression bar is part of the in-game screen.
            LevelProgressionLayout locProgression = Add<LevelProgressionLayout>("LevelProgression", locHud.transform);
            IntroTutorialLayout locTutorial = Add<IntroTutorialLayout>("IntroTutorial", locCanvas, false);
            GameOverLayout locGameOver = Add<GameOverLayout>("GameOver", locCanvas, false);
            EmptyLivesPopupLayout locEmptyLives = Add<EmptyLivesPopupLayout>("EmptyLivesPopup", locCanvas, false);
            vOptionsLayout = Add<OptionsLayout>("Options", locCanvas, false);
            AdLauncher locAdLauncher = Add<AdLauncher>("AdLauncher", locCanvas, false);
            // Confirmation and GotIt take their place at the end of the canvas here, but their
            // contents are added at the end of this method; BuildHud and BuildServices only need
            // the references.
            vConfirmation = Add<ConfirmationLayout>("Confirmation", locCanvas, false);
            vGotIt = Add<GotItLayout>("GotIt", locCanvas, false);

            vUi["menuPanel"] = locMenu.AddComponent<RectTransform>();
            BuildMenu(locMenu.transform);
            BuildHud(locHud);
            vUi["hud"] = locHud;
            // The progression panel starts hidden, and its image is named ProgressionGauge so that
            // Show prints its fill amount.
            Ref<Image>(locProgression, "levelProgressionSlider", "ProgressionGauge", Ref<RectTransform>(locProgression, "progressionPanel", "Progression", null, false));
            vUi["levelProgressionLayout"] = locProgression;
            Wiring.Set(locTutorial, "dragMagnitudeToHide", 100f);
            Label(locTutorial.transform, "TutorialText", "TUTORIAL_DRAG");
            vUi["introTutorialLayout"] = locTutorial;
            BuildGameOver(locGameOver);
            vUi["gameOverLayout"] = locGameOver;
            BuildEmptyLives(locEmptyLives);
            vUi["emptyLivesPopupLayout"] = locEmptyLives;
            BuildOptions(vOptionsLayout);
            // The loading circle starts hidden and carries a LOADING label.
            Label(Ref<RectTransform>(locAdLauncher, "loadingCircle", "LoadingCircle", null, false), "LoadingText", "LOADING");
            Wiring.Set(locAdLauncher, "maxNotReadyWaitTime", 5f);
            vUi["adLauncher"] = locAdLauncher;

            Text(vConfirmation, "text", "ConfirmationText");
            Labeled(vConfirmation, "yesButton", "YesButton", null, "CONFIRM_YES");
            Labeled(vConfirmation, "noButton", "NoButton", null, "CONFIRM_NO");
            Text(vGotIt, "text", "NotificationText");
            Labeled(vGotIt, "gotItButton", "GotItButton", null, "GOT_IT");
        }

        private void BuildMenu(Transform parMenu)
        {
            // The pages are children in the order Shop, Play, Profile; AddActive walks only the
            // child at CurrentPage, so `show` lists one page at a time.
            HorizontalScrollSnap locPages = Add<HorizontalScrollSnap>("Pages", parMenu);
            locPages.StartingScreen = (int)SectionButtonPanelLayout.Page.PLAY;
            vUi["menuScrollSnap"] = locPages;
            GameObject locShop = Node("ShopPage", locPages.transform);
            Label(locShop.transform, "ShopTitle", "SHOP_TITLE");
            Label(locShop.transform, "ShopComingSoon", "SHOP_COMING_SOON");
            LevelSelectionLayout locLevels = Add<LevelSelectionLayout>("PlayPage", locPages.transform);
            BuildLevelSelection(locLevels);
            vUi["levelSelectionLayout"] = locLevels;
            GameObject locProfile = Node("ProfilePage", locPages.transform);
            Label(locProfile.transform, "ProfileTitle", "PROFILE_TITLE");
            Label(locProfile.transform, "SkinsTitle", "PROFILE_SKINS");
            // The entry stored is the grid's Transform, not the GridLayoutGroup.
            vUi["avatarSelectionGrid"] = Add<GridLayoutGroup>("SkinsGrid", locProfile.transform).transform;

            SectionButtonPanelLayout locBar = Add<SectionButtonPanelLayout>("BottomBar", parMenu);
            Wiring.Set(locBar, "scrollSnap", locPages);
            // The showcase sits on its own root outside the canvas and is shared by the bar and
            // GameWorld.
            AvatarShowcase locShowcase = vShowcase.AddComponent<AvatarShowcase>();
            Ref<Transform>(locShowcase, "avatarSkinDock", "AvatarSkinDock");
            Wiring.Set(locBar, "avatarShowcase", locShowcase);
            // Owned by the bar but placed on the profile page.
            Ref<RawImage>(locBar, "avatarShowcaseRender", "AvatarShowcaseRender", locProfile.transform);
            List<object> locButtons = new List<object>();
            foreach (SectionButtonPanelLayout.Page locPage in System.Enum.GetValues(typeof(SectionButtonPanelLayout.Page)))
            {
                // Keeps the first letter and lowercases the rest: PROFILE gives ProfileButton,
                // ProfileLabel and the key MENU_PROFILE.
                string locName = locPage.ToString().Substring(0, 1) + locPage.ToString().Substring(1).ToLowerInvariant();
                BottomBarButtonLayout locButton = Add<BottomBarButtonLayout>(locName + "Button", locBar.transform);
                Label(locButton.transform, locName + "Label", "MENU_" + locPage);
                Wiring.Set(locButton, "normalColor", Color.gray);
                Wiring.Set(locButton, "selectedColor", Color.white);
                locButtons.Add(new object[] { "page", locPage, "button", locButton });
                if (locPage == SectionButtonPanelLayout.Page.PROFILE)
                {
                    // Only the profile button gets a notification badge, and it starts hidden.
                    RectTransform locNotification = Ref<RectTransform>(locBar, "profileNotification", "ProfileNotification", locButton.transform, false);
                    Text(locBar, "profileNotificationText", "ProfileNotificationText", locNotification);
                }
            }
            Wiring.SetList(locBar, "buttons", locButtons.ToArray());
        }

        private void BuildLevelSelection(LevelSelectionLayout parLayout)
        {
            Text(parLayout, "currentWorldText", "CurrentWorldText");
            Ref<Button>(parLayout, "previousPageButton", "PreviousWorldButton");
            Ref<Button>(parLayout, "nextPageButton", "NextWorldButton");
            Text(parLayout, "worldTotalStarsCountText", "WorldStarsText");

            RectTransform locPanel = Ref<RectTransform>(parLayout, "levelSelectionPanel", "LevelSelection");
            ScrollRect locScroll = Ref<ScrollRect>(parLayout, "scrollRect", "LevelsScroll", locPanel);
            // Three cells per row.
            Ref<GridLayoutGroup>(parLayout, "levelsGrid", "LevelsGrid", locScroll.transform).constraintCount = 3;
            // Cells come from vLevelCellPrefab, which is one reason BuildPrefabs runs before
            // BuildUi.
            Wiring.Set(parLayout, "levelSelectionCellPrefab", vLevelCellPrefab);

            Button locChallenge = Ref<Button>(parLayout, "challengeLevelButton", "ChallengeButton", locPanel);
            Label(locChallenge.transform, "ChallengeTitle", "CHALLENGE_LEVEL");
            // The challenge button holds the unlocked, locked and just-unlocked layouts side by
            // side.
            RectTransform locUnlocked = Ref<RectTransform>(parLayout, "challengeLevelUnlockedLayout", "ChallengeUnlocked", locChallenge.transform);
            Stars(parLayout, "challengeStarsDisplayComponent", "ChallengeStars", locUnlocked);
            Label(Ref<RectTransform>(parLayout, "challengePerfectPanel", "ChallengePerfect", locUnlocked), "ChallengePerfectText", "MENU_PERFECT");
            Text(parLayout, "challengeLevelUnlockConditionText", "ChallengeUnlockConditionText",
                Ref<RectTransform>(parLayout, "challengeLevelLockedLayout", "ChallengeLocked", locChallenge.transform));
            Label(Ref<RectTransform>(parLayout, "challengeLevelJustUnlockedLayout", "ChallengeJustUnlocked", locChallenge.transform), "ChallengeNewText", "MENU_NEW");

            Button locInfinite = Ref<Button>(parLayout, "infiniteRaceButton", "InfiniteRaceButton", locPanel);
            Label(locInfinite.transform, "InfiniteTitle", "INFINITE_RACE");
            // locUnlocked is reused for the infinite race button's unlocked layout.
            locUnlocked = Ref<RectTransform>(parLayout, "infiniteLevelUnlockedLayout", "InfiniteUnlocked", locInfinite.transform);
            Label(locUnlocked, "InfiniteBestTitle", "MENU_BEST_DISTANCE");
            Text(parLayout, "infiniteLevelText", "InfiniteBestText", locUnlocked);
            Text(parLayout, "infiniteLevelUnlockConditionText", "InfiniteUnlockConditionText",
                Ref<RectTransform>(parLayout, "infiniteLevelLockedLayout", "InfiniteLocked", locInfinite.transform));
            Label(Ref<RectTransform>(parLayout, "infiniteLevelJustUnlockedLayout", "InfiniteJustUnlocked", locInfinite.transform), "InfiniteNewText", "MENU_NEW");
            Text(parLayout, "infiniteLivesCountText", "InfiniteLivesText", locInfinite.transform);

            Label(Ref<RectTransform>(parLayout, "allLevelsCompletedPanel", "AllLevelsCompleted"), "AllLevelsCompletedText", "MENU_ALL_LEVELS_COMPLETED");

            Button locContinue = Ref<Button>(parLayout, "continueButton", "ContinueButton");
            Label(locContinue.transform, "ContinueTitle", "MENU_CONTINUE");
            RectTransform locContinuePanel = Ref<RectTransform>(parLayout, "continuePanel", "ContinuePanel", locContinue.transform);
            Text(parLayout, "continueWorldText", "ContinueWorldText", locContinuePanel);
            Text(parLayout, "continueLevelText", "ContinueLevelText", locContinuePanel);
            Label(Ref<RectTransform>(parLayout, "continueAllLevelsCompletedPanel", "ContinueAllCompleted", locContinue.transform), "ContinueAllCompletedText", "MENU_ALL_LEVELS_COMPLETED");

            // UiBackground goes under the World root, not the canvas.
            Ref<MeshRenderer>(parLayout, "uiBackground", "UiBackground", vWorld.transform);
            Wiring.Set(parLayout, "worldLockedUiBackgroundMaterial", Asset<Material>("WorldLockedUiMaterial", false));
        }

        private void BuildHud(HUD parHud)
        {
            Text(parHud, "levelNameText", "LevelNameText");
            Text(parHud, "fpsText", "FpsText");
            Text(parHud, "scoreText", "ScoreText");
            Text(parHud, "velocityText", "SpeedText");
            Text(parHud, "coinsCountText", "CoinsText");
            // StarsProgress holds CoinsGauge, whose fill Show prints, and the perfect and
            // non-perfect panels.
            RectTransform locStars = Ref<RectTransform>(parHud, "starsPanel", "StarsProgress");
            Ref<Image>(parHud, "coinsProgressionSlider", "CoinsGauge", locStars);
            Label(Ref<Transform>(parHud, "perfectPanel", "Perfect", locStars), "PerfectText", "HUD_PERFECT");
            Ref<Transform>(parHud, "nonPerfectPanel", "NonPerfect", locStars);

            PowerUpHud locPowerUp = Ref<PowerUpHud>(parHud, "powerUpHud", "PowerUpHud");
            // The power-up panel starts hidden; PowerUpGauge shows its fill through Show.
            RectTransform locPowerUpPanel = Ref<RectTransform>(locPowerUp, "powerUpPanel", "PowerUpPanel", null, false);
            Text(locPowerUp, "powerUpNameText", "PowerUpText", locPowerUpPanel);
            Ref<Image>(locPowerUp, "remainingPipesSlider", "PowerUpGauge", locPowerUpPanel);

            Ref<Button>(parHud, "pauseButton", "PauseButton", Ref<RectTransform>(parHud, "pauseButtonPanel", "PauseButtonPanel"));
            RectTransform locPauseMenu = Ref<RectTransform>(parHud, "pauseMenuPanel", "PauseMenu");
            Label(locPauseMenu, "PauseTitle", "PAUSE_TITLE");
            RectTransform locMiddle = Ref<RectTransform>(parHud, "pauseMiddlePanel", "PauseMiddle", locPauseMenu);
            // Labeled derives the labels ResumeLabel, RestartLabel, OptionsLabel and AbandonLabel.
            Labeled(parHud, "resumeButton", "ResumeButton", locMiddle, "PAUSE_RESUME");
            Labeled(parHud, "restartButton", "RestartButton", locMiddle, "PAUSE_RESTART");
            Labeled(parHud, "optionButton", "OptionsButton", locMiddle, "PAUSE_OPTIONS");
            Labeled(parHud, "abandonButton", "AbandonButton", locMiddle, "PAUSE_ABANDON");
            // Both dialogs were created earlier in BuildUi.
            Wiring.Set(parHud, "confirmationLayout", vConfirmation);
            Wiring.Set(parHud, "optionsLayout", vOptionsLayout);
        }

        private void BuildGameOver(GameOverLayout parLayout)
        {
            Label(Ref<RectTransform>(parLayout, "gameOverPanel", "GameOverPanel"), "GameOverTitle", "GAME_OVER_DEFEAT");
            Label(Ref<RectTransform>(parLayout, "victoryPanel", "VictoryPanel"), "VictoryTitle", "GAME_OVER_VICTORY");
            Text(parLayout, "levelNameText", "LevelNameText");
            Stars(parLayout, "starsDisplayComponent", "Stars", parLayout.transform);
            Label(Ref<RectTransform>(parLayout, "perfectPanel", "Perfect"), "PerfectText", "MENU_PERFECT");
            Text(parLayout, "scoreText", "ScoreText");
            RectTransform locRecord = Ref<RectTransform>(parLayout, "newRecordPanel", "NewRecord");
            Label(locRecord, "NewRecordTitle", "GAME_OVER_NEW_RECORD");
            Text(parLayout, "previousBestScoreText", "PreviousBestText", locRecord);
            RectTransform locEarned = Ref<RectTransform>(parLayout, "earnedCurrencyPanel", "EarnedCurrency");
            Label(locEarned, "EarnedTitle", "GAME_OVER_EARNED");
            Icon(Ref<Image>(parLayout, "earnedCoinsImage", "EarnedCoinsImage", locEarned).transform, "CoinsIcon", "coins");
            Icon(Ref<Image>(parLayout, "earnedGemsImage", "EarnedGemsImage", locEarned).transform, "GemsIcon", "gems");
            Text(parLayout, "earnedCurrencyText", "EarnedText", locEarned);
            RectTransform locLives = Ref<RectTransform>(parLayout, "remainingLifesPanel", "RemainingLives");
            Label(locLives, "RemainingLivesTitle", "GAME_OVER_REMAINING_LIVES");
            Ref<Image>(parLayout, "remainingLifesImage", "LivesImage", locLives);
            Text(parLayout, "remainingLifesText", "LivesText", locLives);
            RectTransform locWatchAd = Ref<RectTransform>(parLayout, "watchAdPanel", "WatchAdPanel");
            Label(locWatchAd, "WatchAdText", "GAME_OVER_WATCH_AD");
            Ref<Button>(parLayout, "watchAdButton", "WatchAdButton", locWatchAd);
            Labeled(parLayout, "mainMenuButton", "MainMenuButton", null, "GAME_OVER_MAIN_MENU");
            // Starts as RetryButton; NameCells renames it to NextLevelButton or RetryButton from
            // the layout's state each time objects are listed.
            Button locProceed = Ref<Button>(parLayout, "proceedButton", "RetryButton");
            Wiring.Set(parLayout, "proceedButtonImage", locProceed.gameObject.AddComponent<Image>());
            Text(parLayout, "proceedButtonText", "ProceedText", locProceed.transform);
            // The interaction blocker starts hidden.
            Ref<RectTransform>(parLayout, "blockAllInteractionsPanel", "BlockAllInteractions", null, false);
            foreach (string locSprite in new[] { "retrySprite", "nextSprite", "normalLifeSprite", "infiniteLifeSprite" })
            {
                // Each sprite is an unregistered asset named after its field.
                Wiring.Set(parLayout, locSprite, Asset<Sprite>(locSprite, false));
            }
        }

        private void BuildEmptyLives(EmptyLivesPopupLayout parLayout)
        {
            Label(parLayout.transform, "EmptyLivesTitle", "EMPTY_LIVES_TITLE");
            Text(parLayout, "nextLifeCountdownText", "NextLifeText");
            // This label is named WatchAdText directly rather than derived from the button's name.
            Label(Ref<Button>(parLayout, "watchAdButton", "WatchAdButton").transform, "WatchAdText", "EMPTY_LIVES_WATCH_AD");
            Button locSpend = Ref<Button>(parLayout, "spendGemsButton", "SpendGemsButton");
            Text(parLayout, "spendGemsText", "SpendGemsText", locSpend.transform);
            Labeled(parLayout, "closeButton", "CloseButton", null, "EMPTY_LIVES_CLOSE");
        }

        private void BuildOptions(OptionsLayout parLayout)
        {
            Label(parLayout.transform, "OptionsTitle", "OPTIONS_TITLE");
            Label(parLayout.transform, "SensibilityLabel", "OPTIONS_SENSIBILITY");
            // Only the sensibility slider gets a minimum here; these slider and toggle names are
            // what `slide` and `toggle` take, as in `slide MusicSlider 0.5`.
            Ref<Slider>(parLayout, "sensibilitySlider", "SensibilitySlider").minValue = 0.1f;
            Label(parLayout.transform, "InvertedControlsLabel", "OPTIONS_INVERTED_CONTROLS");
            Ref<Toggle>(parLayout, "inverseControlsToggle", "InverseControlsToggle");
            Label(parLayout.transform, "MusicLabel", "OPTIONS_MUSIC");
            Ref<Slider>(parLayout, "musicSlider", "MusicSlider");
            Label(parLayout.transform, "SoundsLabel", "OPTIONS_SOUNDS");
            Ref<Slider>(parLayout, "soundsSlider", "SoundsSlider");
            RectTransform locGooglePlay = Ref<RectTransform>(parLayout, "googlePlayPanel", "GooglePlayPanel");
            Button locGooglePlayButton = Ref<Button>(parLayout, "googlePlayButton", "GooglePlayButton", locGooglePlay);
            Text(parLayout, "googlePlayButtonText", "GooglePlayText", locGooglePlayButton.transform);
            Labeled(parLayout, "applyButton", "ApplyButton", null, "OPTIONS_APPLY");
            Labeled(parLayout, "cancelButton", "CancelButton", null, "OPTIONS_CANCEL");
        }
        #endregion
    }
}
