// A plain stand-in for Windows' installer host (installutil), which Mono lacks in working form: it
// loads an assembly, creates each Installer marked [RunInstaller(true)], gives it an InstallContext
// made from the /NAME=value arguments, and calls its steps in the host's order.
//   mono InstallUtil.exe [/u] [/NAME=value ...] <assembly>
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

namespace InstallUtil
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			try
			{
				bool uninstall = false;
				string assemblyPath = null;
				List<string> parameters = new List<string>();
				foreach (string arg in args)
				{
					if (string.Compare(arg, "/u", true) == 0) uninstall = true;
					else if (System.Text.RegularExpressions.Regex.IsMatch(arg, @"^/\w+(=|$)")) parameters.Add(arg);
					else assemblyPath = arg;
				}
				string[] steps = uninstall ? new[] { "OnBeforeUninstall", "Uninstall", "OnAfterUninstall" }
					: new[] { "OnBeforeInstall", "Install", "OnAfterInstall", "Commit" };
				foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
				{
					RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
					if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type)) continue;
					Installer installer = (Installer)Activator.CreateInstance(type);
					installer.Context = new InstallContext();
					foreach (string parameter in parameters)
					{
						int equals = parameter.IndexOf('=');
						installer.Context.Parameters[equals < 0 ? parameter.Substring(1) : parameter.Substring(1, equals - 1)] =
							equals < 0 ? "" : parameter.Substring(equals + 1);
					}
					IDictionary state = new Hashtable();
					// The hooks are protected: they are called through reflection.
					foreach (string step in steps)
						typeof(Installer).GetMethod(step, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
							null, new[] { typeof(IDictionary) }, null).Invoke(installer, new object[] { state });
				}
				return 0;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex is TargetInvocationException ? ex.InnerException : ex);
				return 1;
			}
		}
	}
}
