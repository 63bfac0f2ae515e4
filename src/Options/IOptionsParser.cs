/*
 * Contract for turning command-line arguments into a chosen Command, a help flag and target
 * options. ParseCommandLineArguments, Parse and Usage return process exit codes.
 */
using System;
using System.Collections.Generic;
using Zenranix.Common;
using Zenranix.MxUtil.Attribute;
using Mono.Options;

namespace Zenranix.MxUtil.Options
{
	public interface IOptionsParser
	{
		bool ShowHelp { get; }
		Command Command { get; }

		ITargetOptions TargetOptions { get; }

		OptionSet Options { get; }

		Int32 ParseCommandLineArguments([NotNull] IEnumerable<String> commandLineArguments);
		Int32 Parse([NotNull] IEnumerable<String> commandLineArguments);

		Boolean ParseCommand(String command);

		Int32 Usage();
	}
}
