/*
 * Drives the player's ball each frame while a game runs unpaused and unstopped. It accelerates
 * velocity toward a fixed cap, accumulates distance, and turns touch or mouse drags into sideways
 * rotation of the avatar and camera pivots. Initialize must run before play: Update does nothing
 * while gameState is null, and it reads options and avatarSkin. Event listeners are added in Awake
 * and removed in OnDestroy. Power-ups change velocity gradually through a coroutine that adds
 * fixed steps every 0.1 seconds, and their STOPPED event undoes the amount stored on the power-up
 * state. Obstacle hits use up a shield, are ignored under invincibility, and otherwise raise a
 * lost game-over.
 */
using System;
using System.Collections;
using Tordalor.Audio;
using Tordalor.Events;
using Tordalor.Levels;
using Tordalor.Services;
using Tordalor.UI;
using Tordalor.Utils;
using UnityEngine;

namespace Tordalor {
    public class Player : MonoBehaviour {
        [SerializeField]
        private float rotationVelocity;
        
        [SerializeField]
        private AvatarEffects avatarEffects;

        [SerializeField]
        private Transform avatarRotater;

        [SerializeField]
        private Transform cameraRotater;

        [SerializeField]
        private Transform cameraEndGameRotater;

        [SerializeField]
        [Range(0.1f, 1f)]
        private float defaultTouchSensibility;
        
        [SerializeField]
        private float mobileTouchSensibilityScaling;

        [SerializeField]
        private JumpController jumpController;

        [SerializeField]
        private bool isJumpEnabled;
        
        [SerializeField]
        private bool doesGroundOnTouch;

        [SerializeField]
        private float maxSidewayRotationAngle;
        
        [SerializeField]
        [Header("Active power-up particles")]
        private PowerUpActiveEffect powerUpActiveEffect;
        
        /// <summary>
        /// Threshold in pipes before a power-up ends. At or below it the active-effect particles
        /// play their explosion, as checked in the PROGRESS branch.
        /// </summary>
        [SerializeField]
        private int remainingPipesCountBeforeFadeOut;

        /// <summary>
        /// Cap on velocity. IncreaseVelocity clamps positive steps so they never pass it, and
        /// Update stops accelerating once it is reached.
        /// </summary>
        private static readonly float MAX_SPEED = 11f;
        
        private float velocity;
        public float Velocity => velocity;
        
        private float acceleration;
        public float Acceleration => acceleration;
        
        private float distanceTraveled;
        public float DistanceTraveled => distanceTraveled;

        /// <summary>
        /// Accumulated sideways angle applied to both rotater pivots, normalized by
        /// MathUtils.GetAngleBetween0And360 on every update.
        /// </summary>
        private float avatarSidewayRotation = 0f;

        public int CoinsCount => coinsCount;
        
        public float DefaultTouchSensibility => defaultTouchSensibility;
        
        /// <summary>
        /// Last pointer position. Desktop uses it to compute the drag delta, and both platforms use
        /// it for the rotation sign in CalculateRotationInput.
        /// </summary>
        private Vector2 previousTouchPosition = Vector2.zero;
        
        private GameState gameState;

        private Options options;

        private int coinsCount;
        
        /// <summary>
        /// Invoked on every frame that velocity sits at the cap, not just once.
        /// </summary>
        private Action onMaxSpeedReached;

        private AvatarSkin avatarSkin;

        /// <summary>
        /// Resets per-run values from the level descriptor. UpdateRotater with no delta reapplies
        /// the stored sideways angle to both pivots. An end-game camera left turned is brought back
        /// to 0 over half a second.
        /// </summary>
        public void Initialize(GameState parGameState, Options parOptions, AvatarSkin parAvatarSkin, LevelDescriptor parLevelDescriptor) {
            gameState = parGameState;
            velocity = parLevelDescriptor.StartVelocity;
            acceleration = parLevelDescriptor.Acceleration;
            distanceTraveled = 0f;
            coinsCount = 0;
            options = parOptions;
            avatarSkin = parAvatarSkin;
            UpdateRotater();
            avatarEffects.Initialize(parAvatarSkin);
            if(!MathUtils.Equals(cameraEndGameRotater.localEulerAngles.y, 0)) {
                StartCoroutine(RotateEndGameCameraOverTime(0));
            }
        }

