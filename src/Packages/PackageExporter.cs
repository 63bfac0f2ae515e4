/*
 * Runs the shared steps of every package command. It loads and converts the .mpr project named by
 * TargetFile and resolves the output folder. It then passes both, with the concrete options type,
 * to the supplied createPackage delegate, whose int result is returned. Invalid input returns the
 * parser's Usage() result, while load or conversion failures throw. "Done." is printed only when
 * the delegate returns 0.
 */
using System;
using System.IO;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Projects;
using Zenranix.Modeler.Projects.Conversions;
using Zenranix.Modeler.Storage;
using Zenranix.Modeler.Utility;
using Zenranix.MxUtil.Options;

namespace Zenranix.MxUtil.Packages
{
    internal interface IPackageExporter
    {
        int Export<T>(T packageOptions, Func<T, IProject, string, int> createPackage) where T : PackageOptions;
    }

    [Service]
    internal class PackageExporter : IPackageExporter
    {
        private readonly IOptionsParser optionsParser;
        private readonly IFileSystem fileSystem;

        public PackageExporter(IOptionsParser optionsParser, IFileSystem fileSystem)
        {
            this.optionsParser = optionsParser;
            this.fileSystem = fileSystem;
        }

        public int Export<T>(T packageOptions, Func<T, IProject, string, int> createPackage) where T : PackageOptions
        {
            var project = LoadProject(packageOptions);
            if (project == null)
                return optionsParser.Usage();

            string packageDir = GetOutputFolder(packageOptions, project);
            if (packageDir == null)
                return optionsParser.Usage();

            var result = createPackage(packageOptions, project, packageDir);
            if (result == 0)
            {
                Console.WriteLine("Done.");
            }
            return result;
        }

        /// <summary>
        /// TargetFile is resolved to a full path against the current directory. A missing file is
        /// reported before a wrong extension; the extension check ignores case, so ".MPR" is
        /// accepted.
        /// </summary>
        private Project LoadProject(PackageOptions packageOptions)
        {
            var projectFilePath = Path.GetFullPath(packageOptions.TargetFile);
            if (!fileSystem.FileExists(projectFilePath))
            {
                Console.WriteLine($"The specified project file '{projectFilePath}' doesn't exist.");
                return null;
            }
            if (Path.GetExtension(projectFilePath).ToLower() != ".mpr")
            {
                Console.WriteLine($"Invalid project file at '{projectFilePath}'.");
                return null;
            }
            var project = Database.Do(projectFilePath, false, db => db.Load<Project>(null, true));
            if (project == null)
                throw new InvalidOperationException($"The project in '{projectFilePath}' could not be loaded.");
            // The project is converted automatically before use; if conversion fails, an exception
            // is thrown rather than Usage() being returned.
            if (!project.ConvertProject(projectFilePath, ConversionMode.Automatic))
                throw new InvalidOperationException("The project could not be converted.");
            return project;
        }

        private static string GetOutputFolder(PackageOptions packageOptions, IProject project)
        {
            // A null or empty PackageDir falls back to the project's own directory. Only when both
            // are empty does this return null, which Export turns into Usage().
            var packageDir = string.IsNullOrEmpty(packageOptions.PackageDir) ? project.ProjectDir : packageOptions.PackageDir;

            if (string.IsNullOrEmpty(packageDir))
            {
                Console.WriteLine("Unable to determine output folder.");
                return null;
            }
            return packageDir;
        }
    }
}
