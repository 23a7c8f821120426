/*
 * Checks the two grid drawers through the host. Project writes a SkillArea script whose area field
 * carries KungfuArea and whose view field carries NpcView, makes the asset, then replaces it with
 * the given JSON. Click runs one inspector frame with the mouse at x,y and a button number (0
 * left, 1 right, 2 middle); the printed DrawBorders, DrawSolidRect and Label lines show where each
 * cell was drawn. Saved strips spaces and quotes so the grids can be matched as short text. Grids
 * are indexed [x][y], and a click is applied before the frame draws, so its effect already shows
 * in the same output.
 */
using System.Text.RegularExpressions;
using SolriDor;
using UnityEngine;
using Xunit;

public class GridDrawerTests
{
    /// <summary>
    /// Two columns of two cells, with column 1 set and no effect cell; an x and y of -1 lie off the
    /// grid.
    /// </summary>
    const string A = "Assets/Skills/a.asset", Area2 = """{"data":[[false,false],[true,true]],"preEffectPos":{"x":-1,"y":-1}}""";
    const string Red = "RGBA(1.000, 0.300, 0.300, 1.000)", Grey = "RGBA(0.300, 0.300, 0.300, 1.000)", Blue = "RGBA(0.300, 0.300, 1.000, 1.000)";

    string project;

    // a project whose game script holds both grids; the asset gets the two given as JSON
    void Project(string area, string view)
    {
        project = Host.NewProject();
        Directory.CreateDirectory(Path.Combine(project, "Assets/Skills"));
        File.WriteAllText(Path.Combine(project, "Assets/SkillArea.cs"), "using GamePlugins.InspectorEnhance; using SolriDor; " +
            "public class SkillArea : SerializedScriptableObject { [KungfuArea] public AreaData area; [NpcView] public ViewData view; }");
        Host.Run(project, "new", "SkillArea", A);
        // The asset written by new is overwritten with this JSON, which the next run loads.
        File.WriteAllText(Path.Combine(project, A), $$"""{"$type":"SkillArea","area":{{area}},"view":{{view}}}""");
    }

    /// <summary>
    /// Each call is a new run on the saved asset.
    /// </summary>
    string Click(string mouse) => Host.Run(project, "inspect", A, "--mouse", mouse);

    // the saved asset without white space and quotes
    string Saved() => Regex.Replace(Host.Read(project, A), @"[\s""]", "");

    [Fact]
    public void TheAreaDrawerDrawsTheCellsAndALeftClickSetsOne()
    {
        Project("""{"data":[[true,false,false],[false,false,false],[false,false,false]],"anchorX":1,"anchorY":1""" +
            ""","preEffectPos":{"x":2,"y":0},"delay":[[0,0,0],[0,0,7],[0,0,0]]}""", """{"_data":[]}""");
        // The 3×3 grid starts at x 147.5 with cells 35 apart, so x 225 is column 2 and y 45 is row
        // 1. The click sets data[2][1], which is drawn red at (219.5,37) in this same frame.
        string output = Click("225,45,0");
        // Each cell is a 36-wide border at a 35-pixel pitch, with a 33-wide fill inset by 2. This
        // grid's left edge and the 165 of the 2-wide grids both fit a view 400 wide: (400−105)/2 =
        // 147.5 and (400−70)/2 = 165.
        Assert.Contains($"Field area\nDrawBorders (x:147.5, y:0, w:36, h:36) 1\nDrawSolidRect (x:149.5, y:2, w:33, h:33) {Red}\n", output);
        Assert.Contains($"(x:184.5, y:2, w:33, h:33) {Grey}", output);
        // The effect cell (2,0) gets a square half a cell wide (17.5), centred on the cell's
        // middle at (235,17.5).
        Assert.Contains("(x:226.25, y:8.75, w:17.5, h:17.5) RGBA(0.800, 0.000, 0.800, 1.000)", output);
        // The anchor cell (1,1) is not set and is drawn blue.
        Assert.Contains($"(x:184.5, y:37, w:33, h:33) {Blue}", output);
        Assert.Contains($"(x:219.5, y:37, w:33, h:33) {Red}", output);
        // delay[1][2] = 7 gives the only label, in column 1, row 2; zero delays print no label.
        Assert.Contains("Label (x:182.5, y:70, w:35, h:35) \"7\"", output);
        Assert.Equal(9, Regex.Matches(output, "DrawBorders").Count);
        Assert.Single(Regex.Matches(output, "Label"));
        // The view's empty grid draws nothing after its field line.
        Assert.EndsWith("Field view\n", output);
        Assert.Contains("data:[[true,false,false],[false,false,false],[false,true,false]],anchorX", Saved());
        // the drawers leave the GUI matrix as they found it, also for an empty grid
        Assert.Equal(Matrix4x4.identity, GUI.matrix);
    }

