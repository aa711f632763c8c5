// Stand-in for Ninject (not served by the NuGet registry here): the kernel, modules and bindings that
// Plugin.SailPlay's NinjectController and PluginContextModule call, written from how they call them.
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    /// <summary>DI-контекст: получает сервисы по их привязкам.</summary>
    public interface IKernel
    {
        IBindingToSyntax<T> Bind<T>();

        object Get(Type service);
    }

    /// <summary>Ядро, загружающее привязки модулей.</summary>
    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Binding> _bindings = new Dictionary<Type, Binding>();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding(this);
            _bindings[typeof(T)] = binding;
            return new BindingSyntax<T>(binding);
        }

        public object Get(Type service)
        {
            if (_bindings.TryGetValue(service, out var binding))
            {
                return binding.Resolve();
            }

            if (!service.IsAbstract && !service.IsInterface)
            {
                return Create(service);
            }

            throw new ActivationException($"No binding for {service}.");
        }

        internal object Create(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(item => item.GetParameters().Length)
                .First();
            var arguments = constructor.GetParameters().Select(item => Get(item.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    /// <summary>Ошибка получения сервиса.</summary>
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }
    }

    /// <summary>Методы получения сервисов.</summary>
    public static class ResolutionExtensions
    {
        public static T Get<T>(this IKernel kernel) => (T)kernel.Get(typeof(T));
    }

    internal sealed class Binding
    {
        private readonly StandardKernel _kernel;
        private readonly object _lock = new object();
        private bool _resolved;
        private object _instance;

        public Binding(StandardKernel kernel)
        {
            _kernel = kernel;
        }

        public Func<IContext, object> Provider { get; set; }

        public bool IsSingleton { get; set; }

        public object Resolve()
        {
            if (!IsSingleton)
            {
                return Provider(new Context(_kernel));
            }

            lock (_lock)
            {
                if (!_resolved)
                {
                    _instance = Provider(new Context(_kernel));
                    _resolved = true;
                }

                return _instance;
            }
        }
    }

    internal sealed class Context : IContext
    {
        public Context(IKernel kernel)
        {
            Kernel = kernel;
        }

        public IKernel Kernel { get; }
    }

    internal sealed class BindingSyntax<T> : IBindingToSyntax<T>, IBindingWhenInNamedWithOrOnSyntax<T>
    {
        private readonly Binding _binding;

        public BindingSyntax(Binding binding)
        {
            _binding = binding;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Provider = context => ((StandardKernel)context.Kernel).Create(typeof(TImplementation));
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _binding.Provider = context => method(context);
            return this;
        }

        public void InSingletonScope()
        {
            _binding.IsSingleton = true;
        }
    }
}

namespace Ninject.Activation
{
    /// <summary>Контекст получения сервиса.</summary>
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Syntax
{
    /// <summary>Выбор реализации привязки.</summary>
    public interface IBindingToSyntax<T>
    {
        IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T;

        IBindingWhenInNamedWithOrOnSyntax<T> ToMethod(Func<IContext, T> method);
    }

    /// <summary>Выбор области жизни привязки.</summary>
    public interface IBindingWhenInNamedWithOrOnSyntax<T>
    {
        void InSingletonScope();
    }
}

namespace Ninject.Modules
{
    /// <summary>Модуль привязок.</summary>
    public interface INinjectModule : IDisposable
    {
        void OnLoad(IKernel kernel);
    }

    /// <summary>Базовый модуль привязок: <see cref="Load"/> объявляет привязки в <see cref="Kernel"/>.</summary>
    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        public abstract void Load();

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        protected IBindingToSyntax<T> Bind<T>() => Kernel.Bind<T>();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            Kernel = null;
        }
    }
}
