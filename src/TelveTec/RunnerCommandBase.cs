/*
 * Maps command-line arguments to a command, and swaps in ElevateCommand when the command needs
 * admin rights that the process lacks.
 */
using System;
using System.IO;

namespace TelveTec {
	public abstract class RunnerCommandBase {
		public abstract void Execute();
		public abstract bool RequiresAdminRights { get; }

		public static RunnerCommandBase CreateCommand(string[] args) {
			RunnerCommandBase result = CreateCommandCore(args);
			if(result.RequiresAdminRights && !TelveTec.Helpers.RegistrationHelper.IsAdmin)
				result = new ElevateCommand(args);
			return result;
		}
		private static RunnerCommandBase CreateCommandCore(string[] args) {
			// "/i", "/u" and "/dx" are matched before the argument is treated as a sample file. No
			// arguments opens configuration, and anything else throws.
			if(args.Length > 0) {
				switch(args[0]) {
					case "/i":
						return new RegisterExampleRunnerCommand();
					case "/u":
						return new UnregisterExampleRunnerCommand();
					case "/dx":
						return new ShowDXVersionsListCommand();
				}
				if(File.Exists(args[0]))
					return new OpenExampleCommand(args[0]);
			} else 
				return new PerformConfigurationCommand();
			throw new NotSupportedException("Unknown command arguments (" + TelveTec.Helpers.ArgumentsHelper.ArgsToString(args) + ")");
		}
	}
}
