namespace NumericalData.SolvationMethods.Async
{
    /// <summary>
    /// Marks a method whose solves give answers of type T.
    /// </summary>
    public interface IAsyncSolvable<T>
    {
    }
}
