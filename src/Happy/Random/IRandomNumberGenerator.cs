namespace Happy.Random {
    public interface IRandomNumberGenerator {
        // true with the given chance (0..1)
        bool Bool(float chance);

        float Float(float min, float max);
    }
}
