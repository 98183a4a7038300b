using QuanoRex;
using PrisaRex;
using BelleNex;
using BelleNex.Util;
using QuanoRex.PluginService;
using QuanoRex.Util;
using System;
using System.IO;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using SVOX;
using System.Web;

#if TXTEXTCONTROL17
using System.Drawing.Printing;
#else
using System.Windows.Media.Media3D;
#endif

namespace BelleNex
{
    internal enum CPadActiveButtons
    {
        //Editer buttonss
        TRIM_LEFT = 324,
        TRIM_RIGHT = 325,
        TAB = 326,
        ALT_TAB = 327,

        HELP = 328,
        SETTINGS = 329,

        CUT = 330,
        COPY = 331,
        PASTE = 332,
        SELECT_ALL = 333,
        UNDO = 334,
        SAVE = 335,

        //Numberpad
        F_SLASH = 312,
        STAR = 313,
        PLUS = 314,
        MINUS = 315,
        SEVEN = 306,
        EIGHT = 307,
        NINE = 308,
        FOUR = 303,
        FIVE = 304,
        SIX = 305,
        ONE = 300,
        TWO = 301,
        THREE = 302,
        UNDERS = 310,
        ZERO = 309,
        HASH = 311,
        LESS = 316,
        GREAT = 317,
        RETURN = 318,

        //Profiles
        PROFILE_1 = 319,
        PROFILE_2 = 320,
        PROFILE_3 = 321,
        PROFILE_4 = 322,
        PROFILE_5 = 323,

        //Users
        USER_1 = 336,
        USER_2 = 337,
        USER_3 = 338,
        USER_4 = 339,
        USER_5 = 340,



        //Urls
        URL_1 = 341,
        URL_2 = 342,
        URL_3 = 343,
        URL_4 = 344,
        URL_5 = 345,
        

    }

    public enum PostDataParamType { Field, File }
    internal delegate void GenDelegate();
    internal delegate void TrueFalseDelegate(Boolean result);


    internal delegate bool RetBoolGenDelegate();
    internal delegate void StringDelegate(string str);
    internal delegate void NotifyProfileDeletedDelegate();

    /// <summary>
    /// Sets the Text to Cursor method of how to sned text througt the quanorex
    /// </summary>
    internal enum TextToCursorMethod
    {
        OFF,
        STANDARD,
        CDIRECT
    }
}
