/*
 * Registers three cloud-drawing commands with the WireCAD command list. It also groups their
 * ribbon buttons, together with the existing revision cloud button, under a Clouds sub-menu on the
 * drawing form. Load registers the commands, drops other rectangle cloud registrations, creates
 * the shared Settings and hooks the ribbon query event, and Unload removes the registrations and
 * the hook. A button click routes its Tag string through the command router, which reaches
 * RectangleCloud here or the circle and ellipse methods in their own classes. RectangleCloud takes
 * two corner picks, previews the cloud through an OnActionDraw handler gated by a static flag, and
 * adds a polyline whose vertices GetRectCloudVertexs spaces along the box edges.
 */
using System;
using WireCAD.Interfaces;
using VectorDraw.Actions;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Geometry;
using VectorDraw.Render;
using DevExpress.Utils;

namespace WireCAD10_1Clouds
{
    /// <summary>
    /// Plugin entry point called through IPluginCore. It keeps the three CommandInfo objects so
    /// that Unload can unregister the same instances Load registered.
    /// </summary>
    public class MyPlugin : IPluginCore
    {
        /// <summary>
        /// Kept as fields so Unload passes the same CommandInfo instances to UnRegisterCommand. ci
        /// also supplies the class name that the clean-up loop in Load compares against, so this
        /// plugin's own rectangle command is kept.
        /// </summary>
        WireCAD.CommandInfo ci = null;
        WireCAD.CommandInfo ciC = null;
        WireCAD.CommandInfo ciE = null;
        /// <summary>
        /// Assigned only in HasPermissionToRun. Bbi_ItemClick reads it, so that call must have
        /// happened before any ribbon button is clicked.
        /// </summary>
        private WireCAD.Workspace workSpace { get; set; }
        /// <summary>
        /// Static, so the command methods in three classes read and save one settings object. It is
        /// created in Load, and the commands expect it to exist when they run.
        /// </summary>
        public static MyPluginSettings Settings { get; set; }
        /// <summary>
        /// Grants permission for any workspace and identity. It captures the workspace as the
        /// concrete WireCAD.Workspace, the only place workSpace is set.
        /// </summary>
        public bool HasPermissionToRun(IWorkspace ws, WireCAD.Identity id)
        {
            workSpace = (WireCAD.Workspace)ws;
            return true;
        }
        public void Load(IWorkspace ws)
        {
            //Rectangle cloud command
            ci = new WireCAD.CommandInfo();
            // NameSpaceAndClass and MethodName name the static method that carries the command.
            // For this entry that is RectangleCloud in this class, while the circle and ellipse
            // entries name CircCloud and ElipCloud in CircleCloud and ElipseCloud.
            ci.Assembly = "WireCAD10_1Clouds.Plugin.Dll";
            ci.NameSpaceAndClass = "WireCAD10_1Clouds.MyPlugin";
            ci.MethodName = "RectangleCloud";
            ci.CommandLongName = "RectangleCloud";
            ci.CommandAlt = "";
            // ShortCut is the text typed at the command line. The tooltips built in
            // MyPlugin_QueryCustomMenuItems quote these three shortcuts as literal text, so they
            // have to change together.
            ci.ShortCut = "rcloud";
            ws.Commands.RegisterCommand(ci);

            //Circle cloud command
            ciC = new WireCAD.CommandInfo();
            ciC.Assembly = "WireCAD10_1Clouds.Plugin.Dll";
            ciC.NameSpaceAndClass = "WireCAD10_1Clouds.CircleCloud";
            ciC.MethodName = "CircCloud";
            ciC.CommandLongName = "CircCloud";
            ciC.CommandAlt = "";
            ciC.ShortCut = "ccloud";
            ws.Commands.RegisterCommand(ciC);

            //Ellipse cloud command
            ciE = new WireCAD.CommandInfo();
            ciE.Assembly = "WireCAD10_1Clouds.Plugin.Dll";
            ciE.NameSpaceAndClass = "WireCAD10_1Clouds.ElipseCloud";
            ciE.MethodName = "ElipCloud";
            ciE.CommandLongName = "ElipCloud";
            ciE.CommandAlt = "";
            ciE.ShortCut = "ecloud";
            ws.Commands.RegisterCommand(ciE);

            // Unregister other rectangle cloud commands
            for (int i = ws.Commands.CommandInfos.Count - 1; i >= 0; i--)
            {
                // Walking backward keeps the remaining indices valid while entries are removed.
                // Any command whose method name is rectanglecloud in any letter case is dropped
                // unless it names this plugin's class, so the rcloud entry registered just above
                // survives.
                var ciX = ws.Commands.CommandInfos[i];
                if (!string.IsNullOrEmpty(ciX.MethodName) && ciX.MethodName.ToLower() == "rectanglecloud")
                {
                    //Avoid self-clean-up
                    if (ciX.NameSpaceAndClass != ci.NameSpaceAndClass)
                    {
                        ws.Commands.UnRegisterCommand(ciX);
                    }
                }
            }

            // Created after the commands are registered and before the menu hook is attached.
            // Every cloud command reads its distance, count and bulge values through this instance
            // and saves them through it.
            Settings = new MyPluginSettings((WireCAD.Workspace)ws);

            ((WireCAD.Workspace)ws).QueryCustomMenuItems
                 += new WireCAD.Delegates.QueryCustomMenuItemsDelegate(MyPlugin_QueryCustomMenuItems);
        }
        /// <summary>
        /// Unregisters the commands and detaches the menu handler added in Load.
        /// </summary>
        public void Unload(IWorkspace ws)
        {
            ws.Commands.UnRegisterCommand(ci);
            ws.Commands.UnRegisterCommand(ciC);
            ws.Commands.UnRegisterCommand(ciE);
            ((WireCAD.Workspace)ws).QueryCustomMenuItems
                 -= new WireCAD.Delegates.QueryCustomMenuItemsDelegate(MyPlugin_QueryCustomMenuItems);
        }
        /// <summary>
        /// Runs when a form asks for custom menu items, and only the drawing form is changed. Each
        /// button carries a command long name in its Tag, and Bbi_ItemClick passes that name to the
        /// router, so each Tag has to equal a CommandLongName registered in Load.
        /// </summary>
        private void MyPlugin_QueryCustomMenuItems(
            object sender,
            WireCAD.Delegates.QueryCustomMenuItemsEventArgs e)
        {
            if (e.FormName != "frmDraw") return;

            var bbiRect = new DevExpress.XtraBars.BarButtonItem();
            bbiRect.Caption = "Rectangle Cloud";
            bbiRect.Name = "bbiRCloud";
            bbiRect.Glyph = Properties.Resources.RectangleCloud_32;
            bbiRect.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            var siC1 = new SuperToolTip();
            var siC2 = new ToolTipItem();            
            siC1.Items.Add(siC2);
            siC1.Items.AddTitle("Rectangle Cloud");
            siC1.Items.Add("Draw a Rectangle Cloud defining the cloud segment distance and bulge");
            siC1.Items.AddSeparator();
            siC1.Items.Add(@"Default command line shortcut: rcloud");
            bbiRect.SuperTip = siC1;
            bbiRect.Tag = "RectangleCloud";
            bbiRect.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            bbiRect.ItemClick += Bbi_ItemClick;

            var bbiCircle = new DevExpress.XtraBars.BarButtonItem();
            bbiCircle.Caption = "Circle Cloud";
            bbiCircle.Name = "bbiCCloud";
            bbiCircle.Glyph = Properties.Resources.CircleCloud_32;
            bbiCircle.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            var siCC1 = new SuperToolTip();
            var siCC2 = new ToolTipItem();
            siCC1.Items.Add(siCC2);
            siCC1.Items.AddTitle("Circle Cloud");
            siCC1.Items.Add("Draw a Circle Cloud defining the cloud segment count and bulge");
            siCC1.Items.AddSeparator();
            siCC1.Items.Add(@"Default command line shortcut: ccloud");
            bbiCircle.SuperTip = siCC1;
            bbiCircle.Tag = "CircCloud";
            bbiCircle.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            bbiCircle.ItemClick += Bbi_ItemClick;

            var bbiElipse = new DevExpress.XtraBars.BarButtonItem();
            bbiElipse.Caption = "Ellipse Cloud";
            bbiElipse.Name = "bbiECloud";
            bbiElipse.Glyph = Properties.Resources.EllipseCloudIcon_32;
            bbiElipse.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            var siEC1 = new SuperToolTip();
            var siEC2 = new ToolTipItem();
            siEC1.Items.Add(siEC2);
            siEC1.Items.AddTitle("Ellipse Cloud");
            siEC1.Items.Add("Draw an Ellipse Cloud defining the cloud segment count and bulge");
            siEC1.Items.AddSeparator();
            siEC1.Items.Add(@"Default command line shortcut: ecloud");
            bbiElipse.SuperTip = siEC1;
            bbiElipse.Tag = "ElipCloud";
            bbiElipse.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            bbiElipse.ItemClick += Bbi_ItemClick;

            // Looks up the CAD Tools page by its caption and works in its first group. The
            // existing revision cloud button is searched for there by item name.
            var curPage = e.RibbonControlForm.RibbonControl.Pages["CAD Tools"];
            var curGroup = curPage.Groups[0];
            DevExpress.XtraBars.BarItemLink bdd = null;
            DevExpress.XtraBars.BarItem bddi = null;
            foreach (DevExpress.XtraBars.BarItemLink bd in curGroup.ItemLinks)
            {
                // The existing item is renamed rather than replaced, so its own click behaviour
                // goes with it into the sub-menu.
                if (bd.Item.Name == "bbRevisionCloud")
                {
                    bdd = bd;
                    bddi = bd.Item;
                    bddi.Caption = "Freehand Cloud";
                    break;
                }
            }

            // The link's position is recorded before the link is removed, so the sub-menu takes
            // the exact slot the revision cloud button held. For example, if that button sat at
            // position 2, Clouds is inserted at 2 and the later links keep their order.
            int index = curGroup.ItemLinks.IndexOf(bdd);
            curGroup.ItemLinks.RemoveAt(index);

            // Created on the ribbon's bar manager. The sub-menu lists the rectangle, circle and
            // ellipse buttons followed by the renamed freehand item.
            var bsi = new DevExpress.XtraBars.BarSubItem(e.RibbonControlForm.RibbonControl.Manager, "Clouds",
                new DevExpress.XtraBars.BarItem[] { bbiRect, bbiCircle, bbiElipse, bddi });
            curGroup.ItemLinks.Insert(index, bsi);
        }
        private void Bbi_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The Tag is RectangleCloud, CircCloud or ElipCloud, matching the long names
            // registered in Load.
            workSpace.Commands.CommandRouter(e.Item.Tag.ToString());
        }

