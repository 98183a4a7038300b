using System;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

// The jobs share singletons and settings, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class WriteRegistryTests
	{
		private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

		private static int Run(params string[] args)
		{
			return AppDomain.CurrentDomain.ExecuteAssembly(typeof(WriteRegistry.RegWrite).Assembly.Location, args);
		}

		// The install key that the tool reads, taken from its own code.
		private static string InstallKey()
		{
			MethodInfo main = typeof(WriteRegistry.RegWrite).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			byte[] il = main.GetMethodBody().GetILAsByteArray();
			for (int i = 0; i + 4 < il.Length; i++)
			{
				try
				{
					string s = il[i] == 0x72 ? main.Module.ResolveString(BitConverter.ToInt32(il, i + 1)) : null;
					if (s != null && s.StartsWith(@"SOFTWARE\Wow6432Node\"))
						return s;
				}
				catch (ArgumentException)
				{
				}
			}
			return null;
		}

		[Fact]
		public void WritesAndClearsTheAutostartCommand()
		{
			using (RegistryKey install = Registry.LocalMachine.CreateSubKey(InstallKey()))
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
