// Stand-in for the CAD host program's plug-in API (WireCAD, WireCAD.Interfaces, WireCAD.Delegates,
// WireCAD.Drawing): the workspace, its command registry and router, and the ribbon menu event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.XtraBars.Ribbon;
using VectorDraw.Professional.vdObjects;

namespace WireCAD.Interfaces
{
    public interface IPluginCore
    {
        bool HasPermissionToRun(IWorkspace ws, Identity id);
        void Load(IWorkspace ws);
        void Unload(IWorkspace ws);
    }

    public interface IWorkspace
    {
        Commands Commands { get; }
    }
}

namespace WireCAD.Delegates
{
    public delegate void QueryCustomMenuItemsDelegate(object sender, QueryCustomMenuItemsEventArgs e);

    public class QueryCustomMenuItemsEventArgs : EventArgs
    {
        public string FormName { get; set; }
        public Drawing.RibbonControlForm RibbonControlForm { get; set; }
    }
}

namespace WireCAD.Drawing
{
    /// <summary>A host form that carries a ribbon, such as the drawing form frmDraw.</summary>
    public class RibbonControlForm
    {
        public RibbonControl RibbonControl { get; set; }
    }
}

namespace WireCAD
{
    public class Identity { }

    public class CommandInfo
    {
        public string Assembly { get; set; }
        public string NameSpaceAndClass { get; set; }
        public string MethodName { get; set; }
        public string CommandLongName { get; set; }
        public string CommandAlt { get; set; }
        public string ShortCut { get; set; }
    }

    public class Workspace : Interfaces.IWorkspace
    {
        public Workspace() { Commands = new Commands(this); }
        public Commands Commands { get; }
        /// <summary>The open drawing, or null while none is open.</summary>
        public vdDocument ActiveDrawing { get; set; }
        public event Delegates.QueryCustomMenuItemsDelegate QueryCustomMenuItems;
        /// <summary>The host asks the plug-ins for the menu items of the form named in the arguments.</summary>
        public void OnQueryCustomMenuItems(Delegates.QueryCustomMenuItemsEventArgs e) => QueryCustomMenuItems?.Invoke(this, e);
    }

    public class Commands
    {
        readonly Workspace workspace;
        public Commands(Workspace ws) { workspace = ws; }
        public List<CommandInfo> CommandInfos { get; } = new List<CommandInfo>();
        public void RegisterCommand(CommandInfo ci) => CommandInfos.Add(ci);
        public void UnRegisterCommand(CommandInfo ci) => CommandInfos.Remove(ci);

        /// <summary>
        /// Runs the registered command whose method name, long name or shortcut is the text: its
        /// class's static method is invoked with the workspace.
        /// </summary>
        public void CommandRouter(string text)
        {
            var ci = CommandInfos.FirstOrDefault(c => new[] { c.MethodName, c.CommandLongName, c.ShortCut }
                .Any(name => string.Equals(name, text, StringComparison.OrdinalIgnoreCase)));
            if (ci == null)
            {
                Console.WriteLine($"Unknown command: {text}");
                return;
            }
            var assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => !a.IsDynamic
                && string.Equals(Path.GetFileName(a.Location), ci.Assembly, StringComparison.OrdinalIgnoreCase));
            assembly.GetType(ci.NameSpaceAndClass, true)
                .GetMethod(ci.MethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { workspace });
        }

        public static bool IsActiveDrawing(Workspace ws, bool show)
        {
            if (ws.ActiveDrawing == null && show) Console.WriteLine("No drawing is open.");
            return ws.ActiveDrawing != null;
        }
    }
}
