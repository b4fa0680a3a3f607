/*
 * Start wires services, the saved profile and options, UI callbacks and event listeners once. A
 * GameStartEvent, retry or next-level button then runs StartLevel, which builds a fresh GameState,
 * pipe system and player for that run. While the run is live, Update turns the pipe system by the
 * player's travelled distance and swaps in the next pipe whenever a pipe's curve angle is used up.
 * A GameOverEvent ends the run once: a win saves, pays and unlocks skins, and a loss may offer a
 * revive through an ad. The menu, options, cloud sync and skin grid share the profile field, which
 * a cloud sync replaces.
 */
using System.Collections;
using System.Collections.Generic;
using Tordalor.Audio;
using Tordalor.Events;
using Tordalor.Levels;
using Tordalor.Localization;
using Tordalor.Migration;
using Tordalor.PipeItems;
using Tordalor.Pipes;
using Tordalor.Save;
using Tordalor.Services;
using Tordalor.UI;
using Tordalor.Utils;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI.Extensions;

namespace Tordalor
{
    /// <summary>
    /// Scene controller: creates and joins the game's parts at launch, then runs each level from
    /// its start event to its victory or game over.
    /// </summary>
    public class GameWorld : MonoBehaviour
    {
        /// <summary>
        /// Stars a level can award; the win computation counts thresholds from starsCoinsCount, and
        /// this count is passed to the result and level-selection layouts.
        /// </summary>
        public const int STARS_COUNT_PER_LEVEL = 3;

        public Player player;

        [Header("Game")]
        [SerializeField] private LevelPicker levelPicker;
        [SerializeField] private SaveManager saveManager;
        [SerializeField] private PipeSystem pipeSystem;
        [SerializeField] private Transform world;
        [SerializeField] private StarsCoinsCount starsCoinsCount;
        [SerializeField] private Coin coinPrefab;
        [SerializeField] private PowerUp powerUpPrefab;
        /// <summary>
        /// Number of coins pooled at launch, before any level asks for them.
        /// </summary>
        [SerializeField] private int preinstantiatedCoinsCount = 60;
        /// <summary>
        /// Chooses the coin generator in StartLevel (between-obstacles when true, random-line
        /// otherwise) and is also passed to the pipe system.
        /// </summary>
        [SerializeField] private bool isUsingCurvedCoins;
        /// <summary>
        /// When true, Start authenticates with the social platform; the flag also reaches
        /// saveManager and optionsLayout.
        /// </summary>
        [SerializeField] private bool doesEnableCloudSave;
        /// <summary>
        /// Seconds over which Revive ramps the player's velocity back up.
        /// </summary>
        [SerializeField] private float reviveRampUpDuration = 1f;

        [Header("Options defaults")]
        [SerializeField] private int defaultControlsDirection = 1;
        [SerializeField] private float defaultMusicVolume = 1f;
        [SerializeField] private float defaultSoundsVolume = 1f;

        [Header("UI")]
        [SerializeField] private RectTransform menuPanel;
        [SerializeField] private HorizontalScrollSnap menuScrollSnap;
        [SerializeField] private LevelSelectionLayout levelSelectionLayout;
        [SerializeField] private HUD hud;
        [SerializeField] private GameOverLayout gameOverLayout;
        [SerializeField] private OptionsLayout optionsLayout;
        [SerializeField] private IntroTutorialLayout introTutorialLayout;
        [SerializeField] private LevelProgressionLayout levelProgressionLayout;
        [SerializeField] private EmptyLivesPopupLayout emptyLivesPopupLayout;
        [SerializeField] private AdLauncher adLauncher;
        [SerializeField] private AvatarShowcase avatarShowcase;
        [SerializeField] private AvatarSelectionCellLayout avatarSelectionCellPrefab;
        [SerializeField] private Transform avatarSelectionGrid;

        private Profile profile;
        private Options options;
        private GameState gameState;
        private LevelDescriptor levelDescriptor;
        private AudioServiceImpl audioService;
        private LifeService lifeService;
        /// <summary>
        /// Skin ids unlocked since the profile page was last left; they pile up over several wins
        /// and are cleared only in OnMenuPageChanged.
        /// </summary>
        private List<string> newSkinIds = new List<string>();
        /// <summary>
        /// Page shown before the latest scroll change, so OnMenuPageChanged can tell when the
        /// profile page is left.
        /// </summary>
        private int menuPage = (int)SectionButtonPanelLayout.Page.PLAY;
        /// <summary>
        /// Which life pool (infinite race or not) the empty-lives popup was opened for; both refill
        /// paths read it.
        /// </summary>
        private bool isEmptyLivesPopupInfinite;
        /// <summary>
        /// True from a successful authentication until the reloaded profile is in place; Update
        /// skips the life refresh meanwhile.
        /// </summary>
        private bool isSyncingWithCloud;

