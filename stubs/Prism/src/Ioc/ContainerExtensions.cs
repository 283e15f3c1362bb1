// Stand-in for Prism (Prism.Core, Prism.Wpf): generic resolving and registering views for navigation.
namespace Prism.Ioc
{
    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }

        /// <summary>Registers the view for navigation under its class name.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry)
        {
            registry.RegisterForNavigation<TView>(typeof(TView).Name);
        }

        /// <summary>Registers the view for navigation under <paramref name="name"/>, as an object.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name)
        {
            registry.Register(typeof(object), typeof(TView), name);
        }
    }
}
