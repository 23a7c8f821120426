/*
 * Tests how the wrapper asset pairs exported text tables with data assets and converts them,
 * driving a headless host project through its command line. Tables builds a project whose workbook
 * has three sheets with the same rows and exports them. Write, Asset and Read treat asset files as
 * JSON carrying a "$type" key. Fixed adds empty data assets and a wrapper, then clicks the fix
 * button, so later tests start from paired tables. Each test clicks inspector buttons with
 * "inspect --click" and checks the logged output and the rewritten asset JSON.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public class TableDataTests
{
    /// <summary>
    /// G is the exporter folder shared with ExcelExportTests; the wrapper sits at its root.
    /// </summary>
    const string G = ExcelExportTests.Folder, Wrapper = G + "Wrapper.asset";

    // txt/ and cs/ of the sheets Item, Skill and Extra written by the exporter
    static string Tables()
    {
        var project = Host.NewProject();
        var rows = ExcelExportTests.ItemRows;
        ExcelExportTests.Workbook(project, "item.xlsx", ("Item", rows), ("Skill", rows), ("Extra", rows));
        ExcelExportTests.Export(project, ExcelExportTests.CSharp);
        return project;
    }

    // an asset file as the stand-in AssetDatabase writes it
    static void Write(string project, string asset, string json)
    {
        // The parent folder is created first because paths such as data/ or the GDData folders do
        // not exist in a fresh project.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(project, asset)));
        File.WriteAllText(Path.Combine(project, asset), json);
    }

    /// <summary>
    /// An asset holding only its type key, which the host reads as an empty instance of that type.
    /// </summary>
    static void Asset(string project, string asset, string type) => Write(project, asset, "{ \"$type\": \"" + type + "\" }");

    static JObject Read(string project, string asset) => JObject.Parse(Host.Read(project, asset));

    // the tables with empty data assets Item and <skill>, paired by the wrapper's fix button
    static string Fixed(string skill)
    {
        var project = Tables();
        Asset(project, G + "data/Item.asset", "GameData.ItemScriptObject");
        Asset(project, G + "data/" + skill + ".asset", "GameData.SkillScriptObject");
        Asset(project, Wrapper, "UnityDataWrapper");
        Host.Run(project, "inspect", Wrapper, "--click", "一键修复+整理");
        return project;
    }

    /// <summary>
    /// Lists the keys of a dictionary field, skipping keys that start with '$', such as "$type".
    /// For example, keys "$type", "1" and "3" give ["1", "3"].
    /// </summary>
    static string[] Names(JObject table, string field) => ((JObject)table[field]).Properties().Select(p => p.Name).Where(n => n[0] != '$').ToArray();

    [Fact]
    public void FixingPairsTheTablesAndConvertAllFillsTheirData()
    {
        var project = Tables();
        Assert.Contains("Created", Host.Run(project, "new", "ItemScriptObject", G + "data/Item.asset"));
        Assert.Contains("Created", Host.Run(project, "new", "UnityDataWrapper", Wrapper));
        // With no pairs yet, the inspector shows the error box above both buttons.
        Assert.Contains("InfoBox Error 发现内部错误，请先一键修复\nButton 一键修复+整理\nButton 转换所有\n", Host.Run(project, "inspect", Wrapper));
        Assert.DoesNotContain("InfoBox", Host.Run(project, "inspect", Wrapper, "--click", "一键修复+整理"));
        // The field is read as "wappers", exactly as the wrapper serializes it.
        var pair = (JObject)Assert.Single(Read(project, Wrapper)["wappers"]);
        Assert.Equal(G + "txt/Item.txt", (string)pair["data"]["$ref"]);
        Assert.Equal(G + "data/Item.asset", (string)pair["target"]["$ref"]);
        Host.Run(project, "inspect", Wrapper, "--click", "转换所有");
        var item = Read(project, G + "data/Item.asset");
        Assert.Equal(new[] { "剑", "枪" }, item["Item"].Select(i => (string)i["uName"]));
        // The data dictionary is keyed by uid and nameDict by uName, so the two rows give the keys
        // 1 and 3 and the names 剑 and 枪.
        Assert.Equal(new[] { "1", "3" }, Names(item, "data"));
        Assert.Equal(new[] { "剑", "枪" }, Names(item, "nameDict"));
    }

    [Fact]
    public void FixPairsByStrippedNameAndConvertAllGoesOnPastABrokenPair()
    {
        var project = Fixed("SkillData");
        var pairs = Read(project, Wrapper)["wappers"].Select(p => (string)p["target"]["$ref"]);
        // Skill.txt pairs with SkillData.asset. Extra has no data asset, so only two pairs exist.
        Assert.Equal(new[] { G + "data/Item.asset", G + "data/SkillData.asset" }, pairs);
        // the first pair's text is gone: NeedFix again, that pair fails, the next converts and is told after
        File.Delete(Path.Combine(project, G + "txt/Item.txt"));
        Write(project, "Assets/Post.cs", "namespace GameData { public partial class SkillScriptObject { public override void OnPostAllDataGenerated() { UnityEngine.Debug.Log(\"post \" + Skill.Length); } } }");
        string output = Host.Run(project, "inspect", Wrapper, "--click", "转换所有");
        Assert.Contains("Log: 转换过程发生错误!", output);
        // The partial class's hook runs after the Skill table converts its two rows, even though
        // the Item pair failed before it.
        Assert.Contains("Log: post 2\n", output);
        Assert.Contains("InfoBox Error 发现内部错误，请先一键修复", output);
        Assert.Equal(new[] { "剑", "枪" }, Names(Read(project, G + "data/SkillData.asset"), "nameDict"));
    }

    [Fact]
    public void TheConvertButtonConvertsOneTableAnewAndShowsABadJson()
    {
        var project = Fixed("Skill");
        // the first entry's button (Item)
        Host.Run(project, "inspect", Wrapper, "--click", "转换");
        Assert.Equal(new[] { "剑", "枪" }, Names(Read(project, G + "data/Item.asset"), "nameDict"));
        // Skill.asset stays empty because only the first entry's button was clicked.
        Assert.Empty(Names(Read(project, G + "data/Skill.asset"), "nameDict"));
        // converting again drops the rows of the last conversion
        Write(project, G + "txt/Item.txt", "{ \"Item\":[{\"uid\":\"7\",\"uName\":\"刀\"}]}");
        Host.Run(project, "inspect", Wrapper, "--click", "转换");
        var item = Read(project, G + "data/Item.asset");
        Assert.Equal(new[] { "7" }, Names(item, "data"));
        Assert.Equal(new[] { "刀" }, Names(item, "nameDict"));
        // Truncated JSON makes the conversion fail, which shows a dialog naming the table and an
        // error line.
        Write(project, G + "txt/Item.txt", "{ \"Item\":[");
        string output = Host.Run(project, "inspect", Wrapper, "--click", "转换");
        Assert.Contains("Dialog Item表转换失败，详情如下: ", output);
        Assert.Contains("Error: ", output);
    }

    [Fact]
    public void AScriptGetsTheTableFromTheAssetOfTheEditorMode()
    {
        var project = Tables();
        // Each asset holds one row named after the given word, so the logged name shows which
        // asset was loaded.
        string Table(string name) => "{ \"$type\": \"GameData.ItemScriptObject\", \"Item\": [{ \"uid\": 1, \"uName\": \"" + name + "\" }] }";
        Write(project, G + "data/Item.asset", Table("剑"));
        Write(project, "Assets/__SolriDor/Scripts/ModShare/Runtime/GDData/A/Item.asset", Table("盾"));
        // The InitializeOnLoad script runs when the host loads the project and logs the first row
        // that GetCurrentData returns.
        Write(project, "Assets/Init.cs", "[UnityEditor.InitializeOnLoad] static class Init { static Init() { UnityEngine.Debug.Log(\"item \" + ((GameData.ItemScriptObject)new GameData.Item().GetCurrentData()).Item[0].UName); } }");
        Assert.Contains("Log: item 剑\n", Host.Run(project, "inspect", G + "Exporter.asset"));
        // Without -batchmode the exporter's data asset is read; with it, the copy under GDData/A
        // is read.
        Assert.Contains("Log: item 盾\n", Host.Run(project, "-batchmode", "inspect", G + "Exporter.asset"));
        // the map editor's define goes first, searching all of GDData
        File.Delete(Path.Combine(project, G + "data/Item.asset"));
        Write(project, "Assets/__SolriDor/GDData/Map/Item.asset", Table("锤"));
        Assert.Contains("Log: item 锤\n", Host.Run(project, "-batchmode", "--define", "A;SOLRIDOR_MAP_EDITOR", "inspect", G + "Exporter.asset"));
    }
}
