// Stand-in for the host IDE's metamodel: a few model classes, so that Database.TypeCache holds
// real types to write.
using System;
using System.Collections.Generic;

namespace Zenranix.Modeler.Storage.Sample
{
	public enum FolderKind
	{
		Normal,
		AddOn
	}

	public interface IContainer
	{
	}

	/// <summary>
	/// Refers to a document by its name.
	/// </summary>
	public class DocumentName : IIdentifier<Document>
	{
	}

	[ModelType("Projects", "Element")]
	public abstract class Element
	{
		[StoredProperty("name")]
		public String Name { get; set; }

		[StoredProperty("documentation", Retention = RetentionType.DesignTime)]
		public String Documentation { get; set; }
	}

	[ModelType("Projects", "Folder")]
	public class Folder : Element, IContainer
	{
		[StoredProperty("kind")]
		public FolderKind Kind { get; set; }

		[StoredProperty("documents")]
		public List<Document> Documents { get; set; }
	}

	[ModelType("Projects", "Document")]
	public class Document : Element
	{
		[StoredProperty("container", StorageType = StorageType.ByID)]
		public IContainer Container { get; set; }

		[StoredProperty("template")]
		public DocumentName Template { get; set; }
	}
}
