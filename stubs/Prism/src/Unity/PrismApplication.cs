// Stand-in for Prism (Prism.Unity, Prism.Wpf): the application base that builds the Unity container,
// the region manager and the event aggregator, lets the app register its types and view models, then
// creates and shows the shell.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Unity;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var unity = new UnityContainer();
            var container = new UnityContainerExtension(unity);
            Container = container;
            unity.RegisterInstance<IContainerProvider>(container);
            unity.RegisterInstance<IContainerRegistry>(container);

            // Regions named in XAML register with this manager as their controls are created.
            RegionManager.Current = new RegionManager(container);
            unity.RegisterInstance<IRegionManager>(RegionManager.Current);
            unity.RegisterInstance<IEventAggregator>(new EventAggregator());

            ConfigureViewModelLocator();
            RegisterTypes(container);

            var shell = CreateShell();
            if (shell != null)
            {
                MainWindow = shell;
                shell.Show();
            }
        }

        /// <summary>The base lets the container create the view models that AutoWireViewModel asks for.</summary>
        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => Container.Resolve(type));
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();
    }
}
