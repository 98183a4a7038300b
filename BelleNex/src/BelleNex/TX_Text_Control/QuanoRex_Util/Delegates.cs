


/*
 * Declares a parameterless void delegate for code in this namespace.
 */
namespace BelleNex.TX_Text_Control.QuanoRex_Util
{
    internal delegate void GenDelegate();
}
