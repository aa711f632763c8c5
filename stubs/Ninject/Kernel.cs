// Stand-in for Ninject (not served by the NuGet registry here): the kernel, modules and bindings that
// Plugin.SailPlay's NinjectController and PluginContextModule call, written from how they call them.
using Ninject.Activation;
using Ninject.Modules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    /// <summary>DI-контекст: получает сервисы по их привязкам.</summary>
    public interface IKernel : IDisposable
    {
        Binding<T> Bind<T>();

        T Get<T>();
    }

    /// <summary>Ядро, загружающее привязки модулей.</summary>
    public class StandardKernel : IKernel, IContext
    {
        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        /// <summary>Таблица привязок: сервис и способ его получить.</summary>
        internal Dictionary<Type, Func<object>> Bindings { get; } = new Dictionary<Type, Func<object>>();

        /// <summary>Одиночки ядра: освобождаются вместе с ним.</summary>
        internal List<Lazy<object>> Singletons { get; } = new List<Lazy<object>>();

        IKernel IContext.Kernel => this;

        public Binding<T> Bind<T>() => new Binding<T>(this);

        public T Get<T>() => (T)Get(typeof(T));

        /// <summary>
        /// An unbound service throws KeyNotFoundException in this stub; Ninject binds concrete
        /// classes to themselves and throws ActivationException otherwise.
        /// </summary>
        private object Get(Type service) => Bindings[service]();

        /// <summary>Освобождает созданные одиночки.</summary>
        public void Dispose()
        {
            foreach (var singleton in Singletons.Where(item => item.IsValueCreated))
            {
                (singleton.Value as IDisposable)?.Dispose();
            }
        }

        /// <summary>Создает реализацию через ее конструктор, получая его параметры из ядра.</summary>
        internal object Create(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(item => item.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(item => Get(item.ParameterType)).ToArray());
        }
    }

    /// <summary>Привязка сервиса <typeparamref name="T"/>.</summary>
    public sealed class Binding<T>
    {
        private readonly StandardKernel _kernel;

        internal Binding(StandardKernel kernel)
        {
            _kernel = kernel;
        }

        public Binding<T> To<TImplementation>() where TImplementation : T
        {
            // Rebinding replaces the earlier binding here; Ninject keeps both, and Get then fails
            // as ambiguous.
            _kernel.Bindings[typeof(T)] = () => _kernel.Create(typeof(TImplementation));
            return this;
        }

        public Binding<T> ToMethod(Func<IContext, T> method)
        {
            _kernel.Bindings[typeof(T)] = () => method(_kernel);
            return this;
        }

        public void InSingletonScope()
        {
            var instance = new Lazy<object>(_kernel.Bindings[typeof(T)]);
            _kernel.Singletons.Add(instance);
            _kernel.Bindings[typeof(T)] = () => instance.Value;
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

namespace Ninject.Modules
{
    /// <summary>Базовый модуль привязок: <see cref="Load"/> объявляет привязки в <see cref="Kernel"/>.</summary>
    public abstract class NinjectModule : IDisposable
    {
        public IKernel Kernel { get; private set; }

        public abstract void Load();

        internal void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        protected Binding<T> Bind<T>() => Kernel.Bind<T>();

        public void Dispose()
        {
            Kernel = null;
        }
    }
}