        private void Awake() {
            var eventService = LocatorService.Get<EventService>();
            eventService.AddListener<PowerUpEffectEvent>(OnPowerUpEffect);
            eventService.AddListener<BallHitObstacleEvent>(OnBallHitObstacle);
            eventService.AddListener<Events.PowerUps.CoinMagnetCollideEvent>(OnCoinMagnetCollideEvent);
        }

        private void OnDestroy() {
            var eventService = LocatorService.Get<EventService>();
            eventService.RemoveListener<PowerUpEffectEvent>(OnPowerUpEffect);
            eventService.RemoveListener<BallHitObstacleEvent>(OnBallHitObstacle);
            eventService.RemoveListener<Events.PowerUps.CoinMagnetCollideEvent>(OnCoinMagnetCollideEvent);
        }
        
        private void Update() {
            // Nothing moves before Initialize, while paused, outside a game, or once any stop
            // cause is set.
            if(gameState == null || gameState.IsPaused || !gameState.IsInGame || gameState.StopCause != GameState.StopGameCause.NONE) {
                return;
            }
            
            float deltaTime = Time.deltaTime;
            // Distance uses the velocity from before this frame's acceleration. For example,
            // velocity 10 and deltaTime 0.02 add 0.2 units.
            float increase = velocity * deltaTime;
            
            if(velocity < MAX_SPEED) {
                IncreaseVelocity(acceleration * deltaTime);
            }
            else {
                onMaxSpeedReached?.Invoke();
            }
            
            distanceTraveled += increase;

            UpdateAvatarRotation(Time.deltaTime);
        }

        /// <summary>
        /// Clears rotations and touch state only; velocity, distance and coins are reset by
        /// Initialize.
        /// </summary>
        public void ResetState() {
            ResetAvatarEffects();
            avatarRotater.transform.localRotation = Quaternion.Euler(Vector3.zero);
            cameraRotater.transform.localRotation = Quaternion.Euler(Vector3.zero);
            cameraEndGameRotater.transform.localRotation = Quaternion.Euler(Vector3.zero);
            previousTouchPosition = Vector2.zero;
            avatarSidewayRotation = 0f;
            powerUpActiveEffect.Hide(false);
        }
        
        public void ResetAvatarEffects() {
            avatarEffects.Reset();
        }

        public float TriggerDeathAnimation() {
            return avatarEffects.TriggerDeathAnimation();
        }

        /// <summary>
        /// Clamps positive increases to the room left under MAX_SPEED. For example, velocity 10.5
        /// plus 1 adds only 0.5. Negative increases pass through unclamped. Returns the amount
        /// actually applied.
        /// </summary>
        private float IncreaseVelocity(float parIncrease) {
            float locRealIncrease = Math.Min(parIncrease, MAX_SPEED - velocity);
            velocity += locRealIncrease;
            return locRealIncrease;
        }
        
        /// <summary>
        /// Sideways turn scales with the drag input, and forward roll scales with velocity,
        /// negated. The tilt is input times maxSidewayRotationAngle clamped to plus or minus that
        /// angle: with a 30 degree maximum, input 0.5 tilts 15 and input 3 tilts 30.
        /// </summary>
        private void UpdateAvatarRotation(float parDeltaTime) {
            float locRotationInput = FetchRotationInput();
            float avatarSidewaysRotation = rotationVelocity * parDeltaTime * locRotationInput;
            float avatarForwardRotation = -rotationVelocity * parDeltaTime * velocity;
            if(!MathUtils.Equals(locRotationInput, 0)) {
                UpdateRotater(avatarSidewaysRotation);
            }
            
            if(avatarSkin.DoesRoll) {
                avatarEffects.Rotate(avatarForwardRotation);
            }

            float sidewaysInclinaison = locRotationInput * maxSidewayRotationAngle;
            sidewaysInclinaison = Math.Min(sidewaysInclinaison, maxSidewayRotationAngle);
            sidewaysInclinaison = Math.Max(sidewaysInclinaison, -maxSidewayRotationAngle);
            avatarEffects.SetSidewayRotation(sidewaysInclinaison);
        }

        /// <summary>
        /// Both pivots get the same angle, so the camera turns with the avatar.
        /// </summary>
        private void UpdateRotater(float parSidewayRotationDelta = 0f) {
            avatarSidewayRotation += parSidewayRotationDelta;
            avatarSidewayRotation = MathUtils.GetAngleBetween0And360(avatarSidewayRotation);
            avatarRotater.transform.localRotation = Quaternion.Euler(avatarSidewayRotation, 0f, 0f);
            cameraRotater.transform.localRotation = Quaternion.Euler(avatarSidewayRotation, 0f, 0f);
        }

