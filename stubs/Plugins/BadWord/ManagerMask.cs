// Stand-in for Crosstales BadWord: ManagerMask (which filters to run).
using System;

namespace Crosstales.BadWord
{
    [Flags]
    public enum ManagerMask
    {
        BadWord = 1
    }
}
