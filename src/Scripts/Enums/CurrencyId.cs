/*
 * Names two currencies; numbering starts at one, so zero matches neither.
 */
namespace Crashers {
    public enum CurrencyId
    {
        SoftCurrency = 1,
        HardCurrency = 2
    }
}
