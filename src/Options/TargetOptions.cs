using System;

namespace Zenranix.MxUtil.Options
{
	/// <summary>
	/// Holds the target file path taken from the second positional argument.
	/// </summary>
	public class TargetOptions : ITargetOptions
	{
		public String TargetFile { get; set; }
	}
}
