/*
 * Builds one section of a curved tube as a torus-segment mesh, attaches it end to end with the
 * previous section, and owns that section's pooled obstacle and pickup items. Initialize supplies
 * the material, game state and size limits. Generate then clears the old contents, picks a curve
 * radius, builds vertices, triangles, UVs and normals, and can take an obstacle from the pool at a
 * random tube angle. AlignWith attaches the section to the prior one, and GenerateItems passes the
 * coin and power-up counts to the item generator. Each frame Update spins the obstacle unless the
 * game is paused or lost or the obstacle is frozen, and the power-up methods switch magnet, freeze
 * and breakable effects on the obstacle and coins.
 */
using System.Collections.Generic;
using UnityEngine;
using Tordalor.Utils;
using Tordalor.PipeItems;
using Tordalor.Levels;
using Tordalor.Services;

namespace Tordalor.Pipes
{
    [RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
    public class Pipe : MonoBehaviour
    {
        /// <summary>
        /// Radius of the tube itself, used as the minor radius in GetPointOnTorus.
        /// </summary>
        [SerializeField]
        private float pipeRadius;

        /// <summary>
        /// Number of quads around the tube's circumference; it is also the step count for ring
        /// rotations and obstacle angles.
        /// </summary>
        [SerializeField]
        private int pipeSegmentCount;

        [SerializeField]
        private MeshRenderer meshRenderer;

        private GameState gameState;
        /// <summary>
        /// Bounds for the random curveRadius chosen on each Generate.
        /// </summary>
        private float minCurveRadius;
        private float maxCurveRadius;
        /// <summary>
        /// Arc length along the centre line covered by each curve segment; together with
        /// curveRadius it fixes the angle per segment in SetVertices.
        /// </summary>
        private float obstaclesDistance;

        /// <summary>
        /// Major radius of the torus section, chosen again by every Generate.
        /// </summary>
        private float curveRadius;
        private int curveSegmentCount;

        private Mesh mesh;

        private Vector3[] vertices;
        private int[] triangles;
        private Vector2[] uv;

        /// <summary>
        /// Total sweep of the pipe in degrees, computed in SetVertices and read by AlignWith on the
        /// next pipe and by AddTunnelEnd.
        /// </summary>
        private float curveAngle;

        //The rotation of the first ring relative to the previous pipe
        private float relativeRotation;

        //The rotation of the first ring relative to the first pipe of the level
        private float cumulativeRotation;

        private PipeObstacle obstacle;
        private float obstacleRotationAngle;
        private float obstacleRotationSpeed;

        private Transform chosenObstaclePassage;

        private PipeItemGenerator pipeItemGenerator;
        private int coinsCount;
        private int powerUpsCount;

        /// <summary>
        /// Starts at coinsCount and counts down as coins are taken, never going below zero.
        /// </summary>
        private int remainingCoinsCount;

        private List<PipeItem> pipeItems;

        private Vector2 initialTiling;

        /// <summary>
        /// Kept so that coins added later through AddPipeItem get the same magnet state as the
        /// coins already present.
        /// </summary>
        private bool isCoinMagnetEnabled;
        private bool isObstacleFrozen;
        /// <summary>
        /// Read by PipeObstacle.LateUpdate to decide whether collision checks run for this pipe's
        /// obstacle.
        /// </summary>
        public bool isPipeCollisionEnabled;

        /// <summary>
        /// Must run before Generate, because the mesh build reads the radius bounds and obstacle
        /// spacing set here; until gameState is set, Update does nothing.
        /// </summary>
        public void Initialize(Material parMaterial, GameState parGameState, PipeItemGenerator parPipeItemGenerator, float parMinCurveRadius, float parMaxCurveRadius, float parObstaclesDistance)
        {
            meshRenderer.material = parMaterial;
            gameState = parGameState;
            pipeItemGenerator = parPipeItemGenerator;

            minCurveRadius = parMinCurveRadius;
            maxCurveRadius = parMaxCurveRadius;
            obstaclesDistance = parObstaclesDistance;
        }

        /// <summary>
        /// The mesh is created once here and rebuilt in place by each Generate through Clear.
        /// </summary>
        private void Awake()
        {
            mesh = new Mesh();
            GetComponent<MeshFilter>().mesh = mesh;
            mesh.name = "Pipe";

            pipeItems = new List<PipeItem>();
        }

        /// <summary>
        /// Speed is applied in degrees per frame about the obstacle's local X axis, which
        /// Initialize aligns with the tube's tangent, so the obstacle spins around the tube.
        /// </summary>
        private void Update()
        {
            // Nothing moves without a game state, while paused, or after a loss.
            if(gameState == null || gameState.IsPaused ||
                gameState.StopCause == GameState.StopGameCause.LOST)
            {
                return;
            }

            // Frozen obstacles and speeds within 0.001 of zero are left still; the step is not
            // scaled by frame time.
            if(obstacle != null && !isObstacleFrozen && !MathUtils.Equals(obstacleRotationSpeed, 0.0f, 0.001f))
            {
                obstacle.transform.Rotate(obstacleRotationSpeed, 0.0f, 0.0f);
            }
        }

        private void OnDestroy()
        {
            Clean();
        }

        /// <summary>
        /// Rebuilds the pipe for reuse. Vertices must come before triangles and UVs, because
        /// SetVertices also sets curveAngle and SetUV sizes its array from vertices.
        /// </summary>
        public void Generate(ObstacleDescriptor parObstacleDescriptor, int parSegmentsCount, int parCoinsCount, int parPowerUpsCount, bool parIsObstacleRotating)
        {
            Clean();

            // Random.Range with float arguments is inclusive of both bounds.
            curveRadius = Random.Range(minCurveRadius, maxCurveRadius);
            curveSegmentCount = parSegmentsCount;

            coinsCount = parCoinsCount;
            remainingCoinsCount = parCoinsCount;
            powerUpsCount = parPowerUpsCount;

            mesh.Clear();
            SetVertices();
            SetTriangles();
            SetUV();
            // Normals are computed after vertices and triangles are both assigned.
            mesh.RecalculateNormals();

            // Runs before the new obstacle is parented, so the obstacle fetched below is not among
            // the children destroyed.
            for(int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            if(parObstacleDescriptor != null)
            {
                var poolingService = LocatorService.Get<ObjectPoolingService>();
                var obstacle = poolingService.GetPooledInstance<PipeObstacle>(parObstacleDescriptor.Obstacle, transform, true);

                // Picks the centre of one tube segment: integer Random.Range excludes its top, so
                // with 10 segments a roll of 3 gives (3 + 0.5) * 36 = 126 degrees.
                float obstacleRotationAngle = (Random.Range(0, PipeSegmentCount) + 0.5f) * 360.0f / PipeSegmentCount;
                // Angle of one curve segment, so the obstacle sits at the end of the first ring; a
                // 57.3-degree pipe of 5 segments gives about 11.5 degrees.
                float curveRotation = CurveAngle / CurveSegmentCount;

                this.obstacleRotationAngle = obstacleRotationAngle;
                obstacle.Initialize(this, curveRotation, obstacleRotationAngle);

                this.obstacle = obstacle;
                // Zero when rotation is off, otherwise the descriptor speed; Random.Range(0, 2)
                // returns 0 or 1, so the direction flips half the time.
                obstacleRotationSpeed = parIsObstacleRotating ? parObstacleDescriptor.RotationSpeed : 0.0f;
                if(Random.Range(0, 2) == 1)
                {
                    obstacleRotationSpeed = - obstacleRotationSpeed;
                }
            }
        }

        /// <summary>
        /// Must follow Generate so that the counts are current; the generator receives both this
        /// pipe and the next one.
        /// </summary>
        public void GenerateItems(Pipe parNextPipe)
        {
            var itemsToGenerate = new Dictionary<PipeItemType, int>();
            itemsToGenerate.Add(PipeItemType.COIN, coinsCount);
            itemsToGenerate.Add(PipeItemType.POWER_UP, powerUpsCount);

            pipeItemGenerator.GenerateItems(itemsToGenerate, this, parNextPipe);
        }

        /// <summary>
        /// Called by Generate and OnDestroy; clearing the flags means a reused pipe starts without
        /// freeze or magnet, and each tracked item is reset and pooled before the list is emptied.
        /// </summary>
        public void Clean()
        {
            isObstacleFrozen = false;
            isCoinMagnetEnabled = false;

            //Return obstacle child to pooling service
            if(obstacle != null)
            {
                // The obstacle is reset before it goes back to the pool, so it returns with its
                // normal material, unfrozen, and with its doughnut reattached.
                obstacle.Reset();
            }

            var poolingService = LocatorService.Get<ObjectPoolingService>();
            poolingService.ReturnPooledObject<PipeObstacle>(obstacle);

            foreach(var pipeItem in pipeItems)
            {
                pipeItem.Reset();
                poolingService.ReturnPooledObject<PipeItem>(pipeItem);
            }

            obstacle = null;
            pipeItems.Clear();
        }

        public void AddTunnelEnd(TunnelEnd parTunnelEndPrefab)
        {
            // The tunnel end is placed at the full CurveAngle, the far end of this pipe.
            TunnelEnd tunnelEnd = Instantiate<TunnelEnd>(parTunnelEndPrefab);
            tunnelEnd.Position(this, CurveAngle);
        }

        /// <summary>
        /// Places this pipe so that its first ring meets the last ring of parPipe, turned about the
        /// tube axis by whole segment steps; cumulativeRotation chains these turns from the level's
        /// first pipe.
        /// </summary>
        public void AlignWith(Pipe parPipe)
        {
            // Integer Random.Range excludes its top, so with curveSegmentCount 5 and
            // pipeSegmentCount 10 the result is 0, 36, 72, 108 or 144 degrees.
            relativeRotation = Random.Range(0, curveSegmentCount) * 360.0f / pipeSegmentCount;
            cumulativeRotation = relativeRotation + parPipe.cumulativeRotation;

            Transform t = transform;
            t.SetParent(parPipe.transform, false);
            t.localPosition = Vector3.zero;
            // The mesh sweeps from +Y towards +X as u grows, which is a clockwise turn about Z, so
            // a negative Z rotation by the previous pipe's sweep points local Y at its end.
            t.localRotation = Quaternion.Euler(0f, 0f, -parPipe.curveAngle);
            // Moves out to the previous pipe's centre line, where its last ring is centred.
            t.Translate(0f, parPipe.curveRadius, 0f);
            // Local X is the tube's tangent at this point, so this spins the pipe about the shared
            // axis.
            t.Rotate(relativeRotation, 0f, 0f);
            // Steps back by this pipe's own radius, so its torus centre lies behind the junction
            // and its u = 0 ring lands on the junction.
            t.Translate(0f, -curveRadius, 0f);

            // SetParent keeps the world pose by default, so the pipe leaves the previous pipe's
            // hierarchy without moving; its scale is then reset.
            t.SetParent(parPipe.transform.parent);
            t.localScale = Vector3.one;
        }

        /// <summary>
        /// Each quad owns four vertices, laid out as in SetVertices, giving triangles (v, v+2, v+1)
        /// and (v+1, v+2, v+3); 10 by 5 segments make 50 quads and 300 indices.
        /// </summary>
        private void SetTriangles()
        {
            triangles = new int[pipeSegmentCount * curveSegmentCount * 6];

            for (int t = 0, v = 0; t < triangles.Length; t += 6, v += 4)
            {
                triangles[t] = v;
                triangles[t + 1] = triangles[t + 4] = v + 2;
                triangles[t + 2] = triangles[t + 3] = v + 1;
                triangles[t + 5] = v + 3;
            }

            mesh.triangles = triangles;
        }

        /// <summary>
        /// Vertices are stored per quad, ring by ring, and ring r (counted from 1) starts at (r-1)
        /// * pipeSegmentCount * 4. Within a quad, slots 0 and 1 lie on the near ring at successive
        /// tube angles, and slots 2 and 3 at the same angles on the far ring.
        /// </summary>
        private void SetVertices()
        {
            vertices = new Vector3[curveSegmentCount * pipeSegmentCount * 4];
            // Angle in radians whose arc on the centre line equals obstaclesDistance: a distance
            // of 2 and a radius of 10 give 0.2, so 5 segments sweep 1 radian, about 57.3 degrees.
            float uStep = obstaclesDistance / curveRadius;

            curveAngle = uStep * curveSegmentCount * Mathf.Rad2Deg;
            CreateFirstQuadRing(uStep);

            int uvStep = pipeSegmentCount * 4;
            // Ring 1 is built separately because it has no previous ring to copy; ring r ends at u
            // = r * uStep.
            for (int ring = 2, i = uvStep; ring <= curveSegmentCount; ring++, i += uvStep)
            {
                CreateQuadRing(ring * uStep, i);
            }

            mesh.vertices = vertices;
        }

        /// <summary>
        /// U runs around the tube and V along the curve, each from 0 to 1 over the whole pipe; with
        /// 10 by 5 segments, quad 23 is tube step 3 of ring 2 and maps to (0.3, 0.4) through (0.4,
        /// 0.6).
        /// </summary>
        private void SetUV()
        {
            uv = new Vector2[vertices.Length];

            float uStep = (1.0f / PipeSegmentCount);
            float vStep = (1.0f / CurveSegmentCount);

            for (int i = 0; i < uv.Length; i += 4)
            {
                int quadIndex = i / 4;
                int u = quadIndex % PipeSegmentCount;
                int v = quadIndex / PipeSegmentCount;

                float u1 = u * uStep;
                float v1 = v * vStep;
                    
                uv[i].Set(u1, v1);
                uv[i + 1].Set(u1 + uStep, v1);
                uv[i + 2].Set(u1, v1 + vStep);
                uv[i + 3].Set(u1 + uStep, v1 + vStep);
            }

            mesh.uv = uv;
        }

        //Link the quad ring to his previous one
        private void CreateQuadRing(float u, int i)
        {
            // Here u is the far edge's angle and i the index of this ring's first vertex;
            // near-edge points are copied from slots 2 and 3 one ring back, so adjacent rings
            // share exact positions.
            float vStep = 2.0f * Mathf.PI / PipeSegmentCount;
            int ringOffset = PipeSegmentCount * 4;

            // Each far-edge point is reused as the start of the next quad, so each angle is
            // evaluated once per ring.
            Vector3 vertex = GetPointOnTorus(u, 0f);
            for (int v = 1; v <= PipeSegmentCount; v++)
            {
                //Reuse the points from the previous ring to make the link
                vertices[i] = vertices[i - ringOffset + 2];
                vertices[i + 1] = vertices[i - ringOffset + 3];
                vertices[i + 2] = vertex;
                vertices[i + 3] = (vertex = GetPointOnTorus(u, v * vStep));
                i += 4;
            }
        }

        private void CreateFirstQuadRing(float parUStep)
        {
            // Builds ring 1 between u = 0 and u = parUStep, computing both edges, since there is
            // no earlier ring to copy from.
            float vStep = 2.0f * Mathf.PI / PipeSegmentCount;

            Vector3 vertexA = GetPointOnTorus(0, 0);
            Vector3 vertexB = GetPointOnTorus(parUStep, 0);
            for (int v = 1, i = 0; v <= PipeSegmentCount; v++)
            {
                vertices[i] = vertexA;
                vertices[i + 1] = vertexA = GetPointOnTorus(0, v * vStep);
                vertices[i + 2] = vertexB;
                vertices[i + 3] = vertexB = GetPointOnTorus(parUStep, v * vStep);

                i += 4;
            }
        }

        //https://en.wikipedia.org/wiki/Torus
        private Vector3 GetPointOnTorus(float parU, float v)
        {
            // parU is the angle along the curve and v the angle around the tube; u = 0 and v = 0
            // give (0, curveRadius + pipeRadius, 0), the outer edge of the first ring.
            Vector3 point;

            //Contained circle's radius
            float r = curveRadius + pipeRadius * Mathf.Cos(v);

            //Swap sin and cos to give pipe an orientation (pipe test ring shows counter clockwise at z positive)...
            point.x = r * Mathf.Sin(parU);
            point.y = r * Mathf.Cos(parU);
            point.z = pipeRadius * Mathf.Sin(v);

            return point;
        }

        //Called by the object generator for pipe items. Don't changed the return until all objects are generated
        public float GetPassageAngle()
        {
            // Needs an obstacle to exist; the obstacle keeps its first random choice, so every
            // call returns the same angle.
            return obstacle.GetRandomPassageAngle();
        }

        public void AddPipeItem(PipeItem parPipeItem)
        {
            if(parPipeItem.GetPipeElementType() == PipeItemType.COIN && isCoinMagnetEnabled)
            {
                ((Coin)parPipeItem).UpdateMagnet(true);
            }
            pipeItems.Add(parPipeItem);
        }

        public void DisableObstacle()
        {
            // The doughnut is pulled back under the hidden obstacle instead of staying under the
            // pipe.
            if(obstacle != null)
            {
                obstacle.gameObject.SetActive(false);
                obstacle.ResetDoughnut();
            }
        }
        public void DecrementRemainingCoinsCount()
        {
            // Stays at zero, so extra calls after all coins are taken change nothing.
            if(remainingCoinsCount > 0)
            {
                remainingCoinsCount--;
            }
        }

        public void UpdateFreezeEffect(bool parIsActive)
        {
            // The flag stops Update's rotation, while the obstacle separately updates its
            // doughnut's frozen look.
            isObstacleFrozen = parIsActive;
            if(obstacle != null)
            {
                obstacle.UpdateFreezeEffect(parIsActive);
            }
        }

        public void UpdateBreakableState(bool parIsActive)
        {
            if(obstacle != null)
            {
                obstacle.UpdateBreakableState(parIsActive);
            }
        }

        public void UpdateCoinMagnetEffect(bool parIsActive)
        {
            isCoinMagnetEnabled = parIsActive;
            foreach(var pipeItem in pipeItems)
            {
                if(pipeItem.GetPipeElementType() == PipeItemType.COIN)
                {
                    ((Coin)pipeItem).UpdateMagnet(parIsActive);
                }
            }
        }

        public void RemoveEffect(PowerUpType parPowerUpType)
        {
            // Invincibility and shield both end the breakable state; any other power-up type is
            // left untouched.
            switch(parPowerUpType)
            {
                case PowerUpType.INVINCIBILITY:
                case PowerUpType.SHIELD:
                    UpdateBreakableState(false);
                    break;

                case PowerUpType.COIN_MAGNET:
                    UpdateCoinMagnetEffect(false);
                    break;

                case PowerUpType.OBSTACLES_FREEZE:
                    UpdateFreezeEffect(false);
                    break;
            }
        }

        public float CurveRadius {  get { return curveRadius; }}
        public float CurveAngle { get { return curveAngle; }}
        public float RelativeRotation { get { return relativeRotation; }}

        public int CurveSegmentCount { get { return curveSegmentCount; } }
        public int PipeSegmentCount { get { return pipeSegmentCount; } }

        public float ObstacleRotationAngle { get { return obstacleRotationAngle; } }
        public float ObstacleRotationSpeed { get { return obstacleRotationSpeed; } }

        /// <summary>
        /// A new value only takes effect at the next Generate, which rebuilds the vertices from it.
        /// </summary>
        public float ObstaclesDistance { get { return obstaclesDistance; } set { obstaclesDistance = value; } }

        public int PowerUpsCount { get { return powerUpsCount; } }
        public int RemainingCoinsCount { get { return remainingCoinsCount; } }
    }
}
