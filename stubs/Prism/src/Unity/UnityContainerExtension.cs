// Stand-in for Prism (Prism.Unity): Prism's container interfaces handed on to the Unity container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerProvider, IContainerRegistry
    {
        private readonly IUnityContainer _container;

        public UnityContainerExtension(IUnityContainer container)
        {
            _container = container;
        }

        public object Resolve(Type type) => _container.Resolve(type);

        public object Resolve(Type type, string name) => _container.Resolve(type, name);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            _container.RegisterType(from, to, name);
            return this;
        }

        public Type GetRegistrationType(Type from, string name)
        {
            return _container.Registrations
                .FirstOrDefault(r => r.RegisteredType == from && r.Name == name)?.MappedToType;
        }
    }
}