        #region Rectangle Cloud

        /// <summary>
        /// Preview handler that is attached only while RectangleCloud runs. It draws only during a
        /// reference-point pick and only while isDrawingRectCloud is true, which RectangleCloud
        /// sets just for the second corner, so the first pick gets no cloud. The temporary polyline
        /// takes the document defaults but is never added to the drawing. It is rebuilt from the
        /// reference point and the cursor with the current Settings on every draw and shown in
        /// colour index 2.
        /// </summary>
        private static void ActiveDrawing_OnActionDraw(object sender, object action, bool isHideMode, ref bool cancel)
        {
            var vdAction = (BaseAction)action;

            if (!(vdAction is ActionGetRefPoint)) return;
            if (!StaticVars.isDrawingRectCloud) return;

            vdPolyline pol = new vdPolyline();
            pol.SetUnRegisterDocument((vdDocument)sender);
            pol.setDocumentDefaults();
            Box bb = new Box(vdAction.ReferencePoint, vdAction.MouseLocation);
            Vertexes vertList = GetRectCloudVertexs(vdAction.ReferencePoint, bb, Settings.RDist, Settings.RDist, Settings.RBulge);
            pol.VertexList = vertList;
            pol.PenColor.ColorIndex = 2;

            // Draw preview at right place
            pol.Draw((vdRender)vdAction.Render);
            cancel = true;
        }
        /// <summary>
        /// Command body reached through the router. The options loop repeats until it gets a point,
        /// a null or an unrecognised string, and saved Distance or Bulge values show up in the next
        /// prompt. The handler is added once and removed on every exit. Because it is a static
        /// method, each new delegate instance compares equal to the one added, and removing it
        /// again at the end after it has gone does nothing for a standard event.
        /// </summary>
        public static void RectangleCloud(WireCAD.Workspace ws)
        {
            if (!WireCAD.Commands.IsActiveDrawing(ws, true)) return;

            ws.ActiveDrawing.OnActionDraw += new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);

