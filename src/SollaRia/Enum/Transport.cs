/*
 * Three enums for transport mode, travel class and travel time, each numbered from zero in
 * declaration order.
 */
using System;

namespace SollaRia.Enum
{
    public enum TransportMode {
        avion,
        train
    }
    public enum TravelClass
    {
        eco,
        business,
        premium
    }
    public enum TravelTime
    {
        m,
        am,
        n,
        s
    }
}
