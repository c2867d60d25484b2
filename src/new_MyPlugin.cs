/*
 * Provides the circle and ellipse cloud commands. Each one has a static command method, an
 * OnActionDraw preview handler and a vertex builder, and follows the same two-pick flow as the
 * rectangle cloud in MyPlugin. The first pick is the centre, and any segment count or bulge typed
 * before it is saved at once to MyPlugin.Settings. A StaticVars flag raised around the second pick
 * turns on the preview, which builds the outline at the origin from the box between centre and
 * cursor and then translates it onto the centre. The committed polyline is built the same way and
 * added to the active layout, and both classes gate their preview on the one isDrawingCircCloud
 * flag.
 */
using VectorDraw.Actions;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Geometry;
using VectorDraw.Render;
using System;

namespace WireCAD10_1Clouds
{
    /// <summary>
    /// Named, together with its CircCloud method, in the ccloud CommandInfo that MyPlugin.Load
    /// registers.
    /// </summary>
    class CircleCloud
    {
        /// <summary>
        /// Draws only during a reference-point pick while isDrawingCircCloud is set. The radius is
        /// the box width, which is the horizontal distance between centre and cursor, so moving
        /// straight up or down previews a zero-radius cloud. Vertices are generated around the
        /// origin, and the matrix then moves them onto the reference point.
        /// </summary>
        private static void ActiveDrawing_OnActionDraw(object sender, object action, bool isHideMode, ref bool cancel)
        {
            var vdAction = (BaseAction)action;

            if (!(vdAction is ActionGetRefPoint)) return;
            if (!StaticVars.isDrawingCircCloud) return;

            vdPolyline pol = new vdPolyline();
            pol.SetUnRegisterDocument((vdDocument)sender);
            pol.setDocumentDefaults();
            Box bb = new Box(vdAction.ReferencePoint, vdAction.MouseLocation);
            Vertexes vertList = GetCircleCloudVertexs(bb.Width, MyPlugin.Settings.CSegCount, MyPlugin.Settings.CBulge);
            pol.VertexList = vertList;

            var sp = vdAction.ReferencePoint;
            Matrix matrix = new Matrix();
            matrix.TranslateMatrix(sp.x, sp.y, sp.z);

            pol.Transformby(matrix);
            pol.PenColor.ColorIndex = 2;

            // Draw preview at right place
            pol.Draw((vdRender)vdAction.Render);
            cancel = true;
        }
        /// <summary>
        /// Follows the same loop and clean-up as RectangleCloud, with a segment count in place of a
        /// distance. The handler is removed on each early exit and once more at the end, and the
        /// flag is cleared on every path that reaches the end.
        /// </summary>
        public static void CircCloud(WireCAD.Workspace ws)
        {
            if (!WireCAD.Commands.IsActiveDrawing(ws, true)) return;

            ws.ActiveDrawing.OnActionDraw += new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);

            gPoint fGPoint = new gPoint();
            gPoint sGPoint = new gPoint();

            while (true)
            {
                ws.ActiveDrawing.Prompt($"Select Center Start Point or [S]egment Count: " +
                    $"({MyPlugin.Settings.CSegCount}), [B]ulge Factor; ({MyPlugin.Settings.CBulge})");
                ws.ActiveDrawing.ActionUtility.SetAcceptedStringValues(new string[] { "Segment;S;s", "Bulge;B;b" }, "Segment");
                object userInfo = ws.ActiveDrawing.ActionUtility.getUserPoint();

                if (userInfo == null)
                {
                    ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
                    return;
                }
                else if (userInfo is gPoint)
                {
                    fGPoint = (gPoint)userInfo;
                    break;
                }
                else if (string.Compare((string)userInfo, "Segment") == 0)
                {
                    ws.ActiveDrawing.Prompt("Enter Segment Count");
                    object userValue = ws.ActiveDrawing.ActionUtility.getUserString();
                    int iValue = 0;
                    // Text that does not parse, a cancel, zero or a negative count is ignored and
                    // the previous count is kept. The value is saved at once, so it persists beyond
                    // this command.
                    if (Int32.TryParse(userValue?.ToString(), out iValue) && iValue > 0)
                    {
                        MyPlugin.Settings.CSegCount = iValue;
                        MyPlugin.Settings.Save();
                    }
                }
                else if (string.Compare((string)userInfo, "Bulge") == 0)
                {
                    ws.ActiveDrawing.Prompt("Enter Bulge Factor");
                    object userValue = ws.ActiveDrawing.ActionUtility.getUserString();
                    double dValue = 0;
                    // Any parsed number is stored as the bulge, including zero and negative
                    // values.
                    if (double.TryParse(userValue?.ToString(), out dValue))
                    {
                        MyPlugin.Settings.CBulge = dValue;
                        MyPlugin.Settings.Save();
                    }
                }
                else
                {
                    ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
                    return;
                }
            }

