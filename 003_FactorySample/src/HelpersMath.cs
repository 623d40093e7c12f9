/// <summary>
/// Layer and mask helpers
/// </summary>
public static class HelpersMath
{
    // The layer of a one layer mask (its highest bit)
    public static int MaskToLayer(int mask)
    {
        int layer = 0;
        for (uint bits = (uint)mask; bits > 1; bits >>= 1)
        {
            layer++;
        }
        return layer;
    }
}
