// Stand-in for Prism.Unity.Forms' container adapter (Prism is not served by the package registry).
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Unity.Forms
{
    /// <summary>Prism's container interfaces over a Unity container.</summary>
    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public UnityContainerExtension()
        {
            _container.RegisterInstance<IContainerProvider>(this);
            _container.RegisterInstance<IContainerRegistry>(this);
            _container.RegisterInstance<IContainerExtension>(this);
        }

        public void Register(Type from, Type to) => _container.RegisterType(from, to);

        /// <summary>
        /// Named registrations are the pages registered for navigation. Navigation fills a
        /// NavigationPage itself, so a constructor taking a page (its root) is not used: Unity
        /// would otherwise build one around a new blank Page.
        /// </summary>
        public void Register(Type from, Type to, string name)
        {
            if (to.GetConstructors().Any(c => c.GetParameters().Any(p => typeof(Page).IsAssignableFrom(p.ParameterType))))
                _container.RegisterType(from, to, name, new InjectionConstructor());
            else
                _container.RegisterType(from, to, name);
        }

        public void RegisterSingleton(Type from, Type to) => _container.RegisterType(from, to, new ContainerControlledLifetimeManager());

        public void RegisterInstance(Type type, object instance) => _container.RegisterInstance(type, instance);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            return _container.Resolve(type, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());
        }

        public object Resolve(Type type, string name) => _container.Resolve(type, name);
    }
}