            if (fGPoint == null)
            {
                ws.ActiveDrawing.Prompt(null);
                StaticVars.isDrawingCircCloud = false;
            }
            else
            {
                ws.ActiveDrawing.Prompt("Select Ending Point");
                // Set just before the second pick, so the preview handler draws only while the end
                // point is being tracked.
                StaticVars.isDrawingCircCloud = true;
                sGPoint = (gPoint)ws.ActiveDrawing.ActiveLayOut.ActionUtility.getUserRefPointLine(fGPoint);
                ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
                ws.ActiveDrawing.Prompt("");
                if (sGPoint == null || fGPoint == null)
                {
                    StaticVars.isDrawingCircCloud = false;
                }
                else
                {
                    vdPolyline pol = new vdPolyline();
                    pol.SetUnRegisterDocument(ws.ActiveDrawing);
                    pol.setDocumentDefaults();
                    // The radius comes from the picked end point, typed or snapped alike.
                    Box bb = new Box(fGPoint, sGPoint);
                    // With a centre at (5, 5) and an end pick at (8, 9), the box is 3 wide, so the
                    // radius is 3 and the vertical offset of 4 plays no part.
                    Vertexes vertList = GetCircleCloudVertexs(bb.Width, MyPlugin.Settings.CSegCount, MyPlugin.Settings.CBulge);
                    pol.VertexList = vertList;

                    Matrix matrix = new Matrix();
                    // The vertices are centred on the origin, so translating by the centre point
                    // places the cloud where it was picked. The translation is applied before the
                    // entity is added to the layout.
                    matrix.TranslateMatrix(fGPoint.x, fGPoint.y, fGPoint.z);

                    pol.Transformby(matrix);
                    ws.ActiveDrawing.ActiveLayOut.Entities.AddItem(pol);
                    pol.Invalidate();
                    ws.ActiveDrawing.Redraw(true);
                }
            }

