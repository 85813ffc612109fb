/*
 * Holds small F# function objects that use reflection to pick out solver types and register them,
 * and to pick out answer properties that can be analysed. The type predicates select classes whose
 * direct base is TraceableIterationMethod or that implement IAsyncSolvable. RegisterSolvers builds
 * one instance per selected type and files it under its work name. The property helpers keep
 * readable IConvertible properties marked with PropertyAnalysisWorkName, read their analysis names
 * and format their values against one answer object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using NumericalData.Attributes;
using NumericalData.Reflection;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;
namespace Solvation.Analysis
{
  internal static class AttributeHelpers
  {
    [Serializable]
    internal class WorkNameSelector : FSharpFunc<object, string>
    {
      internal WorkNameSelector()
      {
      }
      
      /// <summary>
      /// The argument must be a SolvationMethodAnalysisWorkName; any other attribute object makes
      /// the unbox fail with a cast error.
      /// </summary>
      public override string Invoke(object attr)
      {
        return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<SolvationMethodAnalysisWorkName>(attr).WorkName;
      }
    }

    [Serializable]
    internal class IsTraceableIterationMethod : FSharpFunc<Type, bool>
    {
      internal IsTraceableIterationMethod()
      {
      }
      
      /// <summary>
      /// Only the direct base type is compared, so a class two levels below
      /// TraceableIterationMethod, or TraceableIterationMethod itself, gives false.
      /// </summary>
      public override bool Invoke(Type t)
      {
        return typeof(TraceableIterationMethod) == t.BaseType;
      }
    }

    [Serializable]
    internal class IsTraceableMethodType : FSharpFunc<Type, bool>
    {
      internal IsTraceableMethodType()
      {
      }
      
      /// <summary>
      /// Applies the same direct-base test as IsTraceableIterationMethod.
      /// </summary>
      public override bool Invoke(Type t)
      {
        return typeof(TraceableIterationMethod) == t.BaseType;
      }
    }

    [Serializable]
    internal class ImplementsAsyncSolvable : FSharpFunc<Type, bool>
    {
      internal ImplementsAsyncSolvable()
      {
      }
      
      public override bool Invoke(Type t)
      {
        // typeof(...).Name drops the type argument, so an implementation of IAsyncSolvable with
        // any type argument, not only DiagnosticsAnswer, counts as a match; the name comparison is
        // case-sensitive.
        var imp = t.GetInterface(typeof(IAsyncSolvable<DiagnosticsAnswer>).Name, false);
        return imp != null;
      }
    }

    [Serializable]
    internal class RegisterSolvers : FSharpFunc<Type, Unit>
    {
      /// <summary>
      /// Registry that this function fills; it is held by reference, so each addition is seen by
      /// whoever passed it in.
      /// </summary>
      public Dictionary<string, IAsyncSolvable<DiagnosticsAnswer>> dict;
      
      internal RegisterSolvers(Dictionary<string, IAsyncSolvable<DiagnosticsAnswer>> dict)
      {
        this.dict = dict;
      }
      
      /// <summary>
      /// The first public constructor is invoked with an empty argument array, so it must take no
      /// parameters. The new object is cast to IterationMethod to read its work name and to
      /// IAsyncSolvable&lt;DiagnosticsAnswer&gt; to be stored. Dictionary.Add throws if two solvers
      /// share a work name.
      /// </summary>
      public override Unit Invoke(Type methType)
      {
        var meth = methType.GetConstructors()[0].Invoke(new object[0]);
        this.dict.Add(ReflectOps.GetWorkName(LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<IterationMethod>(meth)), LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<IAsyncSolvable<DiagnosticsAnswer>>(meth));
        // F# represents the unit value as null.
        return null;
      }
    }

    [Serializable]
    internal class PropertyValueFormatter<T> : FSharpFunc<PropertyInfo, string> where T : BaseAnswer
    {
      public T ans;
      
      internal PropertyValueFormatter(T ans)
      {
        this.ans = ans;
      }
      
      /// <summary>
      /// GetValue needs the property to belong to the stored answer's type or one of its bases.
      /// </summary>
      public override string Invoke(PropertyInfo prop)
      {
        var value = prop.GetValue(this.ans, null);
        // A null value, such as an unset string, is shown as an empty string.
        return value == null ? "" : value.ToString();
      }
    }

    [Serializable]
    internal class AttributeTypeMatcher : FSharpFunc<object, bool>
    {
      public Type attributeType;
      
      internal AttributeTypeMatcher(Type attributeType)
      {
        this.attributeType = attributeType;
      }
      
      public override bool Invoke(object attribute)
      {
        return ReflectOps.IsTypeOf(this.attributeType, attribute);
      }
    }

    [Serializable]
    internal class IsAnalysisConvertibleProperty : FSharpFunc<PropertyInfo, bool>
    {
      internal IsAnalysisConvertibleProperty()
      {
      }
      
      /// <summary>
      /// A property qualifies only when it has a getter, its type implements IConvertible, and it
      /// carries a PropertyAnalysisWorkName declared on the property itself, because inherited
      /// attributes are not searched. F# None is null, so a non-null index means the attribute was
      /// found.
      /// </summary>
      public override bool Invoke(PropertyInfo prop)
      {
        if (prop.CanRead && prop.PropertyType.GetInterface("IConvertible", false) != null)
        {
          var infoAttrs = prop.GetCustomAttributes(false);
          var attributeIndex = ArrayModule.TryFindIndex<object>(new AttributeTypeMatcher(typeof(PropertyAnalysisWorkName)), infoAttrs);
          return attributeIndex != null;
        }
        return false;
      }
    }

    [Serializable]
    internal class GetPropertyAttributes : FSharpFunc<PropertyInfo, object[]>
    {
      internal GetPropertyAttributes()
      {
      }
      
      public override object[] Invoke(PropertyInfo prop)
      {
        return prop.GetCustomAttributes(false);
      }
    }

    [Serializable]
    internal class PropertyAttributeTypeMatcher : FSharpFunc<object, bool>
    {
      public Type attributeType;
      
      internal PropertyAttributeTypeMatcher(Type attributeType)
      {
        this.attributeType = attributeType;
      }
      
      public override bool Invoke(object attribute)
      {
        return ReflectOps.IsTypeOf(this.attributeType, attribute);
      }
    }

    [Serializable]
    internal class GetPropertyAnalysisName : FSharpFunc<object[], string>
    {
      internal GetPropertyAnalysisName()
      {
      }
      
      /// <summary>
      /// Returns the AnalysisName of the first PropertyAnalysisWorkName among the attributes, or an
      /// empty string when there is none.
      /// </summary>
      public override string Invoke(object[] infoAttrs)
      {
        var attribute = ArrayModule.TryFind<object>(new PropertyAttributeTypeMatcher(typeof(PropertyAnalysisWorkName)), infoAttrs);
        if (attribute == null)
        {
          return "";
        }
        else
        {
          return LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<PropertyAnalysisWorkName>(attribute.Value).AnalysisName;
        }
      }
    }
  }
}
