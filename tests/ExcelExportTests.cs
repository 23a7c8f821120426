/*
 * Drives the exporter asset end to end. Each test writes workbooks with ClosedXML into the xlsx
 * folder under Folder, creates an AutoGenerateJsonWithCSharp asset and clicks one of its three
 * buttons through Host, then checks the txt and cs folders that the export fills. Json minifies
 * one txt file so the expected JSON can be compared as a single line, and Files lists a folder
 * sorted by name. Every sheet follows the layout ItemRows shows: a first control column, then
 * three header rows of description, type and field name, then data. Each test starts from its own
 * temporary project.
 */
using ClosedXML.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class ExcelExportTests
{
    /// <summary>
    /// Project-relative root of the exporter: workbooks are read from its xlsx folder, and output
    /// goes to txt, cs and data beside it. Workbook and Files join it to the project path, while
    /// Host.Run and Host.Read take it as it stands.
    /// </summary>
    public const string Folder = "Assets/__SolriDor/GDData/GeneratedData/";
    /// <summary>
    /// Button labels, matched by their exact text when Export or --click presses a button; CSharp
    /// writes the class files as well as the data.
    /// </summary>
    public const string CSharp = "Excel生成类文件和数据文件(请在程序指导下使用)";
    /// <summary>
    /// Data only writes txt files. NoTest does the same but passes over a workbook whose name holds
    /// 技术测试, which Data still exports: the second test gets Test.txt only after the Data runs.
    /// </summary>
    const string Data = "Excel生成数据文件", NoTest = "Excel生成数据文件并忽略名称带有【技术测试】";

    // one workbook: sheet name → rows of cells (row 1 descriptions, row 2 types, row 3 field names, then data)
    internal static void Workbook(string project, string file, params (string sheet, object[][] rows)[] sheets)
    {
        // ClosedXML rows and columns start at 1, so rows[r][c] lands in cell (r+1, c+1), and
        // column 0 of each row becomes spreadsheet column A, the control column.
        using var book = new XLWorkbook();
        foreach (var (sheet, rows) in sheets)
        {
            var ws = book.AddWorksheet(sheet);
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    ws.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
        }
        // Every workbook goes into Folder/xlsx, the folder the exporter reads; creating it again
        // when it already exists does nothing.
        Directory.CreateDirectory(Path.Combine(project, Folder, "xlsx"));
        book.SaveAs(Path.Combine(project, Folder, "xlsx", file));
    }

    /// <summary>
    /// The first test expects only uid 1 and uid 3 from these rows: "skip" in the control column
    /// drops the uid 2 row, and "end" stops the sheet, so uid 4 and uid 5 are never read. Numbers
    /// come out as strings ("2.5", "4"), and the string[] cell "a,b" splits on the comma into
    /// ["a","b"].
    /// </summary>
    public static object[][] ItemRows => new[]
    {
        new object[] { "", "编号", "名称", "价格", "标签" },
        new object[] { "", "int", "string", "float", "string[]" },
        new object[] { "", "uid", "uName", "price", "tags" },
        new object[] { "", 1, "剑", 2.5, "a,b" },
        new object[] { "skip", 2, "刀", 1, "" },
        new object[] { "", 3, "枪", 4, "c" },
        new object[] { "end", 4, "棍", 1, "" },
        new object[] { "", 5, "斧", 1, "" },
    };

    // a sheet with one int column n and one row
    static object[][] One(object n) => new[] { new object[] { "", "数" }, new object[] { "", "int" }, new object[] { "", "n" }, new object[] { "", n } };

    // a new exporter, then its button pressed
    internal static string Export(string project, string button)
    {
        // Each Host.Run is a separate host invocation, so the exporter is first saved as an asset
        // and then loaded by a second run that clicks it; only the click run's output is returned.
        Host.Run(project, "new", "AutoGenerateJsonWithCSharp", Folder + "Exporter.asset");
        return Host.Run(project, "inspect", Folder + "Exporter.asset", "--click", button);
    }

    // txt/<sheet>.txt minified
    static string Json(string project, string sheet)
    {
        string text = Host.Read(project, Folder + "txt/" + sheet + ".txt");
        // This prefix, with its space after the brace, is the only check on the file's own layout.
        // The reparse below drops all other whitespace, so the expected strings are written
        // minified.
        Assert.StartsWith("{ \"" + sheet + "\":[", text);
        return JToken.Parse(text).ToString(Formatting.None);
    }

    /// <summary>
    /// Directory.GetFiles throws when the folder is missing, so an absent cs folder is checked with
    /// Directory.Exists instead. Names are sorted so that order on disk does not matter.
    /// </summary>
    static string[] Files(string project, string folder) =>
        Directory.GetFiles(Path.Combine(project, Folder, folder)).Select(Path.GetFileName).Order().ToArray();

    [Fact]
    public void TheCSharpButtonWritesTheJsonAndAClassThatCompiles()
    {
        var project = Host.NewProject();
        Workbook(project, "item.xlsx", ("Item", ItemRows));
        string output = Export(project, CSharp);
        // The three labels must be printed one after another, in this order, as Button lines of a
        // single inspector frame.
        Assert.Contains($"Button {CSharp}\nButton {Data}\nButton {NoTest}\n", output);
        Assert.Equal("""{"Item":[{"uid":"1","uName":"剑","price":"2.5","tags":["a","b"]},{"uid":"3","uName":"枪","price":"4","tags":["c"]}]}""", Json(project, "Item"));
        // The class file is named after the sheet plus ScriptObject.
        Assert.Equal(new[] { "ItemScriptObject.cs" }, Files(project, "cs"));
        // Creating an asset of the generated type forces a compile; the host prints Compile error
        // when the generated source fails.
        output = Host.Run(project, "new", "ItemScriptObject", Folder + "data/Item.asset");
        Assert.DoesNotContain("Compile error", output);
        Assert.Contains("Created " + Folder + "data/Item.asset (ItemScriptObject)", output);
    }

    [Fact]
    public void TheDataButtonsFollowTheFileSheetAndColumnRules()
    {
        var project = Host.NewProject();
        // Column 6 has no type, so it ends the fields: after is absent from every object even
        // though it is typed int. The name n@X is exported as n. The sheet Item@b adds its row to
        // Item's list as {"n":"5"} instead of making its own file, and _notes makes no file at
        // all.
        Workbook(project, "item.xlsx", ("Item", new[]
        {
            new object[] { "", "长", "列", "文", "开", "引", "", "后" },
            new object[] { "", "long", "List<int>", "string", "bool", "DataRef", "", "int" },
            new object[] { "", "n@X", "list", "text", "ok", "ref", "note", "after" },
            new object[] { "", 7.9, null, null, null, null, "x", 1 },
            new object[] { "", -2, "1,2", "t", true, "r", "x", 1 },
        }), ("Item@b", One(5)), ("_notes", One(6)));
        // Because its name holds 技术测试, this workbook is skipped by NoTest only; its sheet shows up
        // as Test.txt after the Data runs.
        Workbook(project, "技术测试.xlsx", ("Test", One(1)));
        // An Excel lock-file name; no Temp.txt is ever written.
        Workbook(project, "~$item.xlsx", ("Temp", One(1)));
        Workbook(project, "meta.xlsx", ("Meta", One(1)));
        // A real workbook under a .meta name, so only its name can keep it out; Meta.txt never
        // appears.
        File.Move(Path.Combine(project, Folder, "xlsx/meta.xlsx"), Path.Combine(project, Folder, "xlsx/item.xlsx.meta"));
        Directory.CreateDirectory(Path.Combine(project, Folder, "txt"));
        // Old.txt is gone after the first export, so the txt folder is emptied before writing.
        File.WriteAllText(Path.Combine(project, Folder, "txt/Old.txt"), "");
        Export(project, NoTest);
        Assert.Equal(new[] { "Item.txt" }, Files(project, "txt"));
        // a second run must not append to the txt files of the first
        Host.Run(project, "inspect", Folder + "Exporter.asset", "--click", Data);
        Host.Run(project, "inspect", Folder + "Exporter.asset", "--click", Data);
        // Test.txt is here, but Temp and Meta never are.
        Assert.Equal(new[] { "Item.txt", "Test.txt" }, Files(project, "txt"));
        Assert.Equal("""{"Item":[{"n":"7","list":[],"text":"","ref":null},{"n":"-2","list":["1","2"],"text":"t","ok":true,"ref":"r"},{"n":"5"}]}""", Json(project, "Item"));
        // Neither data button creates the cs folder.
        Assert.False(Directory.Exists(Path.Combine(project, Folder, "cs")));
    }

    [Fact]
    public void ABadNumberShowsTheDialogAndLogsItAndWritesZero()
    {
        var project = Host.NewProject();
        // Data rows start at spreadsheet row 4, so the bad int in the first data row is reported
        // as row 4 and the bad float as row 5. The column is named by its row-1 description, not
        // by its field name.
        Workbook(project, "bad.xlsx", ("Item", new[]
        {
            new object[] { "", "编号", "价格" },
            new object[] { "", "int", "float" },
            new object[] { "", "uid", "price" },
            new object[] { "", "x1", 1.5 },
            new object[] { "", 2, "y" },
        }));
        string output = Export(project, Data);
        foreach (var error in new[] { "bad.xlsx文件数据异常，页签:Item,字段:编号,行:4", "bad.xlsx文件数据异常，页签:Item,字段:价格,行:5" })
        {
            // Each error is both shown as a dialog with an OK button and logged as an error, with
            // the workbook path given relative to the project.
            Assert.Contains("Dialog 数据异常: ./" + Folder + "xlsx/" + error + " [OK]", output);
            Assert.Contains("Error: ./" + Folder + "xlsx/" + error, output);
        }
        // Neither bad cell stops the export: each is written as "0", and the rest of its row is
        // kept.
        Assert.Equal("""{"Item":[{"uid":"0","price":"1.5"},{"uid":"2","price":"0"}]}""", Json(project, "Item"));
    }

    [Fact]
    public void TheCSharpButtonClearsCsSkipsNocodeAndUnderscoreSheetsAndKeepsDefines()
    {
        var project = Host.NewProject();
        // an empty sheet first; a last column without a type, as in the data, ends the fields
        Workbook(project, "item.xlsx", ("Empty", new object[0][]), ("Item", new[]
        {
            new object[] { "", "编号", "名称", "数", "率", "开", "列", "密", "注" },
            new object[] { "", "int", "string", "long", "double", "bool", "List<int>", "int", "" },
            new object[] { "", "uid", "uName", "count", "rate", "ok", "ids", "secret@DEV", "note" },
            new object[] { "", 1, "剑", 2, 0.5, true, "1,2", 3, "x" },
        }), ("_notes", One(6)));
        // A nocode_ workbook still gets its data (Skill.txt) but no class file.
        Workbook(project, "nocode_skill.xlsx", ("Skill", One(1)));
        Directory.CreateDirectory(Path.Combine(project, Folder, "cs"));
        // A stale file with content that cannot compile. The runs below compile cleanly only
        // because the CSharp button empties cs before writing.
        File.WriteAllText(Path.Combine(project, Folder, "cs/Old.cs"), "broken");
        Export(project, CSharp);
        Assert.Equal(new[] { "ItemScriptObject.cs" }, Files(project, "cs"));
        Assert.Equal(new[] { "Item.txt", "Skill.txt" }, Files(project, "txt"));
        // A startup probe that logs the public instance fields declared on GameData.Item itself.
        // uid and uName are absent from both lists, so they are not declared on that class.
        File.WriteAllText(Path.Combine(project, "Assets/Probe.cs"), "[UnityEditor.InitializeOnLoad] static class Probe { static Probe() { UnityEngine.Debug.Log(\"fields \" + string.Join(\",\", System.Linq.Enumerable.Select(typeof(GameData.Item).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly), f => f.Name))); } }");
        string plain = Host.Run(project, "new", "ItemScriptObject", Folder + "data/Item.asset");
        // The same project recompiled with DEV defined. Only then does secret@DEV add a Secret
        // field; note, whose type is empty, never becomes a field.
        string dev = Host.Run(project, "--define", "DEV", "inspect", Folder + "data/Item.asset");
        Assert.DoesNotContain("Compile error", plain + dev);
        // Field names are the column names with the first letter in upper case, so count becomes
        // Count.
        Assert.Contains("Log: fields Count,Rate,Ok,Ids\n", plain);
        Assert.Contains("Log: fields Count,Rate,Ok,Ids,Secret\n", dev);
    }
}
