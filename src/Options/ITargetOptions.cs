/*
 * Holds the target file path, taken from the second remaining argument.
 */
using System;

namespace Zenranix.MxUtil.Options
{
	public interface ITargetOptions
	{
		String TargetFile { get; set; }
	}
}
