using System;

namespace selbevex
{
    public delegate void MenuAction(Int32 actionArg);

    public enum SessionProp
    {
        /// <summary>
        /// Zero makes gametype the value of an unset SessionProp.
        /// </summary>
        gametype = 0,
    };

    /// <summary>
    /// Values of Game1.currentmode that are named in the code.
    /// </summary>
    public static class Modeoption
    {
        public const int automationControl = 2;
    }
}
