// Stand-in for the host IDE's libraries Zenranix.Modeler.Storage and .Storage.Caches: a type cache
// read by reflection from model classes that carry the attributes below. Only the members that
// mxutil calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zenranix.Modeler.Storage.Caches;
using Zenranix.Modeler.Storage.Sample;

namespace Zenranix.Modeler.Storage
{
	public enum RetentionType
	{
		None,
		Persistent,
		DesignTime,
		RunTime
	}

	[Flags]
	public enum StoragePropertyType
	{
		Persistent = 1,
		Stored = 2
	}

	public enum StorageMoment
	{
		Committed
	}

	public enum StorageType
	{
		ByValue,
		ByID
	}

	public enum ConversionType
	{
		None,
		Binary
	}

	/// <summary>
	/// Implemented by a type that refers to a T by its name.
	/// </summary>
	public interface IIdentifier<T>
	{
	}

	/// <summary>
	/// Refers to a T by a name that is local to its container.
	/// </summary>
	public class LocalIdentifier<T>
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ModelTypeAttribute : Attribute
	{
		public ModelTypeAttribute(String @namespace, String name)
		{
			Namespace = @namespace;
			Name = name;
		}

		public String Namespace { get; private set; }
		public String Name { get; private set; }
		public String QualifiedName => Namespace + "." + Name;
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class StoredPropertyAttribute : Attribute
	{
		public StoredPropertyAttribute(String name)
		{
			Name = name;
		}

		public String Name { get; private set; }
		public RetentionType Retention { get; set; } = RetentionType.Persistent;
		public StorageType StorageType { get; set; } = StorageType.ByValue;
	}

	public static class Database
	{
		/// <summary>
		/// The type cache of the sample metamodel.
		/// </summary>
		public static ITypeCache TypeCache { get; } = new TypeCache(
			new[] { typeof(Element), typeof(Folder), typeof(Document) },
			new Dictionary<Type, ConversionType>());
	}
}

namespace Zenranix.Modeler.Storage.Caches
{
	public interface ITypeCache
	{
		IEnumerable<CachedType> GetAllTypes();
		Boolean HasType(Type type);
		CachedType GetCachedType(Type type);
		Boolean CanConvertType(Type type);
		ConversionType GetConversionType(Type type);
	}

	public interface ICachedProperty
	{
		Boolean IsList { get; }
		Type ElementType { get; }
		StoredPropertyAttribute Attribute { get; }
	}

	/// <summary>
	/// Holds each given type that carries a ModelTypeAttribute, abstract ones too.
	/// </summary>
	public class TypeCache : ITypeCache
	{
		private readonly Dictionary<Type, CachedType> cachedTypes;
		private readonly IDictionary<Type, ConversionType> conversions;

		public TypeCache(IEnumerable<Type> types, IDictionary<Type, ConversionType> conversions)
		{
			cachedTypes = types
				.Select(t => new CachedType(t, t.GetCustomAttribute<ModelTypeAttribute>(false)))
				.Where(ct => ct.Attribute != null)
				.ToDictionary(ct => ct.Type);
			this.conversions = conversions;
		}

		public IEnumerable<CachedType> GetAllTypes()
		{
			return cachedTypes.Values;
		}

		/// <summary>
		/// True for a cached type, and for an interface that a cached class implements.
		/// </summary>
		public Boolean HasType(Type type)
		{
			return cachedTypes.ContainsKey(type) || (type.IsInterface && cachedTypes.Keys.Any(type.IsAssignableFrom));
		}

		public CachedType GetCachedType(Type type)
		{
			return cachedTypes[type];
		}

		public Boolean CanConvertType(Type type)
		{
			return conversions.ContainsKey(type);
		}

		public ConversionType GetConversionType(Type type)
		{
			return conversions[type];
		}
	}

	public class CachedType
	{
		public CachedType(Type type, ModelTypeAttribute attribute)
		{
			Type = type;
			Attribute = attribute;
		}

		public Type Type { get; private set; }
		public ModelTypeAttribute Attribute { get; private set; }

		/// <summary>
		/// The properties that carry a StoredPropertyAttribute, inherited ones too when deep. Every
		/// such property counts as persistent, stored and committed.
		/// </summary>
		public IEnumerable<ICachedProperty> GetProperties(StoragePropertyType propertyType, StorageMoment moment, Boolean deep)
		{
			var flags = BindingFlags.Public | BindingFlags.Instance | (deep ? 0 : BindingFlags.DeclaredOnly);
			return Type.GetProperties(flags)
				.Select(p => new CachedProperty(p))
				.Where(p => p.Attribute != null);
		}
	}

	public class CachedProperty : ICachedProperty
	{
		public CachedProperty(PropertyInfo property)
		{
			IsList = property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>);
			ElementType = IsList ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;
			Attribute = property.GetCustomAttribute<StoredPropertyAttribute>();
		}

		public Boolean IsList { get; private set; }
		public Type ElementType { get; private set; }
		public StoredPropertyAttribute Attribute { get; private set; }
	}
}
