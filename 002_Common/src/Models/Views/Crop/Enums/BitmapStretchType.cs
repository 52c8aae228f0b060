/*
 * Stretch modes zero to three; AspectFit and AspectFill are aliases of Uniform and UniformToFill.
 */
namespace Common.Models.Views.Crop.Enums
{
    public enum BitmapStretchType
    {
        None = 0,
        Fill = 1,
        Uniform = 2,
        UniformToFill = 3,

        AspectFit = Uniform,
        AspectFill = UniformToFill
    }
}
