using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using JalriNixStarter.Util;
using Xunit;

namespace Tests
{
	public class InstallerTests
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "InstallerTests-" + Guid.NewGuid().ToString("N"));

		// An installer stand-in that writes the arguments it got to args.txt beside it.
		private string MakeInstaller()
		{
			Directory.CreateDirectory(dir);
			string args = Path.Combine(dir, "args.txt");
			if (Path.DirectorySeparatorChar == '\\')
			{
				File.WriteAllText(Path.Combine(dir, "setup.cmd"), "@echo %*> \"" + args + "\"\r\n");
				return Path.Combine(dir, "setup.cmd");
			}
			File.WriteAllText(Path.Combine(dir, "setup.sh"), "#!/bin/sh\necho \"$@\" > '" + args + "'\n");
			Process.Start("chmod", "+x " + Path.Combine(dir, "setup.sh")).WaitForExit();
			return Path.Combine(dir, "setup.sh");
		}

		private static AsyncCompletedEventArgs Install(Installer installer)
		{
			AsyncCompletedEventArgs result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			installer.InstallCompletedHandler += (s, e) => { result = e; done.Set(); };
			installer.StartInstall();
			Assert.True(done.WaitOne(30000));
			Assert.False(installer.IsInstalling());
			return result;
		}

		[Fact]
		public void RunsTheInstallerWithTheGivenArgumentsAndReportsCompletion()
		{
			Installer installer = new Installer();
			installer.InstallerFileName = MakeInstaller();
			installer.InstallerArguments = new List<string> { "/norestart", "/log" };

			AsyncCompletedEventArgs e = Install(installer);

			Assert.Null(e.Error);
			Assert.False(e.Cancelled);
			Assert.Equal("/norestart /log", File.ReadAllText(Path.Combine(dir, "args.txt")).Trim());
		}

		[Fact]
		public void WithoutArgumentsTheInstallerRunsQuietWithoutRestart()
		{
			Installer installer = new Installer();
			installer.InstallerFileName = MakeInstaller();

			Assert.Null(Install(installer).Error);
			Assert.Equal("/quiet /norestart", File.ReadAllText(Path.Combine(dir, "args.txt")).Trim());
		}

		[Fact]
		public void AMissingInstallerIsReportedAsAnError()
		{
			Installer installer = new Installer();
			installer.InstallerFileName = Path.Combine(dir, "missing-setup.exe");

			Assert.NotNull(Install(installer).Error);
		}

		[Fact]
		public void CancelInstallEndsTheRunningInstaller()
		{
			Directory.CreateDirectory(dir);
			string pidFile = Path.Combine(dir, "pid.txt");
			string setup = Path.Combine(dir, "setup.sh");
			File.WriteAllText(setup, "#!/bin/sh\necho $$ > '" + pidFile + ".tmp'\nmv '" + pidFile + ".tmp' '" + pidFile + "'\nexec sleep 60\n");
			Process.Start("chmod", "+x " + setup).WaitForExit();
			Installer installer = new Installer();
			installer.InstallerFileName = setup;
			AsyncCompletedEventArgs result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			installer.InstallCompletedHandler += (s, e) => { result = e; done.Set(); };

			installer.StartInstall();
			for (int i = 0; i < 100 && !File.Exists(pidFile); i++)
			{
				Thread.Sleep(100);
			}
			int pid = int.Parse(File.ReadAllText(pidFile).Trim());
			Assert.True(installer.CancelInstall());

			Assert.True(done.WaitOne(10000));
			Assert.True(result.Cancelled);
			Assert.Throws<ArgumentException>(() => Process.GetProcessById(pid));
		}
	}
}
