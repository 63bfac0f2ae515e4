/*
 * Parses the command line in two steps. ParseCommand matches the first argument against each
 * Command's attribute word and, on a match, creates a fresh TargetOptions. Parse then runs the
 * Mono.Options set over the whole list, command word included, and expects exactly the command and
 * a target to remain. Option errors are wrapped as InvalidOperationException.
 * ParseCommandLineArguments catches that, prints the inner message and usage, and returns
 * ERROR_PARSING_OPTIONS. Command, ShowHelp and TargetOptions are state shared between these steps,
 * and Usage reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenranix.Common;
using Zenranix.MxUtil.Attribute;
using Mono.Options;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxUtil.Options
{
	[Service]
	public class OptionsParser : IOptionsParser
	{
		public Boolean ShowHelp { get; private set; }
		public Command Command { get; private set; }

		public ITargetOptions TargetOptions { get; private set; }

		public OptionsParser()
		{
			this.Options = CreateOptions();
		}

		public OptionSet Options { get; private set; }

		public Int32 ParseCommandLineArguments(IEnumerable<String> commandLineArguments)
		{
			var commandLineArgumentsList = commandLineArguments.ToList();

			// An empty list passes null. Like any unknown word, that leaves Command as None, so
			// usage is shown and 2 is returned.
			if (!ParseCommand(commandLineArgumentsList.FirstOrDefault()))
				return Program.ERROR_PARSING_OPTIONS;

			try
			{
				// The full list is passed, so for "generate-storage-names out.txt" both words come
				// back as leftover arguments.
				return Parse(commandLineArgumentsList);
			}
			catch (InvalidOperationException x)
			{
				// Only the inner message reaches the console, not the wrapper's text.
				if (x.InnerException != null)
				{
					Console.WriteLine(x.InnerException.Message);
				}

				Usage();
				return Program.ERROR_PARSING_OPTIONS;
			}
		}

		public Boolean ParseCommand(String command)
		{
			// If no attribute's word matches, FirstOrDefault yields default(Command), which is
			// None.
			Command = EnumUtil.GetValues<Command>().FirstOrDefault(c => EnumUtil.GetAttribute<CommandDescriptionAttribute, Command>(c)?.Command == command);
			if (Command == Command.None)
			{
				Usage();
				return false;
			}

			SetOptions(Command);
			return true;
		}

		public Int32 Parse(IEnumerable<String> commandLineArguments)
		{
			try
			{
				var arguments = Options.Parse(commandLineArguments);
				if (arguments.Count == 0)
					return Usage();

				// Parse can also be called without ParseCommand, so it resolves the command here
				// when needed.
				if (Command == Command.None)
					ParseCommand(arguments.First());

				// Help is checked after the command is resolved, so a known command prints its own
				// usage text. The return value is 0 because ShowHelp is set.
				if (ShowHelp)
					return Usage();

				if (Command == Command.None)
					throw new OptionException("Invalid target '" + arguments.FirstOrDefault() + "'", "");

				// Flags such as -h are consumed by the option set. So "generate-storage-names a b"
				// leaves three arguments and fails.
				if (arguments.Count != 2)
					throw new OptionException("Invalid options or too few arguments given", "");

				// A non-None Command means ParseCommand succeeded, so TargetOptions was already
				// created by SetOptions.
				TargetOptions.TargetFile = arguments[1];

				return 0;
			}
			catch (OptionException x)
			{
				throw new InvalidOperationException("Failed to parse command line options.", x);
			}
		}

		private OptionSet CreateOptions()
		{
			OptionSet result = new OptionSet();
			// Sets ShowHelp for -h or --help; Mono.Options passes null when the flag is negated.
			result.Add("h|help", "display this help and exit", v => ShowHelp = v != null);
			return result;
		}

		private void SetOptions(Command command)
		{
			// Replaces any options from an earlier parse with an empty set.
			TargetOptions = new TargetOptions();
		}

		public Int32 Usage()
		{
			if (Command == Command.None)
			{
				GenericUsage();
			}
			else
			{
				SpecificUsage();
			}

			// Gives exit code 0 when help was asked for, otherwise ERROR_PARSING_OPTIONS (2).
			return ShowHelp ? 0 : Program.ERROR_PARSING_OPTIONS;
		}

		private void SpecificUsage()
		{
			var commandAttribute = EnumUtil.GetAttribute<CommandDescriptionAttribute, Command>(Command);

			Console.WriteLine("Usage: mxutil " + commandAttribute.Command + " [options] " + commandAttribute.TargetFile);
			Console.WriteLine();

			Console.WriteLine("  Options:");
			Options.WriteOptionDescriptions(Console.Out);
		}

		private static void GenericUsage()
		{
			Console.WriteLine("Usage: mxutil [command] [args]");
			Console.WriteLine();
			Console.WriteLine("Available commands:");
			// Lists the command word of every Command value except None.
			foreach (Command applicableCommand in Enum.GetValues(typeof(Command)))
			{
				if (applicableCommand == Command.None)
					continue;

				var commandAttribute = EnumUtil.GetAttribute<CommandDescriptionAttribute, Command>(applicableCommand);
				Console.WriteLine("   " + commandAttribute.Command);
			}
			Console.WriteLine();
			Console.WriteLine("'mxutil <command> --help' lists more detailed information about the command.");
		}
	}
}
