/*
 * Enumerates two expense kinds, mobility and bt, valued 0 and 1 in declaration order.
 */
using System;

namespace SollaRia.Enum
{
    public enum ExpenseType
    {
        mobility,
        bt
    }
}
