/*
 * Main swaps in a localization provider, then runs IUtil on the raw arguments through
 * ProgramHelper and returns the resulting exit code.
 */
using Zenranix.CommandLine.Shared;
using Zenranix.Modeler.Internationalization;
using System;

namespace Zenranix.MxUtil
{
	static class Program
	{
		public const int ERROR_PARSING_OPTIONS = 2;

		public static int Main(String[] args)
		{
			Localizations.UseCustomLocalizationProvider(new OriginalTextProvider());
			return ProgramHelper.InitializeAndRun((IUtil u) => u.Run(args));
		}
	}
}
