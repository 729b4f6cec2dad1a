/*
 * Maps service types to service objects, so that an XNA ContentManager can look up the graphics
 * device service through IServiceProvider. Each type can hold only one registered object, and
 * lookups are by that exact type.
 */
using System;
using System.Collections.Generic;

namespace Ring_Toss
{
    //class to serve content (pictures and sounds) for XNA2D
    public class AppServiceProvider : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object service)
        {
            if (serviceType == null) { throw new ArgumentNullException("serviceType");}
            if (service == null) { throw new ArgumentNullException("service"); }
            // Rejects an object that cannot be used as the declared type, so GetService never
            // hands back the wrong kind of object.
            if (!serviceType.IsAssignableFrom(service.GetType())) { throw new ArgumentException("service does not match the specified serviceType");}
            // Dictionary.Add throws ArgumentException if this type is already registered.
            this.services.Add(serviceType, service);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null) { throw new ArgumentNullException("serviceType"); }
            // The dictionary indexer throws KeyNotFoundException for an unregistered type rather
            // than returning null.
            return this.services[serviceType];
        }

        public void RemoveService(Type serviceType)
        {
            if (serviceType == null) { throw new ArgumentNullException("serviceType"); }
            // Removing a type that was never registered does nothing.
            this.services.Remove(serviceType);
        }
    }
}
