/*
 * A plain value record for one drawn point: index, position, origin, rotation, scale, alpha and
 * colour, handed in lists to a DrawingFunction.
 */
using Microsoft.Xna.Framework;

namespace XnaUI
{
    public struct DPoint
    {
        public int Index { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Origin { get; set; }
        public float Rotation { get; set; }
        public float Scale { get; set; }
        public int Alpha { get; set; }
        public RGBColor RgbColor { get; set; }
    }
}
