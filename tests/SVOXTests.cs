using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using QuanoRex.Util;
using SVOX;
using Xunit;

namespace Tests
{
	public class SVOXTests
	{
		[Fact]
		public void NewVoiceFileIsReported()
		{
			// The voices folder lies under the shared data folder; the test points its cached path
			// at a folder of its own.
			FieldInfo commonPath = typeof(UserData).GetField("cachedCommonAppDataPath", BindingFlags.NonPublic | BindingFlags.Static);
			object saved = commonPath.GetValue(null);
			string common = Path.Combine(Path.GetTempPath(), "SVOXTests" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			string voices = Path.Combine(common, "lingware", "en");
			Directory.CreateDirectory(voices);
			commonPath.SetValue(null, common);
			try
			{
				File.WriteAllText(Path.Combine(voices, "svox-en-GB.pil"), "");
				SVOXWrapper wrapper = (SVOXWrapper)Activator.CreateInstance(typeof(SVOXWrapper), true);
				Assert.False(wrapper.CheckIfNewVoiceInstalled());
				File.WriteAllText(Path.Combine(voices, "svox-en-US.pil"), "");
				Assert.True(wrapper.CheckIfNewVoiceInstalled());
				Assert.False(wrapper.CheckIfNewVoiceInstalled());
			}
			finally
			{
				commonPath.SetValue(null, saved);
				Directory.Delete(common, true);
			}
		}

		[Fact]
		public void SamplesCallbackGetsEverySample()
		{
			// The engine calls the callback through its function pointer with a native buffer and the
			// number of samples in it; the call below goes the same way.
			short[] received = null;
			SVOX_SamplesProcDelegate callback = (engine, channel, samples, nrOfSamples, userData) => received = samples;
			IntPtr callbackPtr = Marshal.GetFunctionPointerForDelegate(callback);
			short[] generated = { 12, -340, 5600, -7800, 90 };
			IntPtr buffer = Marshal.AllocHGlobal(generated.Length * sizeof(short));
			try
			{
				Marshal.Copy(generated, 0, buffer, generated.Length);
				DynamicMethod call = new DynamicMethod("SamplesProc", typeof(void), new[] { typeof(IntPtr), typeof(IntPtr), typeof(int) }, typeof(SVOXTests).Module);
				ILGenerator il = call.GetILGenerator();
				il.Emit(OpCodes.Ldsfld, typeof(IntPtr).GetField("Zero"));
				il.Emit(OpCodes.Ldsfld, typeof(IntPtr).GetField("Zero"));
				il.Emit(OpCodes.Ldarg_1);
				il.Emit(OpCodes.Ldarg_2);
				il.Emit(OpCodes.Ldsfld, typeof(IntPtr).GetField("Zero"));
				il.Emit(OpCodes.Ldarg_0);
				il.EmitCalli(OpCodes.Calli, CallingConvention.Cdecl, typeof(void), new[] { typeof(IntPtr), typeof(IntPtr), typeof(IntPtr), typeof(int), typeof(IntPtr) });
				il.Emit(OpCodes.Ret);
				call.Invoke(null, new object[] { callbackPtr, buffer, generated.Length });
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
			GC.KeepAlive(callback);
			Assert.Equal(generated, received);
		}
	}
}
