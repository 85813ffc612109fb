using System;

namespace NumericalData.Systems
{
    /// <summary>
    /// Базовый класс ответов; свойства с PropertyAnalysisWorkName попадают в статистику.
    /// </summary>
    [Serializable]
    public abstract class BaseAnswer
    {
    }
}
