/*
 * Shared flags, one for each cloud shape, telling whether that shape is being drawn.
 */
namespace WireCAD10_1Clouds
{
    public static class StaticVars
    {
        public static bool isDrawingRectCloud; 
        public static bool isDrawingCircCloud;
    }
}
