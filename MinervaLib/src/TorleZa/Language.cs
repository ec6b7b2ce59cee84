/*
 * Three language choices: Castellano, English and Euskera, in that order.
 */
namespace MinervaLib.TorleZa
{
    public enum Language
    {
        Castellano,
        English,
        Euskera,
    }
}