        /// <summary>
        /// Pipe the ball is in; its CurveAngle bounds systemRotation and its CurveRadius sets
        /// deltaToRotation.
        /// </summary>
        private Pipe currentPipe;
        /// <summary>
        /// Pipe switches since StartLevel, 0 while in the clear first pipe; it drives the passed
        /// sound, the progression bar and the perfect check.
        /// </summary>
        private int pipeIndex;
        /// <summary>
        /// Player distance at the previous Update, so each frame turns the tunnel only by the new
        /// distance.
        /// </summary>
        private float lastDistance;
        /// <summary>
        /// Degrees of pipe rotation per unit of distance on the current pipe's curve.
        /// </summary>
        private float deltaToRotation;
        /// <summary>
        /// Angle in degrees travelled along the current pipe, from 0 up to its CurveAngle.
        /// </summary>
        private float systemRotation;
        /// <summary>
        /// Sum of the relative rotations of the pipes entered, applied around the x axis of world.
        /// </summary>
        private float worldRotation;
        /// <summary>
        /// Set once the tunnel end has been requested, so a finite level gets a single end.
        /// </summary>
        private bool isTunnelEndAdded;

        private void Start()
        {
            // Listeners for a level start, its end and each coin collection are the entry points
            // of every run.
            var locEventService = LocatorService.Get<EventService>();
            locEventService.AddListener<GameStartEvent>(OnGameStart);
            locEventService.AddListener<GameOverEvent>(OnGameOver);
            locEventService.AddListener<CoinCollectedEvent>(OnCoinCollected);

            var locPoolingService = LocatorService.Get<ObjectPoolingService>();
            // Coins and the single power-up are pooled up front; the generator built in StartLevel
            // uses these same prefabs.
            locPoolingService.PreinstantiateObjects(coinPrefab, preinstantiatedCoinsCount);
            locPoolingService.PreinstantiateObjects(powerUpPrefab, 1);

            // The level picker is initialised before the save manager, which receives it, and the
            // profile is read only after saveManager.Initialize.
            levelPicker.Initialise();
            saveManager.Initialize(LocatorService.Get<SaveService>(), levelPicker, doesEnableCloudSave);
            profile = saveManager.Profile;
            // The life service is looked up by its interface, but its concrete type is what
            // receives the profile and save manager.
            lifeService = LocatorService.Get<LifeService>();
            ((LifeServiceImpl)lifeService).Initialize(profile, saveManager);

            // The player's default touch sensibility and the inspector defaults are passed as
            // fallbacks; the audio service and options layout both start from this object.
            options = saveManager.LoadOptions(player.DefaultTouchSensibility, defaultControlsDirection, defaultMusicVolume, defaultSoundsVolume);
            audioService = (AudioServiceImpl)LocatorService.Get<AudioService>();
            audioService.Initialize(options);
            optionsLayout.Initialize(options, doesEnableCloudSave);
            optionsLayout.AddOnApplyButtonAction(OnOptionsApplied);
            optionsLayout.AddOnCancelButtonAction(OnOptionsCanceled);
            // Volume sliders drive the audio service directly, so a change is heard before Apply;
            // OnOptionsCanceled restores the stored volumes.
            optionsLayout.AddOnMusicVolumeChangedAction(audioService.SetMusicVolume);
            optionsLayout.AddOnSoundsVolumeChangedAction(audioService.SetSoundsVolume);
            optionsLayout.AddGooglePlayAuthenticationCallback(OnGooglePlayAuthentication);

            // Migration runs only once the save manager and level picker are ready, since it is
            // built on both.
            new MigrationChecker(saveManager, levelPicker).Check();

            hud.SetOnPauseButtonAction(OnPauseButton);
            // Retry replays the levelDescriptor field, which is the last level StartLevel
            // accepted.
            hud.SetOnRetryButtonAction(() => StartLevel(levelDescriptor));
            hud.SetOnAbandonButtonAction(ShowMenu);
            gameOverLayout.SetOnRetryButtonAction(() => StartLevel(levelDescriptor));
            gameOverLayout.SetOnNextLevelButtonAction(() => StartLevel(levelPicker.GetNextLevel(levelDescriptor)));
            gameOverLayout.SetOnMainMenuButtonAction(ShowMenu);
            // Revive and the life-refill ad run as coroutines because both wait for the ad to
            // close.
            gameOverLayout.SetOnWatchAdButtonAction(() => StartCoroutine(Revive()));
            emptyLivesPopupLayout.SetOnCloseButton(null);
            emptyLivesPopupLayout.SetOnSpendGemsButton(OnSpendGemsButton);
            emptyLivesPopupLayout.SetOnWatchAdButton(() => StartCoroutine(RefillLifesWithAd()));
            menuScrollSnap.OnSelectionPageChangedEvent.AddListener(OnMenuPageChanged);
            // Each time the player reports reaching max speed, the pipe system shortens obstacle
            // spacing.
            player.SetOnMaxSpeedReachedAction(pipeSystem.DecreaseObstaclesDistance);

            levelSelectionLayout.Initialize(profile, levelPicker, STARS_COUNT_PER_LEVEL, saveManager);
            // ShowMenu calls into levelSelectionLayout and the profile, so it follows their setup;
            // gameState is still null, so no level refresh happens yet.
            ShowMenu();

            if (doesEnableCloudSave)
            {
                // Authentication reports to the same handler the options layout uses; success
                // starts a cloud sync.
                Social.localUser.Authenticate(OnGooglePlayAuthentication);
            }
        }

