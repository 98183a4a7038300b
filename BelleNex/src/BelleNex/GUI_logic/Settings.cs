/*
 * Exposes the generated application settings through one static property, returning the shared
 * default instance and rethrowing any configuration load error to the caller.
 */
using System.Configuration;
using BelleNex.Util;
using BelleNex.Properties;

namespace BelleNex.GUI_logic
{	class Settings
	{
		/// <summary>
		/// Current application settings
		/// </summary>
        public static BelleNex.Properties.Settings CurAppSettings
		{
			get
			{
                BelleNex.Properties.Settings settings = null;
				try
				{
                    settings = BelleNex.Properties.Settings.Default;
				}
				catch (ConfigurationErrorsException e)
				{
					throw e;
				}
				return settings;
			}
		}

	}
}
