/*
 * Declares a service injector that registers, creates, looks up and iterates services and raises
 * an event when a service is created. It also declares a startup lifecycle hook.
 */
using System;

namespace gs.di
{
	public interface Injector
	{
		event EventHandler<ServiceCreatedEventArgs> OnServiceCreated;

		void InitService<T>(object impl);

		void LoadPrioritySingletons();

		T GetService<T>(); 
		/// <summary>
		/// IterateServices limits T to reference types.
		/// </summary>
		System.Collections.Generic.IEnumerable<T> IterateServices<T>() where T:class;

		void Dispose();
	}

	public interface Lifecycle
	{
		void OnStartup();
	}
}