        private void Update()
        {
            // Out of a run, lives come back over time and the shown counts follow (through their
            // events); not under the empty-lives popup, which closes itself when its countdown ends,
            // nor during a cloud sync, where saving the profile not yet reloaded would undo the merge.
            if ((gameState == null || !gameState.IsInGame) && !emptyLivesPopupLayout.gameObject.activeSelf && !isSyncingWithCloud)
            {
                // Both life pools are refreshed: false and true match the infinite-race flag used
                // by ConsumeLife.
                lifeService.RefreshLifes(false);
                lifeService.RefreshLifes(true);
            }
            // The rest runs only for a live, unpaused run with no stop cause yet; a lost run keeps
            // its stop cause until Revive clears it.
            if (gameState == null || gameState.IsPaused || !gameState.IsInGame || gameState.StopCause != GameState.StopGameCause.NONE)
            {
                return;
            }

            // The tunnel turns around the ball by the distance the player travelled this frame.
            float locDelta = player.DistanceTraveled - lastDistance;
            lastDistance = player.DistanceTraveled;
            // Example: on a pipe of radius 10, deltaToRotation is 360 / 62.83 ≈ 5.73, so 2 units
            // of travel turn the tunnel by about 11.5 degrees.
            systemRotation += locDelta * deltaToRotation;
            // A loop rather than an if, because one long frame can cross more than one short pipe.
            while (systemRotation >= currentPipe.CurveAngle)
            {
                // The overshoot is turned back into distance at the old pipe's rate: CurveAngle
                // 30, systemRotation 34.4 and rate 5.73 give locDelta ≈ 0.77 units.
                locDelta = (systemRotation - currentPipe.CurveAngle) / deltaToRotation;
                // Only finite levels end, and only once: the end piece is requested the first time
                // the generated obstacles reach the level's count.
                bool locIsEndOfTunnel = !levelDescriptor.IsInfiniteRace() && !isTunnelEndAdded
                    && pipeSystem.TotalObstaclesCount >= levelDescriptor.ObstaclesCount;
                isTunnelEndAdded |= locIsEndOfTunnel;
                currentPipe = pipeSystem.SetupNextPipe(locIsEndOfTunnel);
                pipeIndex++;
                // Leaving the clear first pipe (pipeIndex 1) passes no obstacle, so the sound
                // starts from the second switch.
                if (pipeIndex > 1)
                {
                    audioService.PlayObstaclePassedSound();
                }
                SetupCurrentPipe();
                UpdateCoinsHud();
                // SetupCurrentPipe has already switched deltaToRotation to the new pipe, so the
                // overshoot restarts at the new rate: 0.77 units on radius 20 (≈2.86 per unit)
                // give ≈2.2 degrees.
                systemRotation = locDelta * deltaToRotation;
            }
            // The z rotation is applied once, after every pipe switch of the frame.
            pipeSystem.transform.localRotation = Quaternion.Euler(0f, 0f, systemRotation);

            hud.Velocity = (int)player.Velocity;
            if (levelDescriptor.IsInfiniteRace())
            {
                hud.Score = (int)player.DistanceTraveled;
            }
            else
            {
                // The float cast avoids integer division; with 10 obstacles and pipeIndex 5,
                // progression is 5/11 ≈ 0.45, and from pipeIndex 11 on it stays capped at 1.
                levelProgressionLayout.LevelProgression = Mathf.Min(1f, (float)pipeIndex / (levelDescriptor.ObstaclesCount + 1));
            }
        }

        /// <summary>
        /// Called after each change of currentPipe: it recomputes the distance-to-angle rate and
        /// adds the pipe's relative rotation to world.
        /// </summary>
        private void SetupCurrentPipe()
        {
            // Degrees per unit of distance: a full turn of 360 over the circumference 2πR of the
            // pipe's curve.
            deltaToRotation = 360f / (2f * Mathf.PI * currentPipe.CurveRadius);
            worldRotation = MathUtils.GetAngleBetween0And360(worldRotation + currentPipe.RelativeRotation);
            world.localRotation = Quaternion.Euler(worldRotation, 0f, 0f);
        }

