using System;

namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Базовый класс методов итераций.
    /// </summary>
    [Serializable]
    public abstract class IterationMethod
    {
    }
}
