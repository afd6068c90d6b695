using System;

namespace SollaRia.Enum
{
    /// <summary>
    /// Three operation kinds, Route, Aérien and Maritime, valued 0, 1 and 2 in declaration order.
    /// </summary>
    public enum OperationType
    {
        Route,
        Aérien,
        Maritime
    }
}
