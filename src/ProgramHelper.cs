using Microsoft.Extensions.DependencyInjection;
using Zenranix.Modeler.Utility;
using System;
using System.Linq;

namespace Zenranix.CommandLine.Shared
{
	public static class ProgramHelper
	{
		/// <summary>
		/// Creates every [Service] class of T's assembly, each registered under each interface it
		/// implements, with constructor injection; then runs the function on T and returns its exit
		/// code.
		/// </summary>
		public static Int32 InitializeAndRun<T>(Func<T, Int32> run)
		{
			var services = new ServiceCollection();
			var serviceTypes = typeof(T).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(ServiceAttribute), false));
			foreach (var serviceType in serviceTypes)
			{
				services.AddSingleton(serviceType);
				foreach (var serviceInterface in serviceType.GetInterfaces())
					services.AddSingleton(serviceInterface, provider => provider.GetRequiredService(serviceType));
			}

			using (var provider = services.BuildServiceProvider())
			{
				return run(provider.GetRequiredService<T>());
			}
		}
	}
}
