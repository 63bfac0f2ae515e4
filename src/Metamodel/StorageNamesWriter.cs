/*
 * Writes a text file listing the storage names of the model. The type cache supplies the types,
 * skipping abstract ones and those whose name starts with "Old". For each remaining type it writes
 * the qualified type name, then one line per stored property whose retention is not None. Each
 * property line has the form "Namespace.Name.Prop: storage-type" plus an optional retention
 * suffix. GetElementType turns each property's CLR element type into that storage-type text, and
 * GetClassType maps interfaces to a registered class. All lines are sorted ordinally and each ends
 * in "\n".
 */
using Zenranix.Common;
using Zenranix.Modeler.Common;
using Zenranix.Modeler.Storage;
using Zenranix.Modeler.Storage.Caches;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxUtil.Metamodel
{
	public class StorageNamesWriter
	{
		private ITypeCache typeCache;

		public StorageNamesWriter([NotNull] ITypeCache typeCache)
		{
			if (typeCache == null) throw new ArgumentNullException("typeCache");

			this.typeCache = typeCache;
		}

		public void WriteStorageNamesFile(String storageNamesFilePath)
		{
			// Suffix for each property line. Persistent adds nothing, so a DesignTime string
			// property ends in ": String [DesignTime]", while a Persistent one ends in ": String".
			var retentionTypeToString = new Dictionary<RetentionType, String>
				{
					{ RetentionType.Persistent, "" },
					{ RetentionType.DesignTime, " [DesignTime]" },
					{ RetentionType.RunTime, " [RunTime]" },
				};

			var cachedTypes = typeCache.GetAllTypes()
				// Remove non-instantiatable model classes
				.Where(ct => !ct.Type.IsAbstract && !ct.Type.Name.StartsWith("Old"));

			IEnumerable<String> unsortedNames = cachedTypes.SelectMany(ct =>
			{
				var qualifiedName = ct.Attribute.Namespace + "." + ct.Attribute.Name;
				var resultNames = new List<String>() { qualifiedName };
				// Properties whose retention is None are left out entirely. Each kept property
				// becomes one line after its type's line.
				var properties = ct.GetProperties(StoragePropertyType.Persistent | StoragePropertyType.Stored, StorageMoment.Committed, deep: true).Where(p => p.Attribute.Retention != RetentionType.None);
				resultNames.AddRange(properties.Select(p =>
					$"{qualifiedName}.{p.Attribute.Name}: {GetStorageType(p)}{retentionTypeToString[p.Attribute.Retention]}"));
				return resultNames;
			});

			// Ordinal comparison keeps the order the same under any culture. A type's own line
			// sorts before its property lines because it is their prefix.
			var sortedNames = unsortedNames.OrderBy(n => n, StringComparer.Ordinal);

			// The names are built lazily, so any exception from GetElementType is raised inside
			// String.Join, before WriteAllText runs. In that case no file is written or
			// overwritten.
			File.WriteAllText(storageNamesFilePath, String.Join("", sortedNames.Select(n => n + "\n")));
		}

		private String GetStorageType(ICachedProperty property)
		{
			// List properties get a "list " prefix, so a list of Int32 becomes "list Integer".
			return (property.IsList ? "list " : "") + GetElementType(property);
		}

		private String GetElementType(ICachedProperty property)
		{
			// The checks run in a fixed order: fixed primitive mappings, enums, cached model
			// types, identifier types, then convertible types. The first match wins.
			var elementType = property.ElementType;
			if (elementType == typeof(Boolean))
				return "Boolean";
			if (elementType == typeof(Int32))
				return "Integer";
			if (elementType == typeof(Double))
				return "Double";
			if (elementType == typeof(DateTime))
				return "DateTime";
			if (elementType == typeof(String))
				return "String";
			if (elementType == typeof(Guid))
				return "Guid";
			if (elementType == typeof(Location))
				return "Point";
			if (elementType == typeof(Dimensions))
				return "Size";
			if (elementType == typeof(Color))
				return "Color";
			if (elementType.IsEnum)
				return "enum(" + Enum.GetNames(elementType).CompactCommaSeparated() + ")";
			if (typeCache.HasType(elementType))
			{
				// An interface element type is replaced by a registered class before the lookup.
				// References stored by ID get a " by-id" suffix.
				var classType = GetClassType(elementType);
				return typeCache.GetCachedType(classType).Attribute.QualifiedName + (property.Attribute.StorageType == StorageType.ByID ? " by-id" : "" );
			}
			if (IsIdentifierType(elementType))
			{
				// Types implementing IIdentifier<T> are written as the class behind T, followed by
				// " by-name".
				var referencedType = GetReferencedType(elementType);
				return typeCache.GetCachedType(referencedType).Attribute.QualifiedName + " by-name";
			}
			if (IsLocalIdentifierType(elementType))
			{
				// Unlike the IIdentifier case, T is looked up directly without GetClassType. So T
				// must itself be a cached type.
				var referencedType = elementType.GenericTypeArguments[0];
				return typeCache.GetCachedType(referencedType).Attribute.QualifiedName + " local-by-name";
			}
			if (typeCache.CanConvertType(elementType))
			{
				// Any other convertible type is written as "String" when its conversion type is
				// None, and as "Blob" otherwise.
				return (typeCache.GetConversionType(elementType) == ConversionType.None) ? "String" : "Blob";
			}
			// A type that matches no case stops the whole file write.
			throw new InvalidOperationException();
		}

		private Type GetClassType(Type classOrInterfaceType)
		{
			if (classOrInterfaceType.IsClass)
				return classOrInterfaceType;
			
			// Takes the cached classes that implement the interface, ordered ascending by
			// GetBaseTypeCount. FirstOrDefault takes the lowest count. OrderBy is stable, so ties
			// keep type-cache order.
			Type cachedBaseType = (from t in typeCache.GetAllTypes().Select(t => t.Type)
					where t.IsClass && classOrInterfaceType.IsAssignableFrom(t)
					orderby GetBaseTypeCount(t)
					select t).FirstOrDefault();

			if (cachedBaseType == null)
			{
				// FullName can be null for some types, so the message falls back to Name.
				throw new ArgumentException("No registered model class for interface " + (classOrInterfaceType.FullName ?? classOrInterfaceType.Name));
			}

			return cachedBaseType;
		}

		private static Int32 GetBaseTypeCount(Type type)
		{
			return type.Repeat(t => t.BaseType).Count();
		}

		private static bool IsIdentifierType(Type elementType)
		{
			return
				elementType
					.GetInterfaces()
					.Where(i => i.IsGenericType)
					.Any(i => i.GetGenericTypeDefinition() == typeof(IIdentifier<>));
		}

		private static bool IsLocalIdentifierType(Type elementType)
		{
			return elementType.IsGenericType && elementType.GetGenericTypeDefinition() == typeof(LocalIdentifier<>);
		}

		private Type GetReferencedType(Type elementType)
		{
			// Looking up the open generic interface by name finds the implemented IIdentifier<X>.
			// X is then resolved through GetClassType, so an interface argument becomes its class.
			Type identifierType = elementType.GetInterface(typeof(IIdentifier<>).FullName);
			return GetClassType(identifierType.GetGenericArguments()[0]);
		}
	}
}
