/*
 * Static registry mapping a type to one service instance, shared by the whole program. Provide
 * replaces any earlier entry for the same type. Get looks up by its exact type argument, so it
 * must use the type passed to Provide, and it returns null when none was provided.
 */
using System;
using System.Collections.Generic;

namespace Tordalor.Services
{
    public class LocatorService
    {
        private static Dictionary<Type, Service> services = new Dictionary<Type, Service>();

        #region Helpers

        /// <summary>
        /// Get service of type
        /// </summary>
        public static TYPE_SERVICE Get<TYPE_SERVICE>() where TYPE_SERVICE : Service
        {
            TYPE_SERVICE service = default(TYPE_SERVICE);

            if (services.ContainsKey(typeof(TYPE_SERVICE)))
            {
                service = (TYPE_SERVICE) services[typeof(TYPE_SERVICE)];
            }

            return service;
        }

        /// <summary>
        /// Provide service
        /// </summary>
        public static void Provide(Type parType, Service parService)
        {
            services[parType] = parService;
        }

        #endregion
    }
}