        /// <summary>
        /// Mobile reads only the first touch and divides sensibility by
        /// mobileTouchSensibilityScaling. Desktop reads the left mouse button and computes its own
        /// delta from previousTouchPosition.
        /// </summary>
        private float FetchRotationInput() {
            float locResult = 0f;

            Vector2 locCurrentPosition = Vector2.zero;
            Vector2 locDeltaPosition = Vector2.zero;

            bool locIsInputStart = false;
            bool locIsInputEnd = false;
            bool locIsInputPersist = false;

            float sensibility = options.Sensibility;
            if(Application.isMobilePlatform) {
                if (Input.touchCount > 0) {
                    Touch locTouch = Input.GetTouch(0);

                    locIsInputStart = locTouch.phase == TouchPhase.Began;
                    locIsInputEnd = locTouch.phase == TouchPhase.Ended;

                    locCurrentPosition = locTouch.position;
                    locDeltaPosition = GuiUtils.GetTouchDelta(locTouch);

                    locIsInputPersist = true;
                    
                    sensibility /= mobileTouchSensibilityScaling;
                }
            }
            else {
                locIsInputStart = Input.GetMouseButtonDown(0);
                locIsInputEnd = Input.GetMouseButtonUp(0);
                if (Input.GetMouseButton(0)) {
                    locCurrentPosition = Input.mousePosition;
                    locDeltaPosition = locCurrentPosition - previousTouchPosition;
                    locIsInputPersist = true;
                }
            }

            if (locIsInputPersist && !locIsInputEnd) {
                // On the press frame, previous is set to current and the delta zeroed. The sign
                // angle and delta are then zero, so a stale position cannot cause a jump in
                // rotation.
                if (locIsInputStart) {
                    previousTouchPosition = locCurrentPosition;
                    locDeltaPosition = Vector2.zero;
                }

                locResult = CalculateRotationInput(locCurrentPosition, locDeltaPosition, sensibility);
                
                // Stored for the next frame's sign, and on desktop for its delta.
                previousTouchPosition = locCurrentPosition;
            }

            // A release jumps. A press grounds the avatar only when doesGroundOnTouch is set. The
            // release frame produces no rotation because locIsInputEnd blocks it above.
            if(isJumpEnabled) {
                if(locIsInputEnd) {
                    jumpController.Jump();
                }
                else if(locIsInputStart && doesGroundOnTouch) {
                    jumpController.Ground();
                }
            }

            return locResult;
        }

        /// <summary>
        /// The sign comes from whether the pointer moved counter-clockwise or clockwise around the
        /// screen center, and the amount is the delta length. The two negations cancel. For
        /// example, sign +1, delta 20, sensibility 0.5 and ControlsDirection 1 give 10.
        /// </summary>
        private float CalculateRotationInput(Vector2 parCurrentPosition, Vector2 parDeltaPosition, float parSensibility) {
            Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            int sign = Math.Sign(Vector2.SignedAngle(previousTouchPosition - center, parCurrentPosition - center));
            float relativeDelta = sign * parDeltaPosition.magnitude;
            return -relativeDelta * parSensibility * -options.ControlsDirection;
        }

        public void GainCoins(int parQuantity) {
            coinsCount += parQuantity;
            avatarEffects.TriggerCoinsGainedAnimation(parQuantity);
        }
        
        public void SetAvatarVisible(bool parIsVisible) {
            avatarEffects.SetIsVisible(parIsVisible);
        }
        
        public void RotateEndGameCamera()
        {
            // Turns the end-game camera to -60 degrees over the coroutine's half second.
            StartCoroutine(RotateEndGameCameraOverTime(-60));
        }

        /// <summary>
        /// Mathf.LerpAngle takes the shortest way round and clamps t, so the last frame, where
        /// locTime passes the total, lands exactly on the target.
        /// </summary>
        private IEnumerator RotateEndGameCameraOverTime(float parTargetAngle)
        {
            float locTotalTime = 0.5f;
            float locTime = 0f;
            float locStartAngle = cameraEndGameRotater.localEulerAngles.y;
            while (locTime < locTotalTime)
            {
                locTime += Time.deltaTime;
                float locAngle = Mathf.LerpAngle(locStartAngle, parTargetAngle, locTime / locTotalTime );
                cameraEndGameRotater.localEulerAngles = new Vector3(0f, locAngle, 0f);
                yield return null;
            }
        }