        #region Level start
        private void OnGameStart(GameStartEvent parGameStartEvent)
        {
            StartLevel(parGameStartEvent.LevelDescriptor);
        }

        /// <summary>
        /// Entry for every run (event, retry, next level). Types that consume lives take one first;
        /// if none is left, the empty-lives popup opens over the menu and no run state changes, so
        /// levelDescriptor keeps the previous level.
        /// </summary>
        private void StartLevel(LevelDescriptor parLevelDescriptor)
        {
            if (parLevelDescriptor.LevelType.IsConsumingLifes() && !lifeService.ConsumeLife(parLevelDescriptor.IsInfiniteRace()))
            {
                if (!menuPanel.gameObject.activeSelf)
                {
                    ShowMenu();
                }
                // Remembered so that the popup's gem and ad buttons refill the pool that blocked
                // this start.
                isEmptyLivesPopupInfinite = parLevelDescriptor.IsInfiniteRace();
                emptyLivesPopupLayout.Initialize(isEmptyLivesPopupInfinite);
                emptyLivesPopupLayout.gameObject.SetActive(true);
                Analytics.AdOffer(true, AdvertisingNetwork.UnityAds);
                return;
            }

            levelDescriptor = parLevelDescriptor;
            // A new GameState per run clears the stop cause, pause and active power-ups; the same
            // object goes to the power-ups service, pipe system, player and tutorial.
            gameState = new GameState();
            gameState.IsInGame = true;
            LocatorService.Get<PowerUpsService>().Initialize(gameState, levelDescriptor);

            var locObstacles = new List<PipeObstacle>();
            // Obstacle prefabs are gathered in the world's property order and handed to the level
            // to build its obstacle descriptors.
            foreach (var locProperties in levelDescriptor.World.WorldDescriptor.PipeObstacleProperties)
            {
                locObstacles.Add(locProperties.Obstacle);
            }
            levelDescriptor.InitializeObstacleDescriptors(locObstacles);

            var locPrefabs = new Dictionary<PipeItemType, PipeItem>
            {
                { PipeItemType.COIN, coinPrefab }, { PipeItemType.POWER_UP, powerUpPrefab }
            };
            // The cast gives the conditional expression a common type; both generators get the
            // same prefab map and minimum segment distance from obstacles.
            PipeItemGenerator locGenerator = isUsingCurvedCoins
                ? (PipeItemGenerator)new BetweenObstaclesPipeItemGenerator(locPrefabs, levelDescriptor.MinCoinSegmentsFromObstacle)
                : new RandomLinePipeItemGenerator(locPrefabs, levelDescriptor.MinCoinSegmentsFromObstacle);
            // Initialize returns the first pipe; SetupCurrentPipe then reads its radius and
            // relative rotation after the angles are zeroed.
            currentPipe = pipeSystem.Initialize(gameState, levelDescriptor, locGenerator, isUsingCurvedCoins);
            pipeIndex = 0;
            lastDistance = 0f;
            systemRotation = 0f;
            worldRotation = 0f;
            isTunnelEndAdded = false;
            SetupCurrentPipe();
            // The pipe system and worldRotation start from zero, so a retry carries over none of
            // the last run's angles.
            pipeSystem.transform.localRotation = Quaternion.identity;

            // State is reset before Initialize hands the new gameState, options, selected skin and
            // level to the player.
            player.ResetState();
            player.Initialize(gameState, options, LocatorService.Get<AvatarSkinService>().GetAvatarSkin(profile.SelectedAvatarSkinId), levelDescriptor);
            player.SetAvatarVisible(true);

            menuPanel.gameObject.SetActive(false);
            gameOverLayout.gameObject.SetActive(false);
            emptyLivesPopupLayout.gameObject.SetActive(false);
            hud.gameObject.SetActive(true);
            hud.Initialize();
            hud.SetIsPauseButtonActive(true);
            hud.Velocity = (int)player.Velocity;
            hud.LevelNameText.SetText(levelDescriptor.GetLevelName());
            hud.MaxCoinsCount = pipeSystem.MaxCoinsCount;
            // Score starts at -1, and only infinite races overwrite it in Update; the progression
            // bar likewise gets -1 for infinite races and 0 for finite ones.
            hud.Score = -1;
            UpdateCoinsHud();
            levelProgressionLayout.LevelProgression = levelDescriptor.IsInfiniteRace() ? -1f : 0f;

            // The first level waits for a first drag behind its tutorial.
            bool locIsFirstLevel = levelDescriptor.LevelType == LevelType.NORMAL && levelDescriptor.DisplayId == LevelDescriptor.FIRST_ID;
            gameState.IsPaused = locIsFirstLevel;
            introTutorialLayout.Initialize(gameState);
            introTutorialLayout.enabled = true;
            // The tutorial is re-enabled on every start, since OnPauseButton may have left it
            // disabled.
            introTutorialLayout.gameObject.SetActive(locIsFirstLevel);

            audioService.PlayIngameMusic(1f);
            Analytics.LevelStart(levelDescriptor.DisplayId);
        }
        #endregion

