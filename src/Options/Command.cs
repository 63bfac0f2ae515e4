/*
 * The commands the tool accepts. None stands for a missing or unknown command.
 */
using Zenranix.MxUtil.Attribute;

namespace Zenranix.MxUtil.Options
{
	public enum Command
	{
		None,

		[CommandDescription("generate-storage-names", "<target-file>")]
		GenerateStorageNames
	}
}
