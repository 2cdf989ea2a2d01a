/*
 * Makes random pools, either empty or filled from a map of elements to their probabilities.
 */
using System.Collections.Generic;

namespace Happy.Random {
    public interface IRandomPoolFactory {
        IRandomPool<T> CreateRandomPool<T>();

        IRandomPool<T> CreateRandomPool<T>(Dictionary<T, float> probabilities);
    }
}