        #region In-game events
        /// <summary>
        /// Adds the event's count to the player. A coin reference, when present, also lowers its
        /// pipe's remaining count, and the sound tells apart a pipe's last coin; without a coin,
        /// only the count, sound and HUD change.
        /// </summary>
        private void OnCoinCollected(CoinCollectedEvent parCoinCollectedEvent)
        {
            player.GainCoins(parCoinCollectedEvent.Count);
            bool locIsLast = false;
            if (parCoinCollectedEvent.Coin != null)
            {
                parCoinCollectedEvent.Coin.Pipe.DecrementRemainingCoinsCount();
                locIsLast = parCoinCollectedEvent.Coin.Pipe.RemainingCoinsCount == 0;
            }
            audioService.PlayCoinCollectSound(locIsLast);
            UpdateCoinsHud();
        }

        private void UpdateCoinsHud()
        {
            int locMaxCoins = pipeSystem.MaxCoinsCount;
            hud.CoinsCount = player.CoinsCount;
            // Guarded division: 15 of 60 coins gives 0.25, and a level with no coins shows 0.
            hud.CoinsProgression = locMaxCoins > 0 ? (float)player.CoinsCount / locMaxCoins : 0f;
            // The pipe system counts coins per obstacle pipe, which starts after the clear first pipe.
            hud.IsPerfect = player.CoinsCount >= pipeSystem.GetCoinsCountInPreviousPipes(pipeIndex - 1);
        }

        private void OnPauseButton()
        {
            // The tutorial holds the game paused until its drag: the pause menu only stops it listening.
            if (introTutorialLayout.gameObject.activeSelf)
            {
                introTutorialLayout.enabled = !introTutorialLayout.enabled;
                return;
            }
            gameState.IsPaused = !gameState.IsPaused;
        }

        private void OnGameOver(GameOverEvent parGameOverEvent)
        {
            // Ignores events that arrive before any run or after the first stop cause, so each run
            // ends once until Revive resets it to NONE.
            if (gameState == null || gameState.StopCause != GameState.StopGameCause.NONE)
            {
                return;
            }
            gameState.StopCause = parGameOverEvent.StopGameCause;
            // IsPaused is cleared here, and Update keeps skipping the run because StopCause is now
            // set.
            gameState.IsPaused = false;
            LocatorService.Get<PowerUpsService>().StopAllPowerUps();
            hud.SetIsPauseButtonActive(false);

            // Only WON and LOST show results here; ABANDON and RETRY just record the cause, stop
            // power-ups and hide the pause button.
            switch (gameState.StopCause)
            {
                case GameState.StopGameCause.WON:
                    OnLevelWon();
                    break;
                case GameState.StopGameCause.LOST:
                    StartCoroutine(OnLevelLost());
                    break;
            }
        }

