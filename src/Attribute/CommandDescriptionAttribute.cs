/*
 * Attribute that ties an enum value to the command word typed on the command line and the argument
 * placeholder shown in that command's usage line.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Zenranix.MxUtil.Attribute
{
	[AttributeUsage(AttributeTargets.All)]
	public class CommandDescriptionAttribute : DescriptionAttribute
	{
		public CommandDescriptionAttribute(String command, String targetFile)
		{
			Command = command;
			TargetFile = targetFile;
		}

		public String Command { get; private set; }
		public String TargetFile { get; private set; }
	}
}
