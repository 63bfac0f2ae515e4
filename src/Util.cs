/*
 * Prints a version banner and warning, lets the options parser read the arguments, then dispatches
 * the chosen command. The parser's exit code is returned when parsing fails or help was asked for.
 */
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Versioning;
using Zenranix.MxUtil.Metamodel;
using Zenranix.MxUtil.Options;
using System;
using System.Collections.Generic;

namespace Zenranix.MxUtil
{
	interface IUtil
	{
		int Run(IEnumerable<String> commandLineArguments);
	}

	[Service]
	class Util : IUtil
	{
		private readonly IOptionsParser optionsParser;
		private readonly IModelerVersionProvider modelerVersionProvider;

		public Util(IOptionsParser optionsParser, IModelerVersionProvider modelerVersionProvider)
		{
			this.optionsParser = optionsParser;
			this.modelerVersionProvider = modelerVersionProvider;
		}

		public int Run(IEnumerable<String> commandLineArguments)
		{
			Console.WriteLine("MxUtil v" + modelerVersionProvider.GetVersionWithBuildNumber());
			Console.WriteLine("WARNING: Note that this tool is not officially supported. You can use it at your own risk.");
			Console.WriteLine();

			int errorCode = optionsParser.ParseCommandLineArguments(commandLineArguments);
			// With --help and a valid command, the help text is printed and 0 is returned without
			// running the command.
			if (errorCode != 0 || optionsParser.ShowHelp)
				return errorCode;

			if (optionsParser.Command == Command.GenerateStorageNames)
				return GenerateStorageNames(optionsParser.TargetOptions.TargetFile);

			// Reached only for a parsed command that has no handler here.
			return 1;
		}

		private static int GenerateStorageNames(String targetFilePath)
		{
			Console.WriteLine("Generating storage names to '" + targetFilePath + "'...");
			// Names come from the shared Database.TypeCache. An exception thrown by the writer
			// propagates out of Run, and "Done." is not printed.
			new StorageNamesWriter(Modeler.Storage.Database.TypeCache).WriteStorageNamesFile(targetFilePath);
			Console.WriteLine("Done.");
			return 0;
		}
	}
}
