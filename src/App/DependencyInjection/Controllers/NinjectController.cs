using Ninject;
using Ninject.Modules;
using System;

namespace Plugin.SailPlay.App.DependencyInjection.Controllers
{
	/// <summary>
	/// Представляет из себя контроллер для Ninject
	/// </summary>
	public class NinjectController : IDisposable
	{
		/// <summary>
		/// ResetModule always rebuilds the kernel from this module, even after SetModule has loaded
		/// a different one.
		/// </summary>
		private readonly NinjectModule Module;

		/// <summary>
		/// DI-контекст
		/// </summary>
		public IKernel Kernel { get; private set; }

		/// <summary>
		/// Инициализирует новый экземпляр <see cref="NinjectController"/>
		/// </summary>
		/// <param name="module">Модуль в составе которого будут получены сервисы</param>
		public NinjectController(NinjectModule module)
		{
			Module = module;
			ResetModule();
		}

		/// <summary>
		/// Пересоздает модуль
		/// </summary>
		public void ResetModule()
		{
			// The old kernel is disposed before it is replaced, which releases its instances. On
			// the first call from the constructor, Kernel is still null.
			Kernel?.Dispose();
			Kernel = new StandardKernel(Module);
		}

		/// <summary>
		/// Устанавливает заданный модуль
		/// </summary>
		/// <param name="ninjectModule">Экземпляр модуля <see cref="NinjectModule"/></param>
		public void SetModule(NinjectModule ninjectModule)
		{
			// Disposes the current kernel the same way, but the stored Module is left unchanged.
			Kernel?.Dispose();
			Kernel = new StandardKernel(ninjectModule);
		}

		/// <summary>
		/// Освобождает все ресурсы, занимаемые текущим экземпляром <see cref="NinjectController"/>
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Освобождает ресурсы
		/// </summary>
		/// <param name="disposing">Признак освобождения управляемых ресурсов</param>
		protected virtual void Dispose(bool disposing)
		{
			// Only the managed kernel and module are released. The finalizer path releases
			// nothing.
			if (disposing)
			{
				Kernel?.Dispose();
				Module?.Dispose();
			}
		}

		/// <summary>
		/// Деструктор
		/// </summary>
		~NinjectController() => Dispose(false);
	}
}
