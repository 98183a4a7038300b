using System;
using Microsoft.Win32;					// for registry
using System.Security.Principal;		// for Admin
using System.Diagnostics;				// for Admin

namespace WriteRegistry
{
	public static class RegWrite
	{
		private static int Main(string[] args)
		{
			if (args.Length < 1 || (args[0] != "0" && args[0] != "1"))
			{
				return 1;
			}

			// Make sure we're running as Admin:
			if (!IsRunAsAdmin())
			{
				return ReRunAsAdmin(args[0]);
			}

			try
			{
				RegistryKey	runKey	= Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");

				if (args[0] == "1")
				{
					RegistryKey keyQuanoRexAppPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\C Technologies\C-Pen Core");
					string strQuanoRexAppPath = (string)keyQuanoRexAppPath.GetValue("InstallPath");
					string strQuanoRexAppCommand = '"' + strQuanoRexAppPath + @"\JalriNix.exe" + '"';
					runKey.SetValue("PrisaRex", strQuanoRexAppCommand);
				}
				else
				{
					runKey.SetValue("PrisaRex", "");
				}

				runKey.Close();
			}
			catch
			{
				return 3;
			}

			return 0;
		}

		private static bool IsRunAsAdmin()
		{
			WindowsIdentity id = WindowsIdentity.GetCurrent();
			WindowsPrincipal p = new WindowsPrincipal(id);
			return p.IsInRole(WindowsBuiltInRole.Administrator);
		}
		private static int ReRunAsAdmin(string arg)
		{
			// Restart program and run as admin
			ProcessStartInfo info		= new ProcessStartInfo();
			info.UseShellExecute		= true;
			info.WorkingDirectory		= Environment.CurrentDirectory;
			info.FileName				= System.Reflection.Assembly.GetExecutingAssembly().Location;
			info.Arguments				= arg;
			info.WindowStyle			= ProcessWindowStyle.Hidden;
			info.Verb					= "runas";

			try
			{			
				Process p				= Process.Start(info);
				p.WaitForExit();

				return p.ExitCode;
			}
			catch
			{
				return 2;
			}
		}
	}
}