        private void OnPowerUpEffect(PowerUpEffectEvent parPowerUpEffectEvent) {
            PowerUpType powerUpType = parPowerUpEffectEvent.PowerUpType;
            PowerUpState powerUpState = parPowerUpEffectEvent.PowerUpState;
            var powerUpsService = LocatorService.Get<PowerUpsService>();
            
            if(parPowerUpEffectEvent.Type == PowerUpEffectEvent.EventType.STARTED) {
                avatarEffects.TriggerPowerUpGainedAnimation();
                if(avatarEffects.IsUsingPowerUpSphere(powerUpType)) {
                    avatarEffects.ShowPowerUpSphere(powerUpType);
                }
                switch(powerUpType) {
                    case PowerUpType.SMALL_BALL:
                        float smallBallScaleFactor = powerUpsService.GetSmallBallScaleFactor();
                        avatarEffects.transform.localScale = new Vector3(smallBallScaleFactor, smallBallScaleFactor,
                            smallBallScaleFactor);
                        break;
                    
                    case PowerUpType.LOW_SPEED:
                        float lowSpeedFactor = powerUpsService.GetLowSpeedFactor();
                        float lowSpeedDecreaseDuration = powerUpsService.GetLowSpeedDecreaseDuration();
                        // Stores the amount removed so STOPPED can add it back. For example,
                        // velocity 8 and factor 0.25 take 2 away over the decrease duration.
                        powerUpState.ChangedValue = velocity * lowSpeedFactor;
                        StartCoroutine(AdaptVelocityProgressively(-powerUpState.ChangedValue, lowSpeedDecreaseDuration));
                        break;
                    
                    case PowerUpType.INVINCIBILITY:
                        float invincibilityPowerUpSpeedBoost = powerUpsService.GetInvincibilityPowerUpSpeedBoost();
                        float invincibilitySpeedBoostIncreaseDuration = powerUpsService.GetInvincibilitySpeedBoostIncreaseDuration();
                        // Only the boost that fits under MAX_SPEED is stored, so STOPPED removes what
                        // was added.
                        powerUpState.ChangedValue = Math.Min(velocity * invincibilityPowerUpSpeedBoost, MAX_SPEED - velocity);
                        StartCoroutine(AdaptVelocityProgressively(powerUpState.ChangedValue, invincibilitySpeedBoostIncreaseDuration));
                        break;
                    
                    case PowerUpType.COIN_MAGNET:
                    case PowerUpType.SHIELD:
                    case PowerUpType.OBSTACLES_FREEZE:
                    case PowerUpType.GAIN_COINS:
                    case PowerUpType.NONE:
                        break;
                    default:
                        Debug.LogError("Power-up type " + powerUpType + " is not handled!");
                        // An unknown type returns before the lasting effect is shown.
                        return;
                }
                
                // Instantaneous power-ups get no lasting particle effect.
                if(!powerUpType.IsInstantaneous()) {
                    powerUpActiveEffect.Show();
                }
            }
            else if(parPowerUpEffectEvent.Type == PowerUpEffectEvent.EventType.PROGRESS) {
                // Pipe-shifted power-ups count one pipe fewer. For example, 10 affected pipes give
                // 9, and progression 7 leaves 2. With a threshold of 2 the explosion triggers, and
                // it triggers again on each later progress event.
                int pipesLeftUntilExpiry = powerUpState.AffectedPipesCount;
                if(powerUpType.IsPipeShifted()) {
                    pipesLeftUntilExpiry--;
                }
                if(pipesLeftUntilExpiry - powerUpState.PipesProgression <= remainingPipesCountBeforeFadeOut) {
                    powerUpActiveEffect.TriggerExplosion();
                }
            }
            else if(parPowerUpEffectEvent.Type == PowerUpEffectEvent.EventType.STOPPED) {
                if(avatarEffects.IsUsingPowerUpSphere(powerUpType)) {
                    avatarEffects.HidePowerUpSphere(true);
                }
                
                if(powerUpType == PowerUpType.SMALL_BALL) {
                    avatarEffects.ResetScale();
                }
                
                powerUpActiveEffect.Hide(true);

                // Velocity is restored only while the game has no stop cause, and the restoring
                // coroutine is stored on the power-up state.
                if(gameState.StopCause == GameState.StopGameCause.NONE) {
                    float animationDuration = powerUpsService.GetSecondsBeforeEffectAnimEnd();
                
                    if(powerUpType == PowerUpType.INVINCIBILITY) {
                        float valueToRemove = -powerUpState.ChangedValue;
                        parPowerUpEffectEvent.PowerUpState.Coroutine = StartCoroutine(AdaptVelocityProgressively(valueToRemove, animationDuration));
                    }
                    else if(powerUpType == PowerUpType.LOW_SPEED) {
                        float valueToRemove = powerUpState.ChangedValue;
                        parPowerUpEffectEvent.PowerUpState.Coroutine = StartCoroutine(AdaptVelocityProgressively(valueToRemove, animationDuration));
                    }
                }
            }
        }

