// Stand-in for Prism's container abstractions (Prism is not served by the package registry).
// The container itself comes from Prism.Unity.Forms, over the Unity package.
using System;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>Registrations made while the application starts (RegisterTypes).</summary>
    public interface IContainerRegistry
    {
        /// <summary>A new <paramref name="to"/> on each resolve.</summary>
        void Register(Type from, Type to);

        void Register(Type from, Type to, string name);

        /// <summary>One shared <paramref name="to"/>, built on first resolve.</summary>
        void RegisterSingleton(Type from, Type to);

        void RegisterInstance(Type type, object instance);
    }

    public interface IContainerProvider
    {
        /// <summary>
        /// Builds <paramref name="type"/>, giving each dependency of a type listed in
        /// <paramref name="parameters"/> the instance listed with it.
        /// </summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);

        object Resolve(Type type, string name);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider container) => (T)container.Resolve(typeof(T));

        public static void Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.Register(typeof(TFrom), typeof(TTo));

        public static void RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static void RegisterInstance<T>(this IContainerRegistry registry, T instance)
            => registry.RegisterInstance(typeof(T), instance);

        /// <summary>Makes <typeparamref name="TView"/> navigable under <paramref name="name"/> (its class name by default).</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        /// <summary>As above, and <typeparamref name="TViewModel"/> becomes the page's view model.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            registry.RegisterForNavigation<TView>(name);
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }
    }
}
