using System;

namespace selbevex
{
    public delegate void MenuAction(Int32 actionArg);

    public enum SessionProp
    {
        gametype = 0,
    };
}
