/*
 * Drives the visual side of the player's avatar. Initialize puts a skin's model under avatarDock
 * and prepares a private copy of the power-up sphere material, so it must run before Rotate,
 * TriggerDeathAnimation or ShowPowerUpSphere. The class also tilts and spins the avatar, emits
 * particle bursts for coins and power-ups, and tints the sphere by power-up type through a
 * serialized color table. It listens for power-up events between Awake and OnDestroy to switch the
 * coin magnet on and off.
 */
using System.Collections.Generic;
using Tordalor.Events;
using Tordalor.Events.PowerUps;
using UnityEngine;
using Tordalor.Services;
using Tordalor.Tordalor.Avatars;

namespace Tordalor
{
    public class AvatarEffects : MonoBehaviour
    {
        [SerializeField]
        private AvatarCoinMagnet coinMagnet;

        [SerializeField]
        private float sidewayRotationLerpStep;

        [SerializeField]
        private Transform avatarDock;

        [SerializeField]
        private int coinParticlesEmitForce = 6;

        [SerializeField]
        private int powerUpParticlesEmitForce = 6;

        [Header("Power-up sphere"), SerializeField]
        private MeshRenderer powerUpSphere;

        [SerializeField]
        private Material powerUpSphereFixedMaterial;

        [SerializeField]
        private Transform powerUpSphereLost;

        [SerializeField]
        private PowerUpTypeToColor[] powerUpSphereColors;

        [Header("Coin gained particles"), SerializeField]
        private List<ParticleSystem> coinParticleEffects;

        [SerializeField]
        private ParticleSystem coinParticlesGlow;

        [Header("Power-up gained particles"), SerializeField]
        private List<ParticleSystem> powerUpGainedParticleEffects;

        [SerializeField]
        private ParticleSystem powerUpGainedParticlesGlow;

        private Avatar avatar;

        /// <summary>
        /// A private copy of powerUpSphereFixedMaterial, so that SetColor does not change the
        /// shared asset; it is created on the first Initialize and reused after that.
        /// </summary>
        private Material powerUpSphereMaterialInstance;

        /// <summary>
        /// The name of the color property the sphere's shader reads; it has to match the shader
        /// used by powerUpSphereFixedMaterial.
        /// </summary>
        private static readonly string POWER_UP_SPHERE_COLOR_KEY = "Color_D58DA608";

        public void Initialize(AvatarSkin parAvatarSkin)
        {
            // Desstroy previous avatar if any
            for (int locChildIndex = 0; locChildIndex < avatarDock.childCount; locChildIndex++)
            {
                // Destroy takes effect at the end of the frame, so childCount does not change
                // during this loop and every old child is visited.
                Destroy(avatarDock.GetChild(locChildIndex).gameObject);
            }

            avatar = Instantiate(parAvatarSkin.Avatar, avatarDock.transform);
            avatar.SetMaterial(parAvatarSkin.Material);

            if (powerUpSphereMaterialInstance == null)
            {
                powerUpSphereMaterialInstance = Instantiate(powerUpSphereFixedMaterial);
                powerUpSphere.material = powerUpSphereMaterialInstance;
            }

            // Reset hides the sphere without the lost effect and clears tilt and scale, so each
            // new skin starts from a neutral pose.
            Reset();
        }

        private void Awake()
        {
            LocatorService.Get<EventService>().AddListener<PowerUpEffectEvent>(OnPowerUpEffectEvent);
        }

        private void OnDestroy()
        {
            LocatorService.Get<EventService>().RemoveListener<PowerUpEffectEvent>(OnPowerUpEffectEvent);
        }

        private void OnPowerUpEffectEvent(PowerUpEffectEvent parPowerUpEffectEvent)
        {
            // Only coin magnet events are handled; every other power-up type is ignored here.
            if (parPowerUpEffectEvent.PowerUpType == PowerUpType.COIN_MAGNET)
            {
                if (parPowerUpEffectEvent.Type == PowerUpEffectEvent.EventType.STARTED)
                {
                    coinMagnet.gameObject.SetActive(true);
                }
                else if(parPowerUpEffectEvent.Type == PowerUpEffectEvent.EventType.STOPPED)
                {
                    coinMagnet.gameObject.SetActive(false);
                }
            }
        }

