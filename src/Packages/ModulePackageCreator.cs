/*
 * Builds a module package from a module of a loaded project. Create gathers the module's
 * dependency candidate files, optionally narrows the userlib files to those marked as required by
 * this module, and drops any path matching the exclusion regex. It then synchronizes and checks
 * the project before calling the module package exporter. Errors in the module abort the export
 * with false. Missing generated sources are regenerated, and usages of other modules only print a
 * warning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenranix.Common;
using Zenranix.Common.Util;
using Zenranix.Modeler.Common;
using Zenranix.Modeler.CodeActions;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Dependencies;
using Zenranix.Modeler.Main.FileSystems;
using Zenranix.Modeler.Packages;
using Zenranix.Modeler.Projects;
using Zenranix.Modeler.Projects.Checks;
using Zenranix.Modeler.Projects.Conversions;
using Zenranix.Modeler.Storage;
using Zenranix.Modeler.Utility;
using Zenranix.MxUtil.Options;

namespace Zenranix.MxUtil.Packages
{
    public interface IModulePackageCreator
    {
        bool Create(IModule module, string packageFilePath, ModulePackageOptions packageOptions);
    }

    [Service]
    public class ModulePackageCreator : IModulePackageCreator
    {
        private readonly IProjectChecker projectChecker;
        private readonly IModulePackageExporter packageExporter;
        private readonly IFileSystemPluginRegistry fileSystemPluginRegistry;
        private readonly IActionsWithMissingFilesFinder actionsWithMissingFilesFinder;
        /// <summary>
        /// Every registered code files manager; each one writes its files when actions are missing
        /// generated sources.
        /// </summary>
        private readonly IEnumerable<ICodeFilesManager> codeFilesManagers;

        public ModulePackageCreator(IProjectChecker projectChecker, IModulePackageExporter packageExporter,
            IFileSystemPluginRegistry fileSystemPluginRegistry, IActionsWithMissingFilesFinder actionsWithMissingFilesFinder, IEnumerable<ICodeFilesManager> codeFilesManagers)
        {
            this.projectChecker = projectChecker;
            this.packageExporter = packageExporter;
            this.fileSystemPluginRegistry = fileSystemPluginRegistry;
            this.actionsWithMissingFilesFinder = actionsWithMissingFilesFinder;
            this.codeFilesManagers = codeFilesManagers;
        }

        /// <summary>
        /// Each filter step is skipped when its option is off or null. The returned value is false
        /// only when the prerequisite checks fail; otherwise the export runs and true is returned.
        /// </summary>
        public bool Create(IModule module, string packageFilePath, ModulePackageOptions packageOptions)
        {
            var dependencyFiles = DependencyUtil.GetDependencyCandidates(module);
            var candidateFiles = packageOptions.FilterRequiredLibs ? FilterOnRequiredLibs(packageOptions, dependencyFiles) : dependencyFiles;
            var effectiveFiles = packageOptions.FileExclusionFilter == null ? candidateFiles : FilterFiles(packageOptions, candidateFiles);
            return this.Export(module, effectiveFiles, packageFilePath);
        }

        private static IEnumerable<string> FilterOnRequiredLibs(ModulePackageOptions packageOptions, IEnumerable<string> files)
        {
            var requiredLibMarker = ("." + packageOptions.ModuleName + ".RequiredLib").ToLower();
            // Materialized once so the several Where passes and the Contains lookups below do not
            // re-enumerate the source.
            var filesList = files.ToList();
            var requiredLibs = filesList.Where(f => TopFolder(f).ToLower() == "userlib" && f.ToLower().EndsWith(requiredLibMarker)).ToList();
            var requiredLibsFiles = requiredLibs.Select(f => f.Substring(0, f.Length - requiredLibMarker.Length)).Where(f => filesList.Contains(f));
            return filesList.Where(f => TopFolder(f).ToLower() != "userlib").Concat(requiredLibsFiles).Concat(requiredLibs);
        }

        private static IEnumerable<string> FilterFiles(ModulePackageOptions packageOptions, IEnumerable<string> files)
        {
            return files.Where(f => !packageOptions.FileExclusionFilter.IsMatch(f));
        }

        /// <summary>
        /// Strips the last path segment repeatedly until no directory is left. For example,
        /// "userlib/x/a.jar" becomes "userlib/x", then "userlib", and "userlib" is returned.
        /// </summary>
        private static string TopFolder(string file)
        {
            var dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir))
                return TopFolder(dir);
            return file;
        }

        private bool Export(IModule module, IEnumerable<string> extraFiles, string packageFile)
        {
            var project = module.GetProject();

            if (!this.CheckPrerequisites(project, module))
                return false;

            CheckReferencesToOtherModules(module);
            // ToList forces the deferred Where/Concat filter chain built in Create, so the filters
            // are evaluated here, after the prerequisite checks.
            packageExporter.Export(module, extraFiles.ToList(), packageFile, false, null);
            return true;
        }

        /// <summary>
        /// The project is synchronized with the file system first, so the error check and the
        /// missing-file search below work on its current files. Returns false only when the module
        /// has errors; regenerating missing sources does not stop the export.
        /// </summary>
        private bool CheckPrerequisites(IProject project, IModule module)
        {
            this.fileSystemPluginRegistry.Synchronize(project, SynchronizeMode.Partial | SynchronizeMode.UpdateRenamedFiles | SynchronizeMode.ExclSelectiveSynchronizationRequired);

            if (this.CheckForErrors(project, module))
                return false;

            var (actionsWithMissingFiles, missingFileLocations) = this.actionsWithMissingFilesFinder.GetActionsAndSourcesWithMissingFiles(module);

            if (actionsWithMissingFiles.Any())
            {
                Console.WriteLine($"These {missingFileLocations} actions are missing generated source files. Regenerating them...");
                this.codeFilesManagers.ForEach(mgr => mgr.WriteFiles(project));
            }
            return true;
        }

        /// <summary>
        /// Builds the message prefix. No locations gives an empty string, one gives "In A: ", and
        /// several give "In [A, B]: ".
        /// </summary>
        private static string DescribeLocations(IList<ILocation> locations)
        {
            switch (locations.Count)
            {
                case 0: return "";
                case 1: return "In " + DescribeLocation(locations.First()) + ": ";
                default: return "In [" + string.Join(", ", locations.Select(DescribeLocation)) + "]: ";
            }
        }

        private static string DescribeLocation(ILocation location)
        {
            return location.GetDocumentText() + " (element: " + location.GetElementText() + ")";
        }

        /// <summary>
        /// Returns true when errors exist, which is the reverse of CheckPrerequisites. The project
        /// is postprocessed before checking. Only Error-severity problems with at least one
        /// location in this module are kept, and each problem lists only that module's locations,
        /// e.g. " - In Doc (element: E): message".
        /// </summary>
        private bool CheckForErrors(IProject project, IModule module)
        {
            ProjectUtil.PostprocessProject(project);
            var errors = projectChecker.Check(project).GetAllProblems()
                .Where(pi => pi.Severity == ProblemSeverity.Error && pi.Locations.Any(location => location.GetModuleText() == module.Name))
                .Select(pi => " - " + DescribeLocations(pi.Locations.Where(location => location.GetModuleText() == module.Name).ToList()) + pi.Message).ToList();
            if (errors.Any())
            {
                Console.WriteLine("ERROR: The module contains errors. You must solve these errors before exporting. The following errors are found:");
                errors.ForEach(Console.WriteLine);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the usage's origin is the document itself, only the document is described;
        /// otherwise the origin element is appended in parentheses.
        /// </summary>
        private static string DescribeUsageLocation(Usage usage)
        {
            if (Object.Equals(usage.Document, usage.FocusableOrigin))
                return Description.TypeAndName(usage.Document, false, true);

            return $"{Description.TypeAndName(usage.Document, false, true)} (element {usage.FocusableOrigin})";
        }

        /// <summary>
        /// Prints a warning only and never blocks the export, even when usages of other modules are
        /// found.
        /// </summary>
        private static void CheckReferencesToOtherModules(IModule module)
        {
            var usages = ModuleUtil.FindExternalUsages(module).ToList();
            if (!usages.Any())
                return;

            Console.WriteLine("WARNING: The module uses other modules. It is recommended to remove all usages of other modules before export to prevent errors when the module is imported to a different project. The following usages are found:");
            usages.ForEach(usage => Console.WriteLine(" - " + DescribeUsageLocation(usage) + " uses " + usage.Description));
        }
    }
}
