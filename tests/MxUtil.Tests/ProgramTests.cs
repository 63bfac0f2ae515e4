/*
 * Runs Program.Main as a user would, with Console.Out captured, and checks exit codes, printed
 * text and files. With a target path, generate-storage-names exits 0, prints Done. and writes the
 * type cache lines; --help exits 0 with the usage; no arguments, a missing target file or an
 * unknown command exit 2.
 */
using System;
using System.IO;
using Xunit;
using Zenranix.MxUtil;

namespace MxUtil.Tests
{
	/// <summary>
	/// Runs the program as a user does, with the console captured; these tests share the console, so
	/// they stay in this one class and do not run at once.
	/// </summary>
	public class ProgramTests
	{
		private static (Int32 exitCode, String output) Run(params String[] args)
		{
			var originalOut = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// Main runs before output.ToString because tuple elements are evaluated left to
				// right, so the captured text is complete; finally restores the console even when
				// Main throws.
				return (Program.Main(args), output.ToString());
			}
			finally
			{
				Console.SetOut(originalOut);
			}
		}

		[Fact]
		public void GenerateStorageNamesWritesTheSortedLinesOfTheTypeCache()
		{
			// A GUID name avoids clashes with other files in the temp folder, and finally deletes
			// the file whether or not the asserts pass.
			var targetFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
			try
			{
				var (exitCode, output) = Run("generate-storage-names", targetFile);

				Assert.Equal(0, exitCode);
				Assert.Contains("Done.", output);
				// Element's name and documentation appear under both subclasses, IContainer
				// resolves to Folder as its only implementing model class, and DocumentName
				// resolves to Document through IIdentifier<Document>; every line ends in a bare
				// \n.
				Assert.Equal(
					"Projects.Document\n" +
					"Projects.Document.container: Projects.Folder by-id\n" +
					"Projects.Document.documentation: String [DesignTime]\n" +
					"Projects.Document.name: String\n" +
					"Projects.Document.template: Projects.Document by-name\n" +
					"Projects.Folder\n" +
					"Projects.Folder.documentation: String [DesignTime]\n" +
					"Projects.Folder.documents: list Projects.Document\n" +
					"Projects.Folder.kind: enum(Normal,AddOn)\n" +
					"Projects.Folder.name: String\n",
					File.ReadAllText(targetFile));
			}
			finally
			{
				File.Delete(targetFile);
			}
		}

		[Fact]
		public void UsageListsTheCommandsAndHelpShowsTheCommandUsage()
		{
			var (exitCode, output) = Run();
			Assert.Equal(2, exitCode);
			Assert.Contains("Available commands:" + Environment.NewLine + "   generate-storage-names", output);

			(exitCode, output) = Run("generate-storage-names", "--help");
			Assert.Equal(0, exitCode);
			Assert.Contains("Usage: mxutil generate-storage-names [options] <target-file>", output);
		}

		[Fact]
		public void BadCommandLinesFailWithoutWritingAFile()
		{
			// An empty temporary working directory lets the last assert prove that the relative
			// out.txt was never created; the original directory is restored before the temporary
			// one is deleted.
			var workingDirectory = Directory.CreateTempSubdirectory().FullName;
			var originalDirectory = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(workingDirectory);
			try
			{
				var (exitCode, output) = Run("generate-storage-names");
				Assert.Equal(2, exitCode);
				Assert.Contains("Invalid options or too few arguments given", output);

				(exitCode, output) = Run("unknown-command", "out.txt");
				Assert.Equal(2, exitCode);
				Assert.Empty(Directory.GetFiles(workingDirectory));
			}
			finally
			{
				Directory.SetCurrentDirectory(originalDirectory);
				Directory.Delete(workingDirectory, true);
			}
		}
	}
}
