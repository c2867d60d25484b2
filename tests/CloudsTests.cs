/*
 * Drives the clouds plug-in through the stub host. Each test gets a new workspace with an open
 * drawing, the host's own RectangleCloud command and the loaded plug-in. A command runs through
 * the router, and its replies are fed in as console lines, so input that runs out acts as a
 * cancel. The tests check the registered commands, the frmDraw ribbon, the vertices drawn and
 * previewed, and the saved settings. Console and MyPlugin.Settings are process-wide, so the tests
 * run one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using WireCAD;
using WireCAD.Delegates;
using WireCAD.Drawing;
using WireCAD10_1Clouds;
using Xunit;

// The commands read the console and share static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CloudsTests : IDisposable
{
    /// <summary>
    /// Each test instance gets a new Guid-named folder, so it never reads a settings file saved by
    /// another test.
    /// </summary>
    readonly string configHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly Workspace ws = new Workspace { ActiveDrawing = new vdDocument() };
    readonly MyPlugin plugin = new MyPlugin();

    /// <summary>Loads the plug-in as the host does, beside the host's own RectangleCloud, with default settings.</summary>
    public CloudsTests()
    {
        // On Unix, .NET takes the per-user application data folder from this variable, so settings
        // saved under it end up in configHome, which Dispose removes.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
        // Prompts are thrown away. Only the drawing and the settings are checked.
        Console.SetOut(TextWriter.Null);
        // Registered before Load, so the first test can check that Load takes it out.
        ws.Commands.RegisterCommand(new CommandInfo { Assembly = "WireCAD10.exe", NameSpaceAndClass = "WireCAD.Drawing.RevisionCloud", MethodName = "RectangleCloud" });
        plugin.HasPermissionToRun(ws, new Identity());
        plugin.Load(ws);
    }

    public void Dispose() => Directory.Delete(configHome, true);

    void Run(string command, params string[] replies)
    {
        // After the last reply, ReadLine returns null. The commands take that as a cancel at
        // whatever prompt they are on.
        Console.SetIn(new StringReader(string.Join("\n", replies)));
        ws.Commands.CommandRouter(command);
    }

    vdEntities Entities => ws.ActiveDrawing.ActiveLayOut.Entities;

    /// <summary>
    /// Rounding to 9 places and then adding 0.0 turns -0 into 0. For example, a tiny negative sine
    /// such as -2.4e-16 prints as 0, not -0.
    /// </summary>
    static string Vertices(vdPolyline pol) => string.Join(" ", pol.VertexList.Select(v => $"{Math.Round(v.x, 9) + 0.0},{Math.Round(v.y, 9) + 0.0}"));

    static RibbonPageGroup ToolsGroup(RibbonControl ribbon)
    {
        var group = new RibbonPageGroup();
        foreach (var name in new[] { "bbLine", "bbRevisionCloud", "bbText" })
            group.ItemLinks.Add(new BarButtonItem { Name = name, Caption = name });
        ribbon.Pages.Add(new RibbonPage("CAD Tools") { Groups = { group } });
        return group;
    }

    void QueryMenu(string formName, RibbonControl ribbon) =>
        ws.OnQueryCustomMenuItems(new QueryCustomMenuItemsEventArgs { FormName = formName, RibbonControlForm = new RibbonControlForm { RibbonControl = ribbon } });

    [Fact]
    public void LoadReplacesTheHostsRectangleCloudWithTheThreeCommandsAndUnloadRemovesThem()
    {
        Assert.Equal(new[] { "rcloud", "ccloud", "ecloud" }, ws.Commands.CommandInfos.Select(ci => ci.ShortCut));
        plugin.Unload(ws);
        // The host's RectangleCloud is not put back when the plug-in unloads.
        Assert.Empty(ws.Commands.CommandInfos);
    }

    [Fact]
    public void SettingsEnteredAtThePromptsAreReadWhenThePluginLoadsAgain()
    {
        Run("ccloud", "S", "7", "B", "0.5");
        var file = XElement.Load(MyPlugin.Settings.UserSettingsFilePath);
        // Without CSegCount in the file, the reload gives the default 32, not the 7 entered above.
        // CBulge 0.5 can only come from the file.
        file.Element("CSegCount").Remove();
        file.Save(MyPlugin.Settings.UserSettingsFilePath);

        new MyPlugin().Load(new Workspace());
        Assert.Equal(0.5, MyPlugin.Settings.CBulge);
        Assert.Equal(32, MyPlugin.Settings.CSegCount);
    }

    [Fact]
    public void TheDrawingFormGetsTheCloudsSubmenuWhoseItemsRunTheirCommands()
    {
        var ribbon = new RibbonControl();
        var group = ToolsGroup(ribbon);
        // Kept so the test can check that the host's button is reused as the fourth submenu item.
        var revisionCloud = group.ItemLinks[1].Item;
        QueryMenu("frmDraw", ribbon);

        // The count stays 3 because the submenu takes the button's place at index 1.
        Assert.Equal(3, group.ItemLinks.Count);
        var clouds = Assert.IsType<BarSubItem>(group.ItemLinks[1].Item);
        Assert.Equal("Clouds", clouds.Caption);
        Assert.Equal(new[] { "Rectangle Cloud", "Circle Cloud", "Ellipse Cloud", "Freehand Cloud" }, clouds.ItemLinks.Select(link => link.Item.Caption));
        Assert.Same(revisionCloud, clouds.ItemLinks[3].Item);
        Assert.All(clouds.ItemLinks.Take(3), link => Assert.Equal(new Size(32, 32), link.Item.Glyph.Size));

        // Circle Cloud with 4 segments, centre 0,0, through 2,0: radius 2, so vertices at 0°, 90°,
        // 180° and 270°, then back to 2,0.
        Console.SetIn(new StringReader("S\n4\n0,0\n2,0"));
        clouds.ItemLinks[1].Item.PerformClick();
        Assert.Equal("2,0 0,2 -2,0 0,-2 2,0", Vertices(Entities.Single()));
    }

    [Fact]
    public void OtherFormsKeepTheirRibbon()
    {
        var ribbon = new RibbonControl();
        var group = ToolsGroup(ribbon);
        QueryMenu("frmSchematic", ribbon);
        Assert.Equal(new[] { "bbLine", "bbRevisionCloud", "bbText" }, group.ItemLinks.Select(link => link.Item.Caption));
    }

    [Theory]
    [InlineData("rcloud", "0,0|3,2", "0,0 1,0 2,0 3,0 3,1 2,2 1,2 0,2 0,1 0,0")]
    [InlineData("ccloud", "S|4|10,10|13,11", "13,10 10,13 7,10 10,7 13,10")]
    [InlineData("ecloud", "S|4|0,0|4,2", "4,0 0,2 -4,0 0,-2 4,0")]
    public void EachCommandDrawsItsCloudAndItsPreviewWhileTheSecondPointIsPicked(string command, string replies, string vertices)
    {
        Run(command, replies.Split('|'));
        var cloud = Entities.Single();
        Assert.Equal(vertices, Vertices(cloud));
        Assert.All(cloud.VertexList, vertex => Assert.Equal(1, vertex.Bulge));
        // The figure drawn while the second point was picked must match the final cloud vertex for
        // vertex.
        Assert.Equal(vertices, Vertices(ws.ActiveDrawing.ActiveLayOut.OverAllActiveAction.Render.Figures.Single()));
    }

    [Fact]
    public void AnOptionValueThatIsNoPositiveNumberOrIsCancelledKeepsTheOldValue()
    {
        // The bulge 0.5 is taken. "abc" and 0 are both refused for D, so the default spacing still
        // gives the 10 vertices seen in the theory.
        Run("rcloud", "B", "0.5", "D", "abc", "D", "0", "0,0", "3,2");
        var cloud = Entities.Single();
        Assert.Equal(10, cloud.VertexList.Count);
        Assert.All(cloud.VertexList, vertex => Assert.Equal(0.5, vertex.Bulge));

        // The input ends at each value prompt, as a cancel there does.
        foreach (var replies in new[] { "rcloud D", "rcloud B", "ccloud S 0 S", "ccloud B", "ecloud S 0 S", "ecloud B" })
            Run(replies.Split(' ')[0], replies.Split(' ').Skip(1).ToArray());
        Assert.Equal(new[] { 32, 32 }, new[] { MyPlugin.Settings.CSegCount, MyPlugin.Settings.ESegCount });
    }

    [Fact]
    public void AnEmptyReplyACancelledPickOrNoOpenDrawingAddsNothing()
    {
        // The empty reply ends rcloud, and the leftover lines are discarded by the next Run.
        // ccloud gets its centre but no second point.
        Run("rcloud", "", "0,0", "3,2");
        Run("ccloud", "0,0");
        Assert.Empty(Entities);

        ws.ActiveDrawing = null;
        Run("ecloud", "0,0", "4,2");
        // With no open drawing, ecloud reads no input, so the first reply is still unread.
        Assert.Equal("0,0", Console.In.ReadLine());
    }
}