        public void Rotate(float parZ)
        {
            avatar.transform.Rotate(0, 0, parZ);
        }

        public void SetSidewayRotation(float parX)
        {
            // This eases toward the target tilt by a fraction of the remaining angle each frame: a
            // step of 10 at 0.016 s per frame moves it 16% of the way, and Quaternion.Lerp clamps
            // factors above 1.
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(parX, 0f, 0f),
                sidewayRotationLerpStep * Time.deltaTime);
        }

        public void Reset()
        {
            transform.localRotation = Quaternion.identity;
            ResetScale();
            HidePowerUpSphere(parAnimate:false);
        }

        public void TriggerCoinsGainedAnimation(int parQuantity)
        {
            foreach (ParticleSystem locParticleSystem in coinParticleEffects)
            {
                // Particle counts scale with the quantity gained: the default force of 6 with 3
                // coins emits 18 particles from each system.
                locParticleSystem.Emit(coinParticlesEmitForce * parQuantity);
            }

            if (coinParticlesGlow != null)
            {
                coinParticlesGlow.Emit(1);
            }
        }

        public void TriggerPowerUpGainedAnimation()
        {
            foreach (ParticleSystem locParticleSystem in powerUpGainedParticleEffects)
            {
                locParticleSystem.Emit(powerUpParticlesEmitForce);
            }

            if (powerUpGainedParticlesGlow != null)
            {
                powerUpGainedParticlesGlow.Emit(1);
            }
        }

        public float TriggerDeathAnimation()
        {
            return avatar.TriggerDeathAnimation();
        }

        public void ShowPowerUpSphere(PowerUpType parPowerUpType)
        {
            Color color = GetSphereColor(parPowerUpType);
            // Color.clear is the not-found value; the warning is logged, but the sphere is still
            // shown with that clear color.
            if (color == GetNullColor())
            {
                Debug.LogWarning("Could not find the power-up color for type " + parPowerUpType);
            }

            powerUpSphereMaterialInstance.SetColor(POWER_UP_SPHERE_COLOR_KEY, color);
            powerUpSphere.gameObject.SetActive(true);
        }

        public void HidePowerUpSphere(bool parAnimate=true)
        {
            powerUpSphere.gameObject.SetActive(false);

            if (parAnimate)
            {
                // Turning the effect off and then on restarts whatever starts on enable, even if
                // the effect was already active.
                powerUpSphereLost.gameObject.SetActive(false);
                powerUpSphereLost.gameObject.SetActive(true);
            }
        }
        
        public bool IsUsingPowerUpSphere(PowerUpType parPowerUpType)
        {
            // A type whose configured color is Color.clear is counted the same as a missing type.
            return GetSphereColor(parPowerUpType) != GetNullColor();
        }

        public void SetIsVisible(bool parIsVisible)
        {
            gameObject.SetActive(parIsVisible);
        }

        public void ResetScale()
        {
            transform.localScale = new Vector3(1, 1, 1);
        }

        private Color GetSphereColor(PowerUpType parPowerUpType)
        {
            Color locAssociatedColor = GetNullColor();
            foreach (var powerUpTypeToColor in powerUpSphereColors)
            {
                // The loop breaks on the first match, so for duplicated types the first entry in
                // the table is used.
                if (powerUpTypeToColor.powerUpType == parPowerUpType)
                {
                    locAssociatedColor = powerUpTypeToColor.color;
                    break;
                }
            }

            return locAssociatedColor;
        }

        private Color GetNullColor()
        {
            return Color.clear;
        }

        [System.Serializable]
        private class PowerUpTypeToColor
        {
            public PowerUpType powerUpType;
            public Color color;
        }
    }
}
