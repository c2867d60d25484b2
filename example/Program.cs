// Does the host program's part: it sets up a workspace with an open drawing, the host's own
// RectangleCloud command and the frmDraw ribbon, loads the plug-in and asks it for its menu items.
// Each input line is the caption of a Clouds item to click, or else a command for the router; the
// commands read their replies from the same input. At the end of input it prints the drawing and
// what the last preview drew, and unloads the plug-in.
using System;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using WireCAD;
using WireCAD.Delegates;
using WireCAD.Drawing;
using WireCAD10_1Clouds;

static class Program
{
    static void Main()
    {
        var ws = new Workspace { ActiveDrawing = new vdDocument() };
        ws.Commands.RegisterCommand(new CommandInfo { Assembly = "WireCAD10.exe", NameSpaceAndClass = "WireCAD.Drawing.RevisionCloud",
            MethodName = "RectangleCloud", CommandLongName = "RectangleCloud", ShortCut = "revrect" });
        var group = new RibbonPageGroup();
        foreach (var name in new[] { "bbLine", "bbRevisionCloud", "bbText" })
            group.ItemLinks.Add(new BarButtonItem { Name = name, Caption = name.Substring(2) });
        var ribbon = new RibbonControl();
        ribbon.Pages.Add(new RibbonPage("CAD Tools") { Groups = { group } });

        var plugin = new MyPlugin();
        if (!plugin.HasPermissionToRun(ws, new Identity())) return;
        plugin.Load(ws);
        ws.OnQueryCustomMenuItems(new QueryCustomMenuItemsEventArgs { FormName = "frmDraw", RibbonControlForm = new RibbonControlForm { RibbonControl = ribbon } });
        Console.WriteLine("CAD Tools group:");
        foreach (var link in group.ItemLinks)
        {
            Console.WriteLine("  " + link.Item.Caption);
            if (link.Item is BarSubItem submenu)
                foreach (var subLink in submenu.ItemLinks) Console.WriteLine("    " + subLink.Item.Caption);
        }
        var clouds = group.ItemLinks.Select(link => link.Item).OfType<BarSubItem>().SelectMany(submenu => submenu.ItemLinks).ToList();
        PrintCommands(ws);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var item = clouds.Select(link => link.Item).FirstOrDefault(i => i.Caption == line);
            if (item != null) item.PerformClick();
            else ws.Commands.CommandRouter(line);
        }

        foreach (var entity in ws.ActiveDrawing.ActiveLayOut.Entities) Console.WriteLine("Entity: " + Describe(entity));
        var action = ws.ActiveDrawing.ActiveLayOut.OverAllActiveAction;
        foreach (var figure in action?.Render.Figures ?? Enumerable.Empty<vdPolyline>()) Console.WriteLine("Preview: " + Describe(figure));
        plugin.Unload(ws);
        PrintCommands(ws);
    }

    static void PrintCommands(Workspace ws) =>
        Console.WriteLine("Commands: " + string.Join(", ", ws.Commands.CommandInfos.Select(ci => $"{ci.ShortCut} ({ci.NameSpaceAndClass}.{ci.MethodName})")));

    static string Describe(vdPolyline pol) =>
        string.Join(" ", pol.VertexList.Select(v => $"({Math.Round(v.x, 6):0.######},{Math.Round(v.y, 6):0.######} b{v.Bulge})"));
}
