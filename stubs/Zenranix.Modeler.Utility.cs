// Stand-in for the host IDE's libraries Zenranix.Modeler.Utility, .Utility.Versioning,
// .Internationalization and .Common: only the members that mxutil calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenranix.Modeler.Utility
{
	/// <summary>
	/// Marks a class that the start-up creates and registers under each interface it implements.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceAttribute : Attribute
	{
	}

	public static class EnumUtil
	{
		public static IEnumerable<TEnum> GetValues<TEnum>()
		{
			return Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
		}

		/// <summary>
		/// Returns the attribute on the field of the enum value, or null when it has none.
		/// </summary>
		public static TAttribute GetAttribute<TAttribute, TEnum>(TEnum value) where TAttribute : Attribute
		{
			return typeof(TEnum).GetField(value.ToString())?.GetCustomAttribute<TAttribute>();
		}
	}

	public static class EnumerableExtensions
	{
		/// <summary>
		/// Yields the seed, then next(seed), and so on until next gives null.
		/// </summary>
		public static IEnumerable<T> Repeat<T>(this T seed, Func<T, T> next) where T : class
		{
			for (var item = seed; item != null; item = next(item))
				yield return item;
		}

		public static String CompactCommaSeparated(this IEnumerable<String> values)
		{
			return String.Join(",", values);
		}
	}
}

namespace Zenranix.Modeler.Utility.Versioning
{
	public interface IModelerVersionProvider
	{
		String GetVersionWithBuildNumber();
	}

	[Service]
	public class ModelerVersionProvider : IModelerVersionProvider
	{
		public String GetVersionWithBuildNumber()
		{
			return typeof(ModelerVersionProvider).Assembly.GetName().Version.ToString();
		}
	}
}

namespace Zenranix.Modeler.Internationalization
{
	/// <summary>
	/// Leaves every text as it is written.
	/// </summary>
	public class OriginalTextProvider
	{
	}

	public static class Localizations
	{
		private static OriginalTextProvider provider;

		public static void UseCustomLocalizationProvider(OriginalTextProvider customProvider)
		{
			provider = customProvider;
		}
	}
}

namespace Zenranix.Modeler.Common
{
	/// <summary>
	/// A point on a document; stored as Point.
	/// </summary>
	public struct Location
	{
	}

	/// <summary>
	/// A width and height; stored as Size.
	/// </summary>
	public struct Dimensions
	{
	}
}
