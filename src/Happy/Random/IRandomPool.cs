/*
 * Elements go in with a probability (and optionally a decay) and come out drawn at random or
 * picked by a number the caller gives.
 */
namespace Happy.Random {
    // A pool of elements, each drawn with its probability.
    public interface IRandomPool<T> {
        int Count { get; }

        bool AllElementsCanBeZero { get; set; }

        void AddElement(T element, float probability, float decay);

        void AddElement(T element, float probability);

        void RemoveElement(T element);

        T GetRandomElement();

        /// <summary>
        /// The drawn element can also be taken out of the pool.
        /// </summary>
        T GetRandomElement(bool removeElementAfterWards);

        T GetChosenElement(float number);

        T GetChosenElement(float number, bool removeElementAfterwards);
    }
}