        private void OnLevelWon()
        {
            gameState.IsInGame = false;
            int locCoins = player.CoinsCount;
            int locMaxCoins = pipeSystem.MaxCoinsCount;
            // Integer percentage: 45 of 60 coins gives 75, and thresholds of 30, 60 and 90 would
            // then earn 2 stars. A level with no coins counts as 100.
            int locPercentage = locMaxCoins > 0 ? locCoins * 100 / locMaxCoins : 100;
            int locStars = 0;
            foreach (int locStarPercentage in starsCoinsCount.GetStarsCoinsPercentages())
            {
                if (locPercentage >= locStarPercentage)
                {
                    locStars++;
                }
            }
            bool locIsPerfect = locCoins >= locMaxCoins;
            // Read before SaveLevel stores this level as completed, so a first win is not taken
            // for a replay.
            bool locIsReplayed = saveManager.IsCompleted(levelDescriptor.Id);
            saveManager.SaveLevel(new LevelSave(levelDescriptor.Id, true, locStars, locCoins, (int)player.DistanceTraveled));

            profile.CoinsCount += locCoins;
            Analytics.ItemAcquired(AcquisitionType.Soft, "level", locCoins, "coin");
            int locGems = 0;
            // Gems are paid only for the first victory of a challenge level, and the displayed
            // reward switches to gems in that case.
            if (levelDescriptor.LevelType == LevelType.CHALLENGE && !locIsReplayed)
            {
                locGems = LocatorService.Get<EconomyService>().GetChallengeLevelVictoryGemQuantity();
                profile.AddGems(locGems);
                Analytics.ItemAcquired(AcquisitionType.Premium, "challenge", locGems, "gem", profile.GemsCount);
            }
            // The profile advances only when the won level is its current one; past the last level
            // the world stays and the level id still goes up by 1.
            if (levelDescriptor.Id.Equals(profile.GetCurrentLevelId()))
            {
                var locNextLevel = levelPicker.GetNextLevel(levelDescriptor);
                profile.CurrentWorldId = locNextLevel != null ? locNextLevel.Id.WorldId : profile.CurrentWorldId;
                profile.CurrentWorldLevelId = locNextLevel != null ? locNextLevel.Id.WorldLevelId : profile.CurrentWorldLevelId + 1;
            }
            new CurrentLevelChecker(levelPicker, saveManager).Check();
            // Skins are unlocked before SaveProfile, so the new owned ids are stored with the
            // coins and progress.
            UnlockAvatarSkins();
            saveManager.SaveProfile(profile);
            Analytics.LevelComplete(levelDescriptor.DisplayId);

            gameOverLayout.SetCurrentLevelType(levelDescriptor.LevelType);
            gameOverLayout.HideWatchAdButton();
            gameOverLayout.DisplayLevelResult(levelDescriptor.GetLevelName(), true, STARS_COUNT_PER_LEVEL, locStars, locIsPerfect);
            // The reward line shows gems when any were paid, else the coins collected in the
            // level.
            gameOverLayout.DisplayEarnedCurrency(locGems > 0 ? locGems : locCoins, locGems > 0 ? CurrencyType.GEM : CurrencyType.COIN);
            ShowProceedButton(true, locIsReplayed);
            player.RotateEndGameCamera();
            hud.gameObject.SetActive(false);
        }

