/*
 * Common options for every package command: the project file to load and the output folder.
 */
namespace Zenranix.MxUtil.Options
{
    public abstract class PackageOptions : ITargetOptions
    {
        public string TargetFile { get; set; }
        public string PackageDir { get; set; }
    }
}
