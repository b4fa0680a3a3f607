using System;
using Tordalor.Services;

namespace Tordalor.Events
{
    /// <summary>
    /// Sends each raised event to the listeners added for its type.
    /// </summary>
    public interface EventService : Service
    {
        void AddListener<TYPE_EVENT>(Action<TYPE_EVENT> parListener);
        void RemoveListener<TYPE_EVENT>(Action<TYPE_EVENT> parListener);
        void Raise<TYPE_EVENT>(TYPE_EVENT parEvent);
    }
}
