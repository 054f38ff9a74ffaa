/*
 * Four quality levels, numbered from High (0) down to Fastest (3).
 */
namespace FxProNS
{
    public enum EffectsQuality { High,Normal,Fast,Fastest }
}