            ws.ActiveDrawing.Prompt(null);
            StaticVars.isDrawingCircCloud = false;
            ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
        }
        /// <summary>
        /// Samples the circle of the given radius over a full turn with GetArcSamplePoints and
        /// copies each sample in as a vertex. segmentCount arrives as a double and is truncated by
        /// the cast to int.
        /// </summary>
        private static Vertexes GetCircleCloudVertexs(double rad, double segmentCount, double bulgFactor)
        {
            gPoints pts = Globals.GetArcSamplePoints((int)segmentCount, rad, 0, Globals.DegreesToRadians(360));
            Vertexes vertList = new Vertexes();
            foreach (var pt in pts)
                vertList.Add(pt);
            // Repeating the first sample makes the last arc run back to the start point. The
            // repeated vertex also receives the bulge below.
            vertList.Add(pts[0]);

            foreach (var item in vertList) item.Bulge = bulgFactor;
            return vertList;
        }
    }

    /// <summary>
    /// Named, together with its ElipCloud method, in the ecloud CommandInfo that MyPlugin.Load
    /// registers. It is built like CircleCloud but sizes the cloud by both sides of the box.
    /// </summary>
    class ElipseCloud
    {
        /// <summary>
        /// Uses the same gating as the circle preview, including the isDrawingCircCloud flag, which
        /// ElipCloud raises around its own second pick. The box width and height are passed
        /// separately, so the cursor's horizontal and vertical distances from the centre set the
        /// two axis values independently.
        /// </summary>
        private static void ActiveDrawing_OnActionDraw(object sender, object action, bool isHideMode, ref bool cancel)
        {
            var vdAction = (BaseAction)action;

            if (!(vdAction is ActionGetRefPoint)) return;
            if (!StaticVars.isDrawingCircCloud) return;

            vdPolyline pol = new vdPolyline();
            pol.SetUnRegisterDocument((vdDocument)sender);
            pol.setDocumentDefaults();
            Box bb = new Box(vdAction.ReferencePoint, vdAction.MouseLocation);
            Vertexes vertList = GetElipseCloudVertexs(bb, MyPlugin.Settings.ESegCount, MyPlugin.Settings.EBulge);
            pol.VertexList = vertList;

            var sp = vdAction.ReferencePoint;
            Matrix matrix = new Matrix();
            matrix.TranslateMatrix(sp.x, sp.y, sp.z);

            pol.Transformby(matrix);
            pol.PenColor.ColorIndex = 2;

            // Draw preview at right place
            pol.Draw((vdRender)vdAction.Render);
            cancel = true;
        }
        /// <summary>
        /// Differs from CircCloud only in reading and saving ESegCount and EBulge and in building
        /// the outline from both sides of the box.
        /// </summary>
        public static void ElipCloud(WireCAD.Workspace ws)
        {
            if (!WireCAD.Commands.IsActiveDrawing(ws, true)) return;

            ws.ActiveDrawing.OnActionDraw += new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);

            gPoint fGPoint = new gPoint();
            gPoint sGPoint = new gPoint();

            while (true)
            {
                ws.ActiveDrawing.Prompt($"Select Center Start Point or [S]egment Count: " +
                    $"({MyPlugin.Settings.ESegCount}), [B]ulge Factor; ({MyPlugin.Settings.EBulge})");
                ws.ActiveDrawing.ActionUtility.SetAcceptedStringValues(new string[] { "Segment;S;s", "Bulge;B;b" }, "Segment");
                object userInfo = ws.ActiveDrawing.ActionUtility.getUserPoint();

                if (userInfo == null)
                {
                    ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
                    return;
                }
                else if (userInfo is gPoint)
                {
                    fGPoint = (gPoint)userInfo;
                    break;
                }
                else if (string.Compare((string)userInfo, "Segment") == 0)
                {
                    ws.ActiveDrawing.Prompt("Enter Segment Count");
                    object userValue = ws.ActiveDrawing.ActionUtility.getUserString();
                    int iValue = 0;
                    // A count that does not parse or is not positive is ignored, and the saved
                    // count stays as it was.
                    if (Int32.TryParse(userValue?.ToString(), out iValue) && iValue > 0)
                    {
                        MyPlugin.Settings.ESegCount = iValue;
                        MyPlugin.Settings.Save();
                    }
                }
                else if (string.Compare((string)userInfo, "Bulge") == 0)
                {
                    ws.ActiveDrawing.Prompt("Enter Bulge Factor");
                    object userValue = ws.ActiveDrawing.ActionUtility.getUserString();
                    double dValue = 0;
                    if (double.TryParse(userValue?.ToString(), out dValue))
                    {
                        MyPlugin.Settings.EBulge = dValue;
                        MyPlugin.Settings.Save();
                    }
                }
                else
                {
                    ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
                    return;
                }
            }

            if (fGPoint == null)
            {
                ws.ActiveDrawing.Prompt(null);
                StaticVars.isDrawingCircCloud = false;
            }
            else
            {
                ws.ActiveDrawing.Prompt("Select Ending Point");
                // Raised for the second pick only. The circle command sets and clears this same
                // flag.
                StaticVars.isDrawingCircCloud = true;
                sGPoint = (gPoint)ws.ActiveDrawing.ActiveLayOut.ActionUtility.getUserRefPointLine(fGPoint);
                ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
                ws.ActiveDrawing.Prompt("");
                if (sGPoint == null || fGPoint == null)
                {
                    StaticVars.isDrawingCircCloud = false;
                }
                else
                {
                    vdPolyline pol = new vdPolyline();
                    pol.SetUnRegisterDocument(ws.ActiveDrawing);
                    pol.setDocumentDefaults();
                    // Both axes come from the picked corner. A horizontal or vertical drag gives
                    // a zero axis.
                    Box bb = new Box(fGPoint, sGPoint);
                    // With a centre at (0, 0) and a pick at (4, -2), the box is 4 wide and 2 high,
                    // and those two values go to GetEllipseSamplePoints as its size arguments.
                    Vertexes vertList = GetElipseCloudVertexs(bb, MyPlugin.Settings.ESegCount, MyPlugin.Settings.EBulge);
                    pol.VertexList = vertList;

                    Matrix matrix = new Matrix();
                    matrix.TranslateMatrix(fGPoint.x, fGPoint.y, fGPoint.z);

                    pol.Transformby(matrix);
                    ws.ActiveDrawing.ActiveLayOut.Entities.AddItem(pol);
                    pol.Invalidate();
                    ws.ActiveDrawing.Redraw(true);
                }
            }

            ws.ActiveDrawing.Prompt(null);
            StaticVars.isDrawingCircCloud = false;
            ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
        }
        /// <summary>
        /// Samples the ellipse over a full turn around the origin, truncating segmentCount to an
        /// int. It then appends the first sample again to close the loop and gives every vertex the
        /// same bulge.
        /// </summary>
        private static Vertexes GetElipseCloudVertexs(Box bb, double segmentCount, double bulgFactor)
        {
            gPoints pts = Globals.GetEllipseSamplePoints((int)segmentCount, bb.Width, bb.Height, 0, Globals.DegreesToRadians(360));
            Vertexes vertList = new Vertexes();
            foreach (var pt in pts)
                vertList.Add(pt);
            vertList.Add(pts[0]);

            foreach (var item in vertList) item.Bulge = bulgFactor;
            return vertList;
        }
    }
}
