/*
 * Chooses which OCR wrapper to create by reading "instpath" registry values. It prefers
 * AbbyyOcr11, then AbbyyOcr10, then AbbyyOcr8, and finally an FREngine.dll in an Abbyy folder
 * beside the assembly, which is also driven by AbbyyOcr8. The chosen wrapper gets its engine path
 * before it is returned, while Initialize is left to the caller. Null is returned when nothing is
 * found or any step throws.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace AbbyyOcr
{
    class OcrEngingeFactory
    {
	private const string ABBYY8_REG_KEY = "HKEY_LOCAL_MACHINE\\Software\\C Technologies\\Abbyy8";
	private const string ABBYY10_REG_KEY = "HKEY_LOCAL_MACHINE\\Software\\C Technologies\\Abbyy10";
	private const string ABBYY11_REG_KEY = "HKEY_LOCAL_MACHINE\\Software\\Dorlatix AB\\Abbyy11";

	private const string ABBYY8_REG_KEY_64 = "HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\C Technologies\\Abbyy8";
	private const string ABBYY10_REG_KEY_64 = "HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\C Technologies\\Abbyy10";
	private const string ABBYY11_REG_KEY_64 = "HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\Dorlatix AB\\Abbyy11";

	public static IAbbyyFREngine CreateFREngine()
	{
		try
		{
			IAbbyyFREngine retVal;

			// Registry.GetValue returns null when the key is missing, and the null default when
			// the value is missing, so null means "not found" in either case.
			string abbyy8Path = (string)Registry.GetValue(ABBYY8_REG_KEY, "instpath", null);
			string abbyy10Path = (string)Registry.GetValue(ABBYY10_REG_KEY, "instpath", null);
			string abbyy11Path = (string)Registry.GetValue(ABBYY11_REG_KEY, "instpath", null);

			// The Wow6432Node key is read only when the plain key gave nothing.
			if (abbyy8Path == null)
			{
				abbyy8Path = (string)Registry.GetValue(ABBYY8_REG_KEY_64, "instpath", null);
			}
			if (abbyy10Path == null)
			{
				abbyy10Path = (string)Registry.GetValue(ABBYY10_REG_KEY_64, "instpath", null);
			}
			if (abbyy11Path == null)
			{
				abbyy11Path = (string)Registry.GetValue(ABBYY11_REG_KEY_64, "instpath", null);
			}

			// v11 keeps FREngine.dll in a Bin subfolder, while v10 and v8 keep it at the install
			// root. For example, instpath P gives P\Bin\FREngine.dll here but P\FREngine.dll
			// below.
			if (abbyy11Path != null) if (File.Exists(abbyy11Path + "\\Bin\\FREngine.dll"))
			{
				QuanoRex.Util.dbg_msg.trace("Found Abbyy FREngine v11 installed, using it to do OCR");

				retVal = new AbbyyOcr11();
				// The wrapper is returned whatever SetFREnginePath reports, since its bool result
				// is not read here.
				retVal.SetFREnginePath(String.Format("{0}\\Bin\\FREngine.dll", abbyy11Path));
				return retVal;
			}

			if (abbyy10Path != null) if (File.Exists(abbyy10Path + "\\FREngine.dll"))
			{
				QuanoRex.Util.dbg_msg.trace("Found Abbyy FREngine v10 installed, using it to do OCR");

				retVal = new AbbyyOcr10();
				retVal.SetFREnginePath(String.Format("{0}\\FREngine.dll", abbyy10Path));
				return retVal;
			}

			if (abbyy8Path != null) if (File.Exists(abbyy8Path + "\\FREngine.dll"))
			{
				QuanoRex.Util.dbg_msg.trace("Found Abbyy FREngine v8 installed, using it to do OCR");

				retVal = new AbbyyOcr8();
				retVal.SetFREnginePath(String.Format("{0}\\FREngine.dll", abbyy8Path));
				return retVal;
			}

			// Last resort: a DLL shipped next to the assembly, which is checked only when no
			// registry install was usable.
			string currDirPath = String.Format("{0}\\Abbyy\\FREngine.dll", QuanoRex.Util.UserData.GetAssemblyPath());

			if (File.Exists (currDirPath))
			{
				QuanoRex.Util.dbg_msg.trace("Found Abbyy FREngine v8 in current dir, using it to do OCR");

				retVal = new AbbyyOcr8();
				retVal.SetFREnginePath(currDirPath);
				return retVal;
			}

		}
		catch (Exception e)
		{
			// Any registry or file-check exception is traced and turned into a null result.
			QuanoRex.Util.dbg_msg.traceException(e);
			return null;
		}

		return null;
	}
	
    }
}
