/*
 * Builds a ring of reusable pipe pieces for one level and plans, ahead of time, how many segments
 * and coins each obstacle piece gets. Initialize fills the per-obstacle plan arrays, creates the
 * pool and chains the pieces end to end. Each SetupNextPipe call moves the front piece to the
 * back, regenerates it from the next plan entry and keeps the front piece at the origin.
 * totalObstaclesCount is the cursor into the plan arrays, and currentPipeIndex is the absolute
 * index of the front piece. Power-up events turn effects on or off on the pooled pieces.
 */
using Tordalor.Audio;
using Tordalor.Events;
using Tordalor.Levels;
using Tordalor.PipeItems;
using Tordalor.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Tordalor.Pipes
{
    public class PipeSystem : MonoBehaviour
    {
        [SerializeField]
        private Pipe pipePrefab;

        [SerializeField]
        private TunnelEnd tunnelEndPrefab;

        [SerializeField]
        private int pipeCount;

        [SerializeField]
        private bool doesGenerateObstacles;

        [SerializeField]
        private float obstaclesDistanceDecreaseOnMaxSpeed;

        [SerializeField]
        private float minObstaclesDistance;

        [SerializeField]
        private int minCoinsInPipe;

        /// <summary>
        /// Counts obstacle pieces at the end of a finite level in which no power-up may spawn; for
        /// example, with 20 obstacles and a value of 3, pieces 17, 18 and 19 get none.
        /// </summary>
        [SerializeField]
        private float powerUpForbiddenTunnelEndPipeCount;

        [SerializeField]
        private float requiredPercentageOfPipesAbleToContainCoins;

        [SerializeField]
        private PipeObstaclesManager pipeObstaclesManager;

        private GameState gameState;
        private LevelDescriptor levelDescriptor;

        private Pipe[] pipes;

        /// <summary>
        /// Plan arrays with one entry per obstacle of the level, indexed by obstacle order and read
        /// through totalObstaclesCount.
        /// </summary>
        private int[] pipesSegmentsCount;
        private int[] pipesCoinsCount;
        private int maxCoinsCount;

        /// <summary>
        /// Absolute index of the piece at pipes[0], counting every piece that has scrolled past.
        /// </summary>
        private int currentPipeIndex;

        private WorldDescriptor worldDescriptor;

        /// <summary>
        /// Remembered so the NO_DUPLICATES strategy can skip the obstacle chosen last time.
        /// </summary>
        private PipeObstacle lastGeneratedObstacle;

        private PipeItems.PipeItemGenerator pipeItemGenerator;
        private PowerUpRandomGenerator powerUpRandomGenerator;

        private int totalObstaclesCount;

        /// <summary>
        /// Curved coins turn obstacle rotation off.
        /// </summary>
        private bool areObstaclesRotating;

        private void Awake()
        {
            LocatorService.Get<EventService>().AddListener<PowerUpCollectedEvent>(OnPowerUpCollected);
            LocatorService.Get<EventService>().AddListener<PowerUpEffectEvent>(OnPowerUpEffect);
        }

        private void OnDestroy()
        {
            LocatorService.Get<EventService>().RemoveListener<PowerUpCollectedEvent>(OnPowerUpCollected);
            LocatorService.Get<EventService>().RemoveListener<PowerUpEffectEvent>(OnPowerUpEffect);
        }

        public Pipe Initialize(GameState parGameState, LevelDescriptor parLevelDescriptor, PipeItems.PipeItemGenerator parPipeItemGenerator, bool parIsUsingCurvedCoins)
        {
            gameState = parGameState;
            levelDescriptor = parLevelDescriptor;
            pipeItemGenerator = parPipeItemGenerator;
            powerUpRandomGenerator = new PowerUpRandomGenerator();
            currentPipeIndex = 0;
            lastGeneratedObstacle = null;
            // The obstacle cursor is reset further down, once the plan is built.
            areObstaclesRotating = !parIsUsingCurvedCoins;

            // A second call replaces the previous pool, and each old piece is cleaned before it is
            // destroyed.
            if (pipes != null)
            {
                foreach (Pipe pipe in pipes)
                {
                    pipe.Clean();

                    pipe.transform.SetParent(null);
                    Destroy(pipe.gameObject);
                }
            }

            var worldDescriptor = levelDescriptor.World.WorldDescriptor;
            if (this.worldDescriptor != worldDescriptor)
            {
                // Obstacles are only pooled again when the world changes, so repeated levels in
                // the same world reuse them.
                pipeObstaclesManager.GenerateAndPoolObstacles(pipeCount, worldDescriptor);
            }

            this.worldDescriptor = worldDescriptor;

            var obstaclesCount = levelDescriptor.ObstaclesCount;
            pipesSegmentsCount = new int[obstaclesCount];
            pipesCoinsCount = new int[obstaclesCount];
            List<int> freeIndicesForCoinGeneration = new List<int>();
            for (int pipeIndex = 0; pipeIndex < obstaclesCount; pipeIndex++)
            {
                // Random.Range with ints excludes its upper bound, so the +1 makes
                // MaxCurveSegmentCount reachable.
                var segmentsCount = Random.Range(levelDescriptor.MinCurveSegmentCount, levelDescriptor.MaxCurveSegmentCount + 1);
                pipesSegmentsCount[pipeIndex] = segmentsCount;
                freeIndicesForCoinGeneration.Add(pipeIndex);
            }

            var coinsCount = levelDescriptor.CoinsCount;
            if (parIsUsingCurvedCoins)
            {
                coinsCount *= 2;
            }
            List<int> pipeIndicesContainingCoins = new List<int>();
            var totalCoinsCount = GenerateCoins(freeIndicesForCoinGeneration, pipeIndicesContainingCoins, coinsCount);

            // Example: with 20 obstacles and 0.3, at least 6 pieces must end up holding coins.
            int requiredMinimumCount = (int)(obstaclesCount * requiredPercentageOfPipesAbleToContainCoins);
            if (pipeIndicesContainingCoins.Count < requiredMinimumCount)
            {
                List<int> freeIndicesForCoinsAblePipes = new List<int>(freeIndicesForCoinGeneration);
                var minimumSegmentsCountRequiredByCoin = pipeItemGenerator.GetMinimumSegmentsFromObstacle();
                // A piece of this length yields exactly minCoinsInPipe coins under GenerateCoins'
                // formula, so each lengthened piece qualifies.
                int minSegmentsRequiredForMinimalCount = 2 * minimumSegmentsCountRequiredByCoin + minCoinsInPipe;
                float freeSegmentsCountMultiplier = 1f;
                // The loop bound stays fixed, as nothing is added to the list inside it, so it runs
                // the full shortfall. It assumes there are at least that many free indices.
                for (int i = 0; i < requiredMinimumCount - pipeIndicesContainingCoins.Count; i++)
                {
                    var rndIndex = Random.Range(0, freeIndicesForCoinsAblePipes.Count);
                    // Random.Range with floats gives a value in [0, 1], so this adds roughly 0 to
                    // minCoinsInPipe extra segments.
                    var freeSegmentsCount = (int)(minCoinsInPipe * Random.Range(0, freeSegmentsCountMultiplier));
                    pipesSegmentsCount[freeIndicesForCoinsAblePipes[rndIndex]] = minSegmentsRequiredForMinimalCount + freeSegmentsCount;
                    freeIndicesForCoinsAblePipes.RemoveAt(rndIndex);
                }

                // GenerateCoins only writes the entries it selects, so stale counts from the first
                // pass must be zeroed before running it again.
                for (int i = 0; i < pipesCoinsCount.Length; i++)
                {
                    pipesCoinsCount[i] = 0;
                }
                pipeIndicesContainingCoins.Clear();
                totalCoinsCount = GenerateCoins(freeIndicesForCoinGeneration, pipeIndicesContainingCoins, coinsCount);
            }

            // Any remaining coins are added one at a time to pieces that already hold coins,
            // growing each piece by one segment per coin. With no coin piece they are dropped.
            while (totalCoinsCount < coinsCount && pipeIndicesContainingCoins.Count > 0)
            {
                var rnd = Random.Range(0, pipeIndicesContainingCoins.Count);
                var randomPipeIndex = pipeIndicesContainingCoins[rnd];
                pipesSegmentsCount[randomPipeIndex]++;
                pipesCoinsCount[randomPipeIndex]++;
                totalCoinsCount += 1;
            }
            // This is the exact planned total, which later power-up spawns keep unchanged by
            // moving coins rather than removing them.
            maxCoinsCount = totalCoinsCount;
            totalObstaclesCount = 0;

            var poolPipeCount = pipeCount;
            // Finite levels never need more pieces than they have obstacles.
            if (!levelDescriptor.IsInfiniteRace())
            {
                poolPipeCount = Math.Min(pipeCount, levelDescriptor.ObstaclesCount);
            }
            pipes = new Pipe[poolPipeCount];
            for (int i = 0; i < pipes.Length; i++)
            {
                var pipe = pipes[i] = Instantiate(pipePrefab);
                pipe.Initialize(worldDescriptor.PipeMaterial, gameState, pipeItemGenerator, levelDescriptor.MinCurveRadius,
                    levelDescriptor.MaxCurveRadius, levelDescriptor.ObstaclesDistance);
                pipe.transform.SetParent(transform, false);

                // The first piece is always free of obstacles, so the player starts in open pipe.
                GeneratePipe(pipe, i > 0 && doesGenerateObstacles);

                if (i > 0)
                {
                    pipe.AlignWith(pipes[i - 1]);
                    if (i > 1)
                    {
                        // Items are generated on a piece only once its successor exists and is
                        // aligned. The first piece gets none here.
                        pipes[i - 1].GenerateItems(pipe);
                    }
                }
            }

            AlignNextPipeWithOrigin();

            // Lowering the system by the front piece's curve radius puts the player's path at the
            // parent's origin.
            transform.localPosition = new Vector3(0, -pipes[0].CurveRadius);

            return pipes[0];
        }

        /// <summary>
        /// Greedily hands coins to the longest planned pieces first. Each piece can hold its
        /// segment count minus twice the obstacle clearance; for example, 12 segments with a
        /// clearance of 3 gives 6. A piece is taken only if it reaches minCoinsInPipe and does not
        /// push the total past the target. Otherwise it is skipped and the next one is tried.
        /// Returns the coins placed, which can fall short of the target.
        /// </summary>
        private int GenerateCoins(List<int> parFreeIndicesForCoinsGeneration, List<int> parPipeIndicesContainingCoins, int parDescriptorCoinsCount)
        {
            // A copy is sorted so the caller's list keeps its order and stays usable for a second
            // pass.
            var freeIndicesForCoinGeneration = new List<int>(parFreeIndicesForCoinsGeneration);
            freeIndicesForCoinGeneration.Sort((parIndex1, parIndex2) => pipesSegmentsCount[parIndex2].CompareTo(pipesSegmentsCount[parIndex1]));
            int totalCoinsCount = 0;
            while (totalCoinsCount < parDescriptorCoinsCount && freeIndicesForCoinGeneration.Count > 0)
            {
                var index = freeIndicesForCoinGeneration[0];
                var segmentsCount = pipesSegmentsCount[index];
                var minimumSegmentsCountRequiredByCoin = pipeItemGenerator.GetMinimumSegmentsFromObstacle();
                var coinsCount = Math.Max((int)Math.Floor(segmentsCount - 2f * minimumSegmentsCountRequiredByCoin), 0);
                if (totalCoinsCount + coinsCount <= parDescriptorCoinsCount && coinsCount >= minCoinsInPipe)
                {
                    pipesCoinsCount[index] = coinsCount;

                    totalCoinsCount += coinsCount;

                    parPipeIndicesContainingCoins.Add(index);
                }

                freeIndicesForCoinGeneration.RemoveAt(0);
            }
            return totalCoinsCount;
        }

        /// <summary>
        /// The pieces must be shifted before realigning, and the new back piece must be aligned
        /// before items go on the piece in front of it, because GenerateItems depends on the
        /// following piece.
        /// </summary>
        public Pipe SetupNextPipe(bool parIsEndOfTunnel)
        {
            currentPipeIndex++;
            LocatorService.Get<PowerUpsService>().UpdatePowerUps(currentPipeIndex);

            pipes[0].Clean();
            ShiftPipes();

            AlignNextPipeWithOrigin();

            var lastPipe = pipes[pipes.Length - 1];
            var secondToLastPipe = pipes[pipes.Length - 2];
            // An ObstaclesCount of 0 means obstacles keep coming with no limit.
            var shouldGenerateObstacles = doesGenerateObstacles &&
                (totalObstaclesCount < levelDescriptor.ObstaclesCount || levelDescriptor.ObstaclesCount == 0);
            GeneratePipe(lastPipe, shouldGenerateObstacles);
            lastPipe.AlignWith(secondToLastPipe);
            secondToLastPipe.GenerateItems(lastPipe);

            foreach (var powerUpType in gameState.ActivePowerUps.Keys)
            {
                var state = gameState.ActivePowerUps[powerUpType];

                // The recycled piece's absolute index is currentPipeIndex plus its position in the
                // pool, so active power-ups decide per piece whether they still cover it.
                ApplyPowerUpEffects(lastPipe, currentPipeIndex + pipes.Length - 1, powerUpType, state);
            }

            if (parIsEndOfTunnel)
            {
                pipes[pipes.Length - 1].AddTunnelEnd(tunnelEndPrefab);
            }

            transform.localPosition = new Vector3(0, -pipes[0].CurveRadius);

            return pipes[0];
        }

        /// <summary>
        /// Sums the planned coins of obstacle entries before the given index, clamped to the plan's
        /// length. Infinite races have no plan and always return 0.
        /// </summary>
        public int GetCoinsCountInPreviousPipes(int parCurrentPipeIndex)
        {
            int coins = 0;
            if (!levelDescriptor.IsInfiniteRace())
            {
                for (int i = 0; i < parCurrentPipeIndex && i < pipesCoinsCount.Length; i++)
                {
                    coins += pipesCoinsCount[i];
                }
            }
            return coins;
        }

        public void DecreaseObstaclesDistance()
        {
            // Frame-rate independent. Every piece is shrunk toward minObstaclesDistance but never
            // below it.
            float diff = obstaclesDistanceDecreaseOnMaxSpeed * Time.deltaTime;
            foreach (var pipe in pipes)
            {
                pipe.ObstaclesDistance = Math.Max(pipe.ObstaclesDistance - diff, minObstaclesDistance);
            }
        }

        private void GeneratePipe(Pipe parPipe, bool parGenerateRandomObstacle)
        {
            // This random length only remains for pieces beyond the plan or in infinite races.
            var segmentCount = Random.Range(levelDescriptor.MinCurveSegmentCount, levelDescriptor.MaxCurveSegmentCount + 1);
            var coinsCount = 0;

            var powerUpsCount = 0;
            if (parGenerateRandomObstacle)
            {
                bool isFinalPipe = false;
                if (totalObstaclesCount < levelDescriptor.ObstaclesCount)
                {
                    segmentCount = pipesSegmentsCount[totalObstaclesCount];
                    coinsCount = pipesCoinsCount[totalObstaclesCount];
                    // Within the last powerUpForbiddenTunnelEndPipeCount planned obstacles, no
                    // power-up is placed.
                    isFinalPipe = totalObstaclesCount >= levelDescriptor.ObstaclesCount - powerUpForbiddenTunnelEndPipeCount;
                }
                // A power-up needs more than the clearance on both sides of the obstacle.
                bool hasEnoughSegments = segmentCount > 2 * pipeItemGenerator.GetMinimumSegmentsFromObstacle();
                powerUpsCount = hasEnoughSegments && !isFinalPipe && IsGeneratingPowerUp() ? 1 : 0;

                // In finite levels a power-up takes one coin slot from this piece. That coin moves
                // to a random later piece that already has coins and lengthens it by one segment,
                // so maxCoinsCount stays reachable. With no such later piece, the power-up is
                // dropped instead.
                if (!levelDescriptor.IsInfiniteRace() && powerUpsCount > 0 && coinsCount > 0)
                {
                    var availableIndices = new List<int>();
                    for (int i = totalObstaclesCount + 1; i < pipesCoinsCount.Length; i++)
                    {
                        if (pipesCoinsCount[i] > 0)
                        {
                            availableIndices.Add(i);
                        }
                    }
                    if (availableIndices.Count == 0)
                    {
                        powerUpsCount = 0;
                    }
                    else
                    {
                        coinsCount = pipesCoinsCount[totalObstaclesCount] = pipesCoinsCount[totalObstaclesCount] - 1;
                        var rnd = Random.Range(0, availableIndices.Count);
                        var coinPipeIndex = availableIndices[rnd];
                        pipesSegmentsCount[coinPipeIndex]++;
                        pipesCoinsCount[coinPipeIndex]++;
                    }
                }
            }
            else
            {
                // This is the opening piece before any obstacle. Its length scales with the start
                // speed, for example 6 × 5 = 30 segments on the first normal level of the first
                // world, otherwise 4 × 5 = 20.
                if (totalObstaclesCount == 0)
                {
                    var ratio = levelDescriptor.Id.WorldId == World.FIRST_ID && levelDescriptor.Id.WorldLevelId == LevelDescriptor.FIRST_ID && levelDescriptor.LevelType == LevelType.NORMAL ? 6 : 4;
                    segmentCount = (int)(levelDescriptor.StartVelocity * ratio);
                }
            }

            GeneratePipe(parPipe, parGenerateRandomObstacle, segmentCount, coinsCount, powerUpsCount);
        }

        private void GeneratePipe(Pipe parPipe, bool parGenerateRandomObstacle, int parSegmentsCount, int parCoinsCount, int parPowerUpsCount)
        {
            ObstacleDescriptor obstacleDescriptor = null;
            if (parGenerateRandomObstacle)
            {
                obstacleDescriptor = GetRandomObstacleDescriptor();
            }

            parPipe.Generate(obstacleDescriptor, parSegmentsCount, parCoinsCount, parPowerUpsCount, areObstaclesRotating);

            if (parGenerateRandomObstacle)
            {
                // The cursor advances only for obstacle pieces, so open pieces never use up plan
                // entries.
                totalObstaclesCount++;
            }
        }

        /// <summary>
        /// Weighted random pick by Chance. For example, with chances 1 and 3 and a roll of 2.5, the
        /// running sums are 1 and 4, so the second descriptor wins. Under NO_DUPLICATES the
        /// previous obstacle is left out of the draw. It returns null when nothing is eligible, in
        /// which case the piece gets no obstacle descriptor.
        /// </summary>
        private ObstacleDescriptor GetRandomObstacleDescriptor()
        {
            float totalDescriptorsChance = 0.0f;

            var availableObstacleDescriptors = new List<ObstacleDescriptor>();
            var generationStrategy = levelDescriptor.ObstacleGenerationStrategy;
            foreach (var descriptor in levelDescriptor.ObstacleDescriptors)
            {
                // Only add unique obstacle descriptors
                if (lastGeneratedObstacle == null || generationStrategy != ObstacleGenerationStrategy.NO_DUPLICATES || descriptor.Obstacle != lastGeneratedObstacle)
                {
                    totalDescriptorsChance += descriptor.Chance;
                    availableObstacleDescriptors.Add(descriptor);
                }
                else
                {
                    Debug.Log("Skipped this one " + descriptor);
                }
            }

            var random = Random.Range(0.0f, totalDescriptorsChance);
            totalDescriptorsChance = 0.0f;
            ObstacleDescriptor validDescriptor = null;
            foreach (var descriptor in availableObstacleDescriptors)
            {
                totalDescriptorsChance += descriptor.Chance;
                if (random < totalDescriptorsChance)
                {
                    validDescriptor = descriptor;
                    break;
                }
            }

            lastGeneratedObstacle = validDescriptor != null ? validDescriptor.Obstacle : null;

            return validDescriptor;
        }

        private void ApplyPowerUpEffects(Pipe parPipe, int parPipeIndex, PowerUpType parPowerUpType, PowerUpState parPowerUpState)
        {
            // Activity is judged against the absolute piece index, so one power-up can cover some
            // pooled pieces and not others.
            var isPowerUpActive = parPowerUpState.IsStillActive(parPipeIndex);

            switch (parPowerUpType)
            {
                case PowerUpType.INVINCIBILITY:
                case PowerUpType.SHIELD:
                    parPipe.UpdateBreakableState(isPowerUpActive);
                    break;
                case PowerUpType.COIN_MAGNET:
                    parPipe.UpdateCoinMagnetEffect(isPowerUpActive);
                    break;
                case PowerUpType.OBSTACLES_FREEZE:
                    parPipe.UpdateFreezeEffect(isPowerUpActive);
                    break;
                // These types have no per-piece visual or physics change here.
                case PowerUpType.SMALL_BALL:
                case PowerUpType.LOW_SPEED:
                case PowerUpType.GAIN_COINS:
                case PowerUpType.NONE:
                    break;
                default:
                    Debug.LogError("Power-up type " + parPowerUpType + " is not handled!");
                    break;
            }
        }

        /// <summary>
        /// Rotates the pool left by one, and the old front piece becomes the back piece that gets
        /// regenerated.
        /// </summary>
        private void ShiftPipes()
        {
            var firstPipe = pipes[0];
            for (int i = 1; i < pipes.Length; i++)
            {
                pipes[i - 1] = pipes[i];
            }

            pipes[pipes.Length - 1] = firstPipe;
        }

        /// <summary>
        /// The other pieces are briefly parented to the front piece so that moving it to the origin
        /// carries the whole chain rigidly. They are then returned to this transform, and
        /// SetParent's default keeps their world poses.
        /// </summary>
        private void AlignNextPipeWithOrigin()
        {
            var firstPipeTransform = pipes[0].transform;
            for (int i = 1; i < pipes.Length; i++)
            {
                pipes[i].transform.SetParent(firstPipeTransform);
            }

            firstPipeTransform.localPosition = Vector3.zero;
            firstPipeTransform.localRotation = Quaternion.identity;

            for (int i = 1; i < pipes.Length; i++)
            {
                pipes[i].transform.SetParent(transform);
            }
        }

        /// <summary>
        /// Rebuilds one piece as a short, empty, obstacle-free stretch without advancing the
        /// obstacle cursor. The whole chain is then realigned from piece 0, and the next piece's
        /// obstacle is disabled.
        /// </summary>
        public void ResetPipe(int parPipeIndex)
        {
            GeneratePipe(pipes[parPipeIndex], false, 5, 0, 0);

            for (int i = 0; i < pipes.Length - 1; i++)
            {
                pipes[i + 1].AlignWith(pipes[i]);
            }

            transform.localPosition = new Vector3(0, -pipes[parPipeIndex].CurveRadius);

            if (parPipeIndex < pipes.Length - 1)
            {
                pipes[parPipeIndex + 1].DisableObstacle();
            }
        }

        /// <summary>
        /// Because of short-circuiting, the random roll, and with it the rising chance, only
        /// happens when every other condition already allows a power-up. At most one power-up
        /// exists in the pool at a time.
        /// </summary>
        private bool IsGeneratingPowerUp()
        {
            bool isPipeObstaclePowerUp = false;
            foreach (var pipe in pipes)
            {
                if (pipe != null && pipe.PowerUpsCount > 0)
                {
                    isPipeObstaclePowerUp = true;
                    break;
                }
            }

            return levelDescriptor.PowerUpTypes.Count > 0 &&
                gameState.ActivePowerUps.Count == 0 &&
                gameState.StopCause == GameState.StopGameCause.NONE &&
                !isPipeObstaclePowerUp &&
                powerUpRandomGenerator.ShouldGeneratePowerUp();
        }

        private void OnPowerUpCollected(PowerUpCollectedEvent parPowerUpCollectedEvent)
        {
            var playerVelocity = parPowerUpCollectedEvent.PlayerVelocity;

            var powerUpService = LocatorService.Get<PowerUpsService>();
            var powerUpType = powerUpService.GetRandomPowerUpType(playerVelocity);
            var affectedPipeCount = powerUpService.GetAffectedPipesCount(powerUpType);

            LocatorService.Get<AudioService>().PlayPowerUpSound(powerUpType);

            // For the coin magnet, the duration is stretched until it spans affectedPipeCount
            // pieces that hold coins, with coinless pieces in between also counted. For example,
            // with 2 and coins [0, 5, 0, 3] from the start index, the result is 4 pieces. The
            // count is capped at the end of the plan.
            var correctedAffectedPipeCount = 0;
            if (powerUpType == PowerUpType.COIN_MAGNET)
            {
                for (int i = 0, index = currentPipeIndex - 1; i < affectedPipeCount && index < pipesCoinsCount.Length; index++)
                {
                    if (pipesCoinsCount[index] > 0)
                    {
                        i++;
                    }
                    correctedAffectedPipeCount++;
                }
            }
            else
            {
                correctedAffectedPipeCount = affectedPipeCount;
            }

            powerUpService.StartPowerUp(powerUpType, currentPipeIndex, correctedAffectedPipeCount);
        }

        void Update()
        {
            UpdatePipeCollision();
        }

        void UpdatePipeCollision()
        {
            if (pipes == null) return;

            for (var i = 0; i < pipes.Length; i++)
            {
                var pipe = pipes[i];
                // Runs every frame, and only the two front pieces, where the player can be, check
                // collisions.
                pipe.isPipeCollisionEnabled = i < 2;
            }
        }

        private void OnPowerUpEffect(PowerUpEffectEvent parPowerUpEffectEvent)
        {
            if (parPowerUpEffectEvent.Type == PowerUpEffectEvent.EventType.STARTED)
            {
                // Each pooled piece gets the new power-up judged against its own absolute index.
                for (int i = 0; i < pipes.Length; i++)
                {
                    var pipe = pipes[i];
                    var index = currentPipeIndex + i;

                    ApplyPowerUpEffects(pipe, index, parPowerUpEffectEvent.PowerUpType, parPowerUpEffectEvent.PowerUpState);
                }
            }
            else if (parPowerUpEffectEvent.Type == PowerUpEffectEvent.EventType.STOPPED)
            {
                foreach (var pipe in pipes)
                {
                    // On stop, the effect is removed from every piece without checking indices.
                    pipe.RemoveEffect(parPowerUpEffectEvent.PowerUpType);
                }
            }
        }

        /// <summary>
        /// Counts obstacle pieces generated so far, which is also the next plan entry to be used.
        /// </summary>
        public int TotalObstaclesCount => totalObstaclesCount;

        public int MaxCoinsCount => maxCoinsCount;
    }
}