        /// <summary>
        /// Splits the change into steps 0.1 seconds apart: a value of 2 over 1 second gives 0.2 per
        /// step. The step count depends on how the waits line up with the end time, so the total
        /// applied can differ by a step. With zero duration the loop never runs, so the undefined
        /// step is never applied.
        /// </summary>
        private IEnumerator AdaptVelocityProgressively(float parValue, float parTimeInSeconds) {
            float startTime = Time.time;
            var valuePerStep = parValue / (parTimeInSeconds / 0.1f);
            while(Time.time < startTime + parTimeInSeconds) {
                IncreaseVelocity(valuePerStep);
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        /// <summary>
        /// A shield absorbs one hit and is stopped. Invincibility ignores the hit. Otherwise an
        /// explosion sounds and a lost game-over is raised.
        /// </summary>
        private void OnBallHitObstacle(BallHitObstacleEvent parBallHitObstacleEvent) {
            if(LocatorService.Get<PowerUpsService>().IsPowerUpActive(PowerUpType.SHIELD)) {
                avatarEffects.HidePowerUpSphere(true);
                LocatorService.Get<PowerUpsService>().StopShieldPowerUp();
            }
            else if(!LocatorService.Get<PowerUpsService>().IsPowerUpActive(PowerUpType.INVINCIBILITY)) { 
                LocatorService.Get<AudioService>().PlayExplosionSound();
                LocatorService.Get<EventService>().Raise(new GameOverEvent(GameState.StopGameCause.LOST));
            }
        }

        /// <summary>
        /// Collisions are ignored unless the coin magnet is active.
        /// </summary>
        private void OnCoinMagnetCollideEvent(Events.PowerUps.CoinMagnetCollideEvent parCoinMagnetCollideEvent) {
            if(LocatorService.Get<PowerUpsService>().IsPowerUpActive(PowerUpType.COIN_MAGNET)) {
                Transform coinTransform = parCoinMagnetCollideEvent.ColliderTransform;
                StartCoroutine(MoveCoinTowardsPlayer(coinTransform));
            }
        }

        /// <summary>
        /// Lerps from the fixed start toward the avatar's current position each frame, so the coin
        /// follows a moving avatar. It stops early if the coin is deactivated. The last frame uses
        /// a fraction below 1, so the coin is never placed exactly on the avatar.
        /// </summary>
        private IEnumerator MoveCoinTowardsPlayer(Transform parCoinTransform) {
            float time = LocatorService.Get<PowerUpsService>().GetSecondsToMoveCoinMagnetToPlayer();
            float elapsedTime = 0f;

            Vector3 startingPosition = parCoinTransform.transform.position;
            
            while(elapsedTime < time && parCoinTransform.gameObject.activeInHierarchy) {
                parCoinTransform.transform.position = Vector3.Lerp(startingPosition, avatarEffects.transform.position, elapsedTime / time);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }

        public void SetOnMaxSpeedReachedAction(Action parOnMaxSpeedReachedAction) {
            onMaxSpeedReached = parOnMaxSpeedReachedAction;
        }

        /// <summary>
        /// Velocity jumps to the start value at once and then rises by the difference over the
        /// given time, still capped at MAX_SPEED.
        /// </summary>
        public void RampUpVelocity(float parStartVelocity, float parTargetVelocity, float parTimeInSeconds) {
            velocity = parStartVelocity;
            StartCoroutine(AdaptVelocityProgressively(parTargetVelocity - parStartVelocity, parTimeInSeconds));
        }
    }
}
