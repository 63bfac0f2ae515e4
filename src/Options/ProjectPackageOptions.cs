/*
 * Options for packaging a whole project, with a flag for including a snapshot.
 */
namespace Zenranix.MxUtil.Options
{
    public class ProjectPackageOptions : PackageOptions
    {
        public bool IncludeSnapshot { get; set; }
    }
}