        private IEnumerator OnLevelLost()
        {
            Analytics.LevelFail(levelDescriptor.DisplayId);
            // Waits as many seconds as the death animation reports before hiding the ball and
            // showing the result.
            yield return new WaitForSeconds(player.TriggerDeathAnimation());
            player.SetAvatarVisible(false);
            gameOverLayout.SetCurrentLevelType(levelDescriptor.LevelType);
            if (levelDescriptor.IsInfiniteRace())
            {
                // The previous best is read before the new save so the result screen can compare
                // both.
                int locPreviousBest = saveManager.LevelsSaves[levelDescriptor.Id].TraveledDistance;
                saveManager.SaveLevel(new LevelSave(levelDescriptor.Id, true, 0, 0, (int)player.DistanceTraveled));
                gameOverLayout.DisplayInfiniteResult(levelDescriptor.GetLevelName(), (int)player.DistanceTraveled, locPreviousBest);
            }
            else
            {
                gameOverLayout.DisplayLevelResult(levelDescriptor.GetLevelName(), false, STARS_COUNT_PER_LEVEL, 0, false);
            }
            // A revive is offered only for types that allow it, alongside the current life count
            // of the matching pool.
            if (levelDescriptor.LevelType.AllowsToRevive())
            {
                Analytics.AdOffer(true, AdvertisingNetwork.UnityAds);
                gameOverLayout.DisplayWatchAdButton(profile.GetCurrentLifesCount(levelDescriptor.IsInfiniteRace()));
            }
            else
            {
                gameOverLayout.HideWatchAdButton();
            }
            ShowProceedButton(false, saveManager.IsCompleted(levelDescriptor.Id));
            hud.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shared by win and loss: the proceed button gets the outcome, the replay flag and the
        /// current lives, and the lives panel appears only for life-consuming types.
        /// </summary>
        private void ShowProceedButton(bool parHasWon, bool parIsReplayed)
        {
            gameOverLayout.UpdateLevelProceedButton(parHasWon, parIsReplayed, profile.GetCurrentLifesCount(levelDescriptor.IsInfiniteRace()));
            if (levelDescriptor.LevelType.IsConsumingLifes())
            {
                gameOverLayout.DisplayRemainingLifesPanel();
            }
        }

        /// <summary>
        /// Buttons stay non-interactable while the ad plays, so the result screen cannot start
        /// another action meanwhile.
        /// </summary>
        private IEnumerator Revive()
        {
            gameOverLayout.SetAreButtonsInteractable(false);
            yield return WatchAd();
            gameOverLayout.SetAreButtonsInteractable(true);
            gameOverLayout.gameObject.SetActive(false);

            // The run goes on from a clear piece where the ball died.
            pipeSystem.ResetPipe(0);
            // The rate is recomputed from currentPipe, and the tunnel angle restarts at 0 with the
            // pipe system unrotated; worldRotation and pipeIndex are kept.
            deltaToRotation = 360f / (2f * Mathf.PI * currentPipe.CurveRadius);
            systemRotation = 0f;
            pipeSystem.transform.localRotation = Quaternion.identity;
            // The distance so far becomes the baseline, so the next Update turns the tunnel only
            // by the travel after the revive.
            lastDistance = player.DistanceTraveled;
            player.ResetState();
            player.SetAvatarVisible(true);
            // Setting StopCause back to NONE lets Update run again and lets OnGameOver accept the
            // next end of run.
            gameState.StopCause = GameState.StopGameCause.NONE;
            gameState.IsInGame = true;
            // Velocity ramps over reviveRampUpDuration seconds, given the level's start velocity
            // and the velocity at death.
            player.RampUpVelocity(levelDescriptor.StartVelocity, player.Velocity, reviveRampUpDuration);
            hud.gameObject.SetActive(true);
            hud.SetIsPauseButtonActive(true);
        }

        /// <summary>
        /// Waits for LaunchAd, then until the launcher's object is hidden.
        /// </summary>
        private IEnumerator WatchAd()
        {
            Analytics.AdStart(true, AdvertisingNetwork.UnityAds);
            yield return adLauncher.LaunchAd();
            yield return new WaitUntil(() => !adLauncher.gameObject.activeSelf);
        }
        #endregion

        #region Menu
        private void ShowMenu()
        {
            hud.SetIsPauseButtonActive(false);
            hud.gameObject.SetActive(false);
            gameOverLayout.gameObject.SetActive(false);
            introTutorialLayout.gameObject.SetActive(false);
            player.SetAvatarVisible(false);
            menuPanel.gameObject.SetActive(true);
            // The level selection scrolls with a coroutine, so it is refreshed once the menu is active.
            if (gameState != null)
            {
                // IsInGame false lets Update refresh lives again; the level selection is refreshed
                // and scrolled for the last level unless it was abandoned.
                gameState.IsInGame = false;
                if (levelDescriptor != null && gameState.StopCause != GameState.StopGameCause.ABANDON)
                {
                    levelSelectionLayout.Refresh(levelDescriptor);
                    levelSelectionLayout.RefreshScroll(levelDescriptor);
                }
            }
            // Cells are made in the active menu, else their Awake hides the newly unlocked mark.
            RefreshAvatarSkins();
            levelSelectionLayout.RefreshInfiniteLifes(profile.GetCurrentLifesCount(true));
            audioService.PlayOutgameMusic(1f);
        }

        private void OnSpendGemsButton()
        {
            int locPrice = LocatorService.Get<EconomyService>().GetGemsCountToRefillLives(isEmptyLivesPopupInfinite);
            // SpendGems reports whether the price could be paid; if not, the popup stays open and
            // a notification gives the price.
            if (profile.SpendGems(locPrice))
            {
                Analytics.ItemSpent(AcquisitionType.Premium, "lives", locPrice, "lives", profile.GemsCount);
                lifeService.RefillLifes(isEmptyLivesPopupInfinite);
                emptyLivesPopupLayout.gameObject.SetActive(false);
            }
            else
            {
                LocatorService.Get<NotificationService>().Notify("NOT_ENOUGH_GEMS", locPrice);
            }
        }

        /// <summary>
        /// After the ad closes, refills the pool recorded when the popup opened, then hides the
        /// popup.
        /// </summary>
        private IEnumerator RefillLifesWithAd()
        {
            yield return WatchAd();
            lifeService.RefillLifes(isEmptyLivesPopupInfinite);
            emptyLivesPopupLayout.gameObject.SetActive(false);
        }
        #endregion

        #region Options and cloud
        private void OnOptionsApplied()
        {
            options.Sensibility = optionsLayout.GetSensibility();
            // Stored as a sign: -1 for inverted controls, 1 otherwise.
            options.ControlsDirection = optionsLayout.DoesInverseControls() ? -1 : 1;
            options.MusicVolume = optionsLayout.GetMusicVolume();
            options.SoundsVolume = optionsLayout.GetSoundsVolume();
            saveManager.SaveOptions(options);
        }

        private void OnOptionsCanceled()
        {
            // Reverts volumes the sliders may have changed live back to the last applied options.
            audioService.SetMusicVolume(options.MusicVolume);
            audioService.SetSoundsVolume(options.SoundsVolume);
        }

        private void OnGooglePlayAuthentication(bool parIsSuccessful, string parMessage)
        {
            // Failed authentication changes nothing. On success the flag stops the life refresh in
            // Update before the sync starts, and the coroutine clears it.
            if (parIsSuccessful)
            {
                isSyncingWithCloud = true;
                saveManager.SyncWithCloud();
                StartCoroutine(RefreshAfterCloudSync());
            }
        }

        private IEnumerator RefreshAfterCloudSync()
        {
            // Checks each frame until the save manager reports it is no longer busy.
            yield return new WaitUntil(() => !saveManager.IsBusy());
            // The reloaded profile raises life events while built: the old one must not be saved over it.
            ((LifeServiceImpl)lifeService).Initialize(null, saveManager);
            // Re-initialising the save manager reloads the synced data; the profile reference is
            // replaced, so later saves and UI use the new one.
            saveManager.Initialize(LocatorService.Get<SaveService>(), levelPicker, doesEnableCloudSave);
            profile = saveManager.Profile;
            ((LifeServiceImpl)lifeService).Initialize(profile, saveManager);
            levelSelectionLayout.Initialize(profile, levelPicker, STARS_COUNT_PER_LEVEL, saveManager);
            RefreshAvatarSkins();
            // Cleared last, so life refresh resumes only once the reloaded profile is wired into
            // every consumer.
            isSyncingWithCloud = false;
        }
        #endregion

        #region Avatar skins
        private void UnlockAvatarSkins()
        {
            // Stars are summed over every level save: with 12 in total, a skin needing 10 is added
            // while one needing 15 stays locked.
            int locTotalStars = 0;
            foreach (var locLevelSave in saveManager.LevelsSaves.Values)
            {
                locTotalStars += locLevelSave.StarsCount;
            }
            foreach (var locSkin in LocatorService.Get<AvatarSkinService>().GetAvatarSkins())
            {
                if (!profile.OwnedSkinIds.Contains(locSkin.Id) && locTotalStars >= locSkin.UnlockStarsCount)
                {
                    profile.OwnedSkinIds.Add(locSkin.Id);
                    // A skin that needs no star (the default) is owned from the start, never new.
                    if (locSkin.UnlockStarsCount > 0)
                    {
                        newSkinIds.Add(locSkin.Id);
                    }
                }
            }
            if (newSkinIds.Count > 0)
            {
                // The notification carries the count of all pending new skins, including earlier
                // ones not yet seen.
                LocatorService.Get<EventService>().Raise(new BottomBarNotificationEvent(SectionButtonPanelLayout.Page.PROFILE, newSkinIds.Count));
            }
        }

        private void RefreshAvatarSkins()
        {
            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // stable while this loop runs.
            for (int i = 0; i < avatarSelectionGrid.childCount; i++)
            {
                Destroy(avatarSelectionGrid.GetChild(i).gameObject);
            }
            var locSkinService = LocatorService.Get<AvatarSkinService>();
            foreach (var locSkin in locSkinService.GetAvatarSkins())
            {
                var locCell = Instantiate(avatarSelectionCellPrefab, avatarSelectionGrid);
                // The default skin counts as owned even when it is missing from OwnedSkinIds.
                bool locIsOwned = profile.OwnedSkinIds.Contains(locSkin.Id) || locSkin == locSkinService.GetDefaultSkin();
                locCell.Initialize(locSkin, locIsOwned ? AvatarSkinStatus.OWNED : AvatarSkinStatus.LOCKED);
                locCell.SetIsPicked(locSkin.Id == profile.SelectedAvatarSkinId);
                locCell.SetIsNewlyUnlocked(newSkinIds.Contains(locSkin.Id));
                // The lambda captures this iteration's ownership flag, so a click uses the status
                // the cell was built with.
                locCell.SetOnClickedAction(parSkin => OnAvatarSkinClicked(parSkin, locIsOwned));
            }
            avatarShowcase.DisplayAvatarSkin(locSkinService.GetAvatarSkin(profile.SelectedAvatarSkinId));
        }

        private void OnAvatarSkinClicked(AvatarSkin parAvatarSkin, bool parIsOwned)
        {
            if (parIsOwned)
            {
                // The selection is saved at once, and the grid is rebuilt to move the picked mark
                // and update the showcase.
                profile.SelectedAvatarSkinId = parAvatarSkin.Id;
                saveManager.SaveProfile(profile);
                RefreshAvatarSkins();
            }
            else
            {
                // For a locked skin, the notification reports the stars it needs and nothing is
                // saved.
                LocatorService.Get<NotificationService>().Notify("SKIN_LOCKED", parAvatarSkin.UnlockStarsCount);
            }
        }

        private void OnMenuPageChanged(int parPage)
        {
            // Newly unlocked skins stay marked until the profile page has been seen and left.
            if (menuPage == (int)SectionButtonPanelLayout.Page.PROFILE && newSkinIds.Count > 0)
            {
                newSkinIds.Clear();
                RefreshAvatarSkins();
            }
            // Stored after the check, since the check needs the page being left.
            menuPage = parPage;
        }
        #endregion
    }
}
