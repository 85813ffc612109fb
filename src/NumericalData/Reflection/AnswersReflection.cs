using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using NumericalData.Attributes;
using NumericalData.Systems;
using Solvation.Analysis;

namespace NumericalData.Reflection
{
    /// <summary>
    /// Класс работы с отражением для классов <see cref="BaseAnswer"/> и производных.
    /// </summary>
    [Serializable]
    public class AnswersReflection
    {
        /// <summary>
        /// Собрать словарь [<see cref="PropertyAnalysisWorkName.AnalysisName"/>, своство]
        /// для класса, отнаследованного от класса <see cref="BaseAnswer"/>.
        /// </summary>
        /// <param name="ans">Произвольный класс, отнаследованный от класса <see cref="BaseAnswer"/>.</param>
        /// <returns>Словарь [Имя, свойство].</returns>
        public static Dictionary<string, string> GetNameValuesDictionary<T>(T ans) where T : BaseAnswer
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            var properties = GetScannableProperties(ans.GetType()); // Проперти типа.
            // A property returning null throws on ToString.
            var values = ArrayModule.Map<PropertyInfo, string>(
                FuncConvert.ToFSharpFunc<PropertyInfo, string>(prop => prop.GetValue(ans, new object[] {}).ToString()),
                properties);

            // Names and values come from the same properties array, so index i pairs each name
            // with its own value.
            var names = ExecutePropertiesWorkNames(properties);
            for (int i = 0; i < names.Length; i++)
            {
                // Duplicate work names among properties make Add throw.
                dictionary.Add(names[i], values[i]);
            }

            return dictionary;
        }

        /// <summary>
        /// Получить детализированный список доступных классу <see cref="BaseAnswer"/> свойств.
        /// </summary>
        /// <param name="ansType">Тип класса <see cref="BaseAnswer"/>.</param>
        /// <returns>Детализированный список доступных классу свойств.</returns>
        public static PropertyInfo[] GetScannableProperties(Type ansType)
        {
            // The order of GetProperties is not guaranteed, so callers must reuse this one array
            // to keep names, values and points aligned.
            return ArrayModule.Filter<PropertyInfo>(new AttributeHelpers.IsAnalysisConvertibleProperty(), ansType.GetProperties());
        }

        /// <summary>
        /// Исполняет свойства в список string, который интерпретирует значения <see cref="PropertyAnalysisWorkName.AnalysisName"/>
        /// </summary>
        /// <param name="properties">Дин. свойства.</param>
        /// <returns>Имена для отображения</returns>
        public static string[] ExecutePropertiesWorkNames(PropertyInfo[] properties)
        {
            var atts = ArrayModule.Map<PropertyInfo, object[]>(
                FuncConvert.ToFSharpFunc<PropertyInfo, object[]>(a => a.GetCustomAttributes(typeof (PropertyAnalysisWorkName), false)),
                properties);
            // Each property passed in must carry the attribute; with none, a[0] throws an index
            // exception.
            return ArrayModule.Map<object[], string>(
                FuncConvert.ToFSharpFunc<object[], string>(a => ((PropertyAnalysisWorkName)a[0]).AnalysisName),
                atts);
        }
    }
}
