/*
 * Defines a three-value log level and delegates for button events and initialization outcomes.
 */
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Security;
using QuanoRex;
using QuanoRex.Util;
using System.ServiceModel;
using QuanoRex.PluginService;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Windows.Threading;

namespace DorvaRel
{
    internal enum QuanoRexHostLogLevel
    {
        DEBUG,
        ERROR,
        NONE
    }

    /// <summary>
    /// Both parameters are bytes, so the up state arrives as a number, not a bool.
    /// </summary>
    internal delegate void ButtonClickDelegate(byte buttonId, byte up);
    internal delegate void InitDelegate(bool success);
}
