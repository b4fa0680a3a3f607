/*
 * Registers each service with LocatorService in Awake, keyed by the service's interface type, so
 * consumers call LocatorService.Get with that interface. The event, save and localization services
 * are plain objects created here; the other seven are scene components assigned in the inspector.
 */
using Tordalor.Tordalor.Services;
using Tordalor.Audio;
using Tordalor.Events;
using Tordalor.Localization;
using Tordalor.Save;
using UnityEngine;

namespace Tordalor.Services
{
    public class ServiceProvider : MonoBehaviour
    {
        [SerializeField] private ObjectPoolingServiceImpl objectPoolingService;
        [SerializeField] private AudioServiceImpl audioService;
        [SerializeField] private AvatarSkinServiceImpl avatarSkinService;
        [SerializeField] private PowerUpsServiceImpl powerUpsService;
        [SerializeField] private NotificationServiceImpl notificationService;
        [SerializeField] private LifeServiceImpl lifeService;
        [SerializeField] private EconomyServiceImpl economyService;

        /// <summary>
        /// Must run before any component calls LocatorService.Get, such as SaveManager loading the
        /// profile, which reads AvatarSkinService and LifeService.
        /// </summary>
        private void Awake()
        {
            LocatorService.Provide(typeof(EventService), new EventServiceImpl());
            // The save service registered is the cloud-backed implementation.
            LocatorService.Provide(typeof(SaveService), new CloudSaveServiceImpl());
            LocatorService.Provide(typeof(LocalizationService), new LocalizationServiceImpl());
            LocatorService.Provide(typeof(ObjectPoolingService), objectPoolingService);
            LocatorService.Provide(typeof(AudioService), audioService);
            LocatorService.Provide(typeof(AvatarSkinService), avatarSkinService);
            LocatorService.Provide(typeof(PowerUpsService), powerUpsService);
            LocatorService.Provide(typeof(NotificationService), notificationService);
            LocatorService.Provide(typeof(LifeService), lifeService);
            LocatorService.Provide(typeof(EconomyService), economyService);
        }
    }
}
