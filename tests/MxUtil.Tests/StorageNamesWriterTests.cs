/*
 * Checks the storage-names text written for small model types made for each case: how each
 * property type, storage type and retention is spelled, which types and properties are left out,
 * the ordinal sort order, and the exceptions for types that cannot be mapped. Each case builds a
 * TypeCache from its types and the same conversions, writes a temp file and compares the whole
 * text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xunit;
using Zenranix.Modeler.Common;
using Zenranix.Modeler.Storage;
using Zenranix.Modeler.Storage.Caches;
using Zenranix.MxUtil.Metamodel;

namespace MxUtil.Tests
{
	public enum Shade
	{
		A,
		B
	}

	public interface ITarget
	{
	}

	public class TargetName : IIdentifier<ITarget>
	{
	}

	[ModelType("T", "Target")]
	public class Target : ITarget
	{
	}

	/// <summary>
	/// Target has one base type (Object) and SubTarget has two, so of the two classes implementing
	/// ITarget the expected output picks Target for both interface and byName.
	/// </summary>
	[ModelType("T", "SubTarget")]
	public class SubTarget : Target
	{
	}

	[ModelType("T", "Mapped")]
	public class Mapped
	{
		[StoredProperty("boolean")] public Boolean Boolean { get; set; }
		[StoredProperty("integer")] public Int32 Integer { get; set; }
		[StoredProperty("double")] public Double Double { get; set; }
		[StoredProperty("dateTime")] public DateTime DateTime { get; set; }
		[StoredProperty("string")] public String String { get; set; }
		[StoredProperty("guid")] public Guid Guid { get; set; }
		/// <summary>
		/// Location, Dimensions and Color are written as Point, Size and Color, and Int32 is
		/// written as Integer.
		/// </summary>
		[StoredProperty("location")] public Location Location { get; set; }
		[StoredProperty("dimensions")] public Dimensions Dimensions { get; set; }
		[StoredProperty("color")] public Color Color { get; set; }
		[StoredProperty("enum")] public Shade Enum { get; set; }
		[StoredProperty("list")] public List<Target> List { get; set; }
		[StoredProperty("byValue")] public Target ByValue { get; set; }
		/// <summary>
		/// Only ByID adds a by-id suffix; byValue prints the bare model name.
		/// </summary>
		[StoredProperty("byId", StorageType = StorageType.ByID)] public Target ById { get; set; }
		[StoredProperty("interface")] public ITarget Interface { get; set; }
		[StoredProperty("byName")] public TargetName ByName { get; set; }
		/// <summary>
		/// LocalIdentifier&lt;SubTarget&gt; resolves to its type argument directly and is written
		/// as T.SubTarget local-by-name.
		/// </summary>
		[StoredProperty("localByName")] public LocalIdentifier<SubTarget> LocalByName { get; set; }
		/// <summary>
		/// Version, mapped to None in the test conversions, is written as String; Uri, mapped to
		/// Binary, is written as Blob.
		/// </summary>
		[StoredProperty("noConversion")] public Version NoConversion { get; set; }
		[StoredProperty("conversion")] public Uri Conversion { get; set; }
		/// <summary>
		/// Non-default retentions add a bracketed suffix; the default Persistent adds none.
		/// </summary>
		[StoredProperty("designTime", Retention = RetentionType.DesignTime)] public String DesignTime { get; set; }
		[StoredProperty("runTime", Retention = RetentionType.RunTime)] public String RunTime { get; set; }
	}

	[ModelType("U", "Base")]
	public abstract class Base
	{
		[StoredProperty("inherited")] public String Inherited { get; set; }
	}

	[ModelType("U", "Concrete")]
	public class Concrete : Base
	{
		/// <summary>
		/// Zed precedes alpha because the sort is ordinal: 'Z' is 0x5A and 'a' is 0x61.
		/// </summary>
		[StoredProperty("Zed")] public String Zed { get; set; }
		[StoredProperty("alpha")] public String Alpha { get; set; }
		/// <summary>
		/// Retention None drops the property from the output.
		/// </summary>
		[StoredProperty("dropped", Retention = RetentionType.None)] public String Dropped { get; set; }
	}

	[ModelType("U", "OldThing")]
	public class OldThing
	{
		[StoredProperty("name")] public String Name { get; set; }
	}

	public interface IOrphan
	{
	}

	public class OrphanName : IIdentifier<IOrphan>
	{
	}

	[ModelType("V", "Broken")]
	public class Broken
	{
		/// <summary>
		/// TimeSpan has no mapping, so writing Broken throws InvalidOperationException.
		/// </summary>
		[StoredProperty("span")] public TimeSpan Span { get; set; }
	}

	[ModelType("V", "Orphaned")]
	public class Orphaned
	{
		/// <summary>
		/// OrphanName refers to IOrphan, which no cached class implements, so writing throws an
		/// ArgumentException that names it.
		/// </summary>
		[StoredProperty("orphan")] public OrphanName Orphan { get; set; }
	}

	public class StorageNamesWriterTests
	{
		private static String Write(params Type[] types)
		{
			var conversions = new Dictionary<Type, ConversionType> { { typeof(Version), ConversionType.None }, { typeof(Uri), ConversionType.Binary } };
			// GetTempFileName creates an empty file for the writer to fill; finally deletes it
			// even when writing throws, as in UnmappedTypesThrow.
			var path = Path.GetTempFileName();
			try
			{
				new StorageNamesWriter(new TypeCache(types, conversions)).WriteStorageNamesFile(path);
				return File.ReadAllText(path);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void PropertyTypesAndRetentionsAreMapped()
		{
			// SubTarget comes first, so the interface must be mapped by the count of base types.
			Assert.Equal(
				"T.Mapped\n" +
				"T.Mapped.boolean: Boolean\n" +
				"T.Mapped.byId: T.Target by-id\n" +
				"T.Mapped.byName: T.Target by-name\n" +
				"T.Mapped.byValue: T.Target\n" +
				"T.Mapped.color: Color\n" +
				"T.Mapped.conversion: Blob\n" +
				"T.Mapped.dateTime: DateTime\n" +
				"T.Mapped.designTime: String [DesignTime]\n" +
				"T.Mapped.dimensions: Size\n" +
				"T.Mapped.double: Double\n" +
				"T.Mapped.enum: enum(A,B)\n" +
				"T.Mapped.guid: Guid\n" +
				"T.Mapped.integer: Integer\n" +
				"T.Mapped.interface: T.Target\n" +
				"T.Mapped.list: list T.Target\n" +
				"T.Mapped.localByName: T.SubTarget local-by-name\n" +
				"T.Mapped.location: Point\n" +
				"T.Mapped.noConversion: String\n" +
				"T.Mapped.runTime: String [RunTime]\n" +
				"T.Mapped.string: String\n" +
				"T.SubTarget\n" +
				"T.Target\n",
				Write(typeof(SubTarget), typeof(Target), typeof(Mapped)));
		}

		[Fact]
		public void LeftOutTypesAndPropertiesAndOrdinalOrder()
		{
			// OldThing and the abstract Base get no block of their own, but Base's inherited
			// property is listed under Concrete; an empty cache gives an empty file.
			Assert.Equal(
				"U.Concrete\n" +
				"U.Concrete.Zed: String\n" +
				"U.Concrete.alpha: String\n" +
				"U.Concrete.inherited: String\n",
				Write(typeof(OldThing), typeof(Concrete), typeof(Base)));
			Assert.Equal("", Write());
		}

		[Fact]
		public void UnmappedTypesThrow()
		{
			Assert.Throws<InvalidOperationException>(() => Write(typeof(Broken)));
			var exception = Assert.Throws<ArgumentException>(() => Write(typeof(Orphaned)));
			Assert.Contains(nameof(IOrphan), exception.Message);
		}
	}
}
