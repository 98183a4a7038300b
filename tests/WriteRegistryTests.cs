using System;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class WriteRegistryTests
	{
		private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

		private static int Run(params string[] args)
		{
			return AppDomain.CurrentDomain.ExecuteAssembly(typeof(WriteRegistry.RegWrite).Assembly.Location, args);
		}

		[Fact]
		public void WritesAndClearsTheAutostartCommand()
		{
			using (RegistryKey install = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\C Technologies\C-Pen Core"))
			{
				install.SetValue("InstallPath", "/opt/app");
			}

			Assert.Equal(0, Run("1"));
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
			{
				Assert.Equal("\"/opt/app\\JalriNix.exe\"", run.GetValue("PrisaRex"));
			}

			Assert.Equal(0, Run("0"));
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
			{
				Assert.Equal("", run.GetValue("PrisaRex"));
			}

			Assert.Equal(1, Run("2"));
			Assert.Equal(1, Run());
		}
	}
}