            gPoint fGPoint = new gPoint();
            gPoint sGPoint = new gPoint();

            while (true)
            {
                ws.ActiveDrawing.Prompt($"Select Corner Start Point or [D]istance ({Settings.RDist}), [B]ulge Factor ({Settings.RBulge})");
                ws.ActiveDrawing.ActionUtility.SetAcceptedStringValues(new string[] { "Distance;D;d", "Bulge;B;b" }, "Segment");
                // The result is either a gPoint for a pick, one of the accepted keyword strings,
                // or null, which ends the command. The branches below test for those in that
                // order.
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
                else if (string.Compare((string)userInfo, "Distance") == 0)
                {
                    ws.ActiveDrawing.Prompt("Enter Distance");
                    object userValue = ws.ActiveDrawing.ActionUtility.getUserString();
                    double dSeg = 0;
                    // Unparsable text, a cancel, zero or a negative value keeps the old distance.
                    if (double.TryParse(userValue?.ToString(), out dSeg) && dSeg > 0)
                    {
                        Settings.RDist = dSeg;
                        Settings.Save();
                    }
                }
                else if (string.Compare((string)userInfo, "Bulge") == 0)
                {
                    ws.ActiveDrawing.Prompt("Enter Bulge");
                    object userValue = ws.ActiveDrawing.ActionUtility.getUserString();
                    double dBulg = 0;
                    // Unlike the distance, any parsed number is stored as the bulge. Zero gives
                    // straight segments, and a negative value bends the arcs to the other side.
                    if (double.TryParse(userValue?.ToString(), out dBulg))
                    {
                        Settings.RBulge = dBulg;
                        Settings.Save();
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
                StaticVars.isDrawingRectCloud = false;
            }
            else
            {
                ws.ActiveDrawing.Prompt("Select Ending Point");
                // Raising the flag just before the second pick lets the preview handler draw while
                // getUserRefPointLine tracks the cursor from the first corner.
                StaticVars.isDrawingRectCloud = true;
                sGPoint = (gPoint)ws.ActiveDrawing.ActiveLayOut.ActionUtility.getUserRefPointLine(fGPoint);
                // The handler is detached as soon as the second pick returns, before the final
                // polyline is built, so no further previews are drawn.
                ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
                ws.ActiveDrawing.Prompt("");
                if (sGPoint == null || fGPoint == null)
                {
                    StaticVars.isDrawingRectCloud = false;
                }
                else
                {
                    vdPolyline pol = new vdPolyline();
                    pol.SetUnRegisterDocument(ws.ActiveDrawing);
                    pol.setDocumentDefaults();
                    // The box spans the two picked corners, in either drag direction.
                    Box bb = new Box(fGPoint, sGPoint);
                    // Uses the same vertex builder and settings as the preview, so the committed
                    // cloud matches the last preview shape.
                    Vertexes vertList = GetRectCloudVertexs(fGPoint, bb, Settings.RDist, Settings.RDist, Settings.RBulge);
                    pol.VertexList = vertList;
                    ws.ActiveDrawing.ActiveLayOut.Entities.AddItem(pol);
                    pol.Invalidate();
                    ws.ActiveDrawing.Redraw(true);
                }
            }

            ws.ActiveDrawing.Prompt(null);
            // Clearing the flag on every path that reaches this point keeps a later
            // reference-point pick by another command from getting a cloud preview.
            StaticVars.isDrawingRectCloud = false;
            ws.ActiveDrawing.OnActionDraw -= new vdDocument.ActionDrawEventHandler(ActiveDrawing_OnActionDraw);
        }
        /// <summary>
        /// Walks the box from its lower-left corner: along the bottom left to right, up the right
        /// side, along the top right to left, then down the left side, one vertex per spacing step.
        /// For a 9 by 6 box with spacing 3, the counts are 3 and 2. The offsets from the lower-left
        /// corner are (0,0),(3,0),(6,0), then (9,0),(9,3), then (6,6),(3,6),(0,6), then
        /// (0,3),(0,0). That makes ten vertices, and the last one lands back on the first.
        /// </summary>
        private static Vertexes GetRectCloudVertexs(gPoint sp, Box bb, double xSpacing, double ySpacing, double bulgFactor)
        {
            Vertexes vertList = new Vertexes();
            // Convert.ToInt16 rounds to the nearest whole count, with halves going to even, so
            // 10/4 = 2.5 gives 2. A quotient beyond the Int16 range, including the infinity from a
            // zero spacing, throws OverflowException.
            int xCount = Convert.ToInt16(bb.Width / xSpacing);
            int yCount = Convert.ToInt16(bb.Height / ySpacing);
            for (int i = 0; i <= xCount - 1; i++)
            {
                vertList.Add(new gPoint(bb.Left + i * xSpacing, bb.Bottom));
            }
            for (int i = 0; i <= yCount - 1; i++)
            {
                vertList.Add(new gPoint(bb.Right, bb.Bottom + i * ySpacing));
            }
            for (int i = xCount - 1; i >= 0; i--)
            {
                vertList.Add(new gPoint(bb.Left + i * xSpacing, bb.Top));
            }
            for (int i = yCount - 1; i >= 0; i--)
            {
                vertList.Add(new gPoint(bb.Left, bb.Bottom + i * ySpacing));
            }

            // Every vertex gets the same bulge, so every segment becomes an arc with the same
            // included angle. A value of 0 leaves the sides straight.
            foreach (var item in vertList) item.Bulge = bulgFactor;
            return vertList;
        }

        #endregion


    }
}
