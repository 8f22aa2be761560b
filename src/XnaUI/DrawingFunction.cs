/*
 * Callback that draws a whole list of DPoint values in one call.
 */
using System.Collections.Generic;

namespace XnaUI
{
    public delegate void DrawingFunction(List<DPoint> points);
}
