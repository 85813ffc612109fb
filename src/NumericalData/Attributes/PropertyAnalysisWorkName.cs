using System;

namespace NumericalData.Attributes
{
    /// <summary>
    /// Помечает свойство ответа, попадающее в статистику, и задаёт его имя для отображения.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyAnalysisWorkName : Attribute
    {
        public string AnalysisName { get; private set; }

        public PropertyAnalysisWorkName(string analysisName)
        {
            AnalysisName = analysisName;
        }
    }
}