    [Fact]
    public void AreaClicksInTheFirstModeSetTheCellOrTheEffectAndMiddleClearsBoth()
    {
        Project(Area2, """{"_data":[[]]}""");
        // (170,10) is cell (0,0) of the 2×2 grid at x 165. Set by the left click, and lying on the
        // anchor (0,0), it is drawn yellow.
        string output = Click("170,10,0");
        Assert.Contains("DrawSolidRect (x:167, y:2, w:33, h:33) RGBA(1.000, 1.000, 0.300, 1.000)", output);
        Assert.EndsWith("Field view\n", output);
        // A right click on (1,0) moves the effect there.
        Click("210,10,1");
        // A middle click on (0,0) clears that cell but leaves the effect on (1,0); delay is
        // created at the grid's size.
        Click("170,10,2");
        Assert.Contains("data:[[false,false],[true,true]],anchorX:0,anchorY:0,preEffectPos:{x:1,y:0},delay:[[0,0],[0,0]]", Saved());
        // A middle click on (1,0), where the effect is, clears both the cell data[1][0] and the
        // effect, whose x and y become int.MinValue.
        Click("210,10,2");
        Assert.Contains("data:[[false,false],[false,true]],anchorX:0,anchorY:0,preEffectPos:{x:-2147483648,y:-2147483648}", Saved());
    }

    [Fact]
    public void TheViewDrawerDrawsTheCellsAndALeftClickSetsOne()
    {
        Project("""{"data":[]}""", """{"_data":[[false,true],[false,false]],"_delay":[[0,0],[5,0]]}""");
        // The area's empty data draws nothing, so the view grid starts at y 0 and (210,45) is view
        // cell (1,1).
        string output = Click("210,45,0");
        // In the view, the unset cell (0,0) is blue, while the unset cell (1,0) is grey and
        // carries its delay 5 as a label.
        Assert.Contains($"Field area\nField view\nDrawBorders (x:165, y:0, w:36, h:36) 1\nDrawSolidRect (x:167, y:2, w:33, h:33) {Blue}\n", output);
        Assert.Contains($"(x:202, y:2, w:33, h:33) {Grey}\nLabel (x:200, y:0, w:35, h:35) \"5\"", output);
        Assert.Contains($"(x:167, y:37, w:33, h:33) {Red}", output);
        Assert.Contains($"(x:202, y:37, w:33, h:33) {Red}", output);
        Assert.Equal(4, Regex.Matches(output, "DrawBorders").Count);
        Assert.Single(Regex.Matches(output, "Label"));
        Assert.Contains("_data:[[false,true],[false,true]]", Saved());
        Assert.Equal(Matrix4x4.identity, GUI.matrix);
    }

    [Fact]
    public void GridsOfOtherWidthThanHeightShowAndEditEveryCell()
    {
        Project("""{"data":[[false,false,false],[false,false,false]],"preEffectPos":{"x":-1,"y":-1}}""", """{"_data":[[false,false],[false,false],[false,false]]}""");
        // The area is 2 columns of 3 cells and the view 3 columns of 2, six borders each. (210,80)
        // falls in the area's column 1, row 2 (y 70 to 105), which sets data[1][2].
        Assert.Equal(12, Regex.Matches(Click("210,80,0"), "DrawBorders").Count);
        Assert.Contains("data:[[false,false,false],[false,false,true]]", Saved());
    }

    [Fact]
    public void ViewClicksInTheFirstModeIgnoreTheRightButtonAndMiddleClears()
    {
        Project("""{"data":[[]]}""", """{"_data":[[false,false],[true,true]]}""");
        // The right button on view cell (0,0) changes nothing. Only the middle click on (1,1)
        // clears a cell, and _delay is filled in at the grid's size.
        Click("170,10,1");
        Click("210,45,2");
        Assert.Contains("_data:[[false,false],[true,false]],_delay:[[0,0],[0,0]]", Saved());
    }

    [Fact]
    public void InTheDelayModeLeftClickSetsTheClampedDelayAndMiddleClearsIt()
    {
        // editMode and delay are static, so they are saved here and put back in finally; otherwise
        // later tests would start in the delay mode.
        var (mode, delay) = (KongfuAreaData.editMode, KongfuAreaData.delay);
        try
        {
            (KongfuAreaData.editMode, KongfuAreaData.delay) = (KongfuAreaData.KungfuAreaEditMode.延迟, 1500);
            Project(Area2, """{"_data":[[false,false],[true,true]]}""");
            // A delay of 1500 is clamped to 999 on the area cell (1,1).
            Assert.Contains("Label (x:200, y:35, w:35, h:35) \"999\"", Click("210,45,0"));
            // The right button does nothing in this mode.
            Click("210,45,1");
            // (210,150) lands on the view's cell (1,1), which gets the same clamped delay.
            Click("210,150,0");
            // cells and effect untouched, both delays set, then cleared
            string Both(int d) => $"[[false,false],[true,true]],anchorX:0,anchorY:0,preEffectPos:{{x:-1,y:-1}},delay:[[0,0],[0,{d}]]}},view:{{$id:3,_data:[[false,false],[true,true]],_delay:[[0,0],[0,{d}]]";
            Assert.Contains(Both(999), Saved());
            Click("210,45,2");
            Click("210,150,2");
            Assert.Contains(Both(0), Saved());
        }
        finally
        {
            (KongfuAreaData.editMode, KongfuAreaData.delay) = (mode, delay);
        }
    }
}
