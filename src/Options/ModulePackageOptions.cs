/*
 * Options for packaging a single module: its name, whether to keep only required userlib files,
 * and an optional exclusion pattern.
 */
using System.Text.RegularExpressions;

namespace Zenranix.MxUtil.Options
{
    public class ModulePackageOptions : PackageOptions
    {
        public string ModuleName { get; set; }
        public bool FilterRequiredLibs { get; set; }
        public Regex FileExclusionFilter { get; set; }
    }
}
