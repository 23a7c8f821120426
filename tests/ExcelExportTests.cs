using ClosedXML.Excel;
using Xunit;

public class ExcelExportTests
{
    const string Folder = "Assets/__SolriDor/GDData/GeneratedData/";

    // one workbook: sheet name → rows of cells (row 1 descriptions, row 2 types, row 3 field names, then data)
    public static void Workbook(string project, string file, params (string sheet, object[][] rows)[] sheets)
    {
        using var book = new XLWorkbook();
        foreach (var (sheet, rows) in sheets)
        {
            var ws = book.AddWorksheet(sheet);
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    ws.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
        }
        Directory.CreateDirectory(Path.Combine(project, Folder, "xlsx"));
        book.SaveAs(Path.Combine(project, Folder, "xlsx", file));
    }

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

    [Fact]
    public void TheCSharpButtonWritesTheJsonAndAClassThatCompiles()
    {
        var project = Host.NewProject();
        Workbook(project, "item.xlsx", ("Item", ItemRows));
        Host.Run(project, "new", "AutoGenerateJsonWithCSharp", Folder + "Exporter.asset");
        string output = Host.Run(project, "inspect", Folder + "Exporter.asset", "--click", "Excel生成类文件和数据文件(请在程序指导下使用)");
        Console.WriteLine(output);
        Console.WriteLine(Host.Read(project, Folder + "txt/Item.txt"));
        Console.WriteLine(Host.Read(project, Folder + "cs/ItemScriptObject.cs"));
        Console.WriteLine(Host.Run(project, "new", "ItemScriptObject", Folder + "data/Item.asset"));
        Console.WriteLine(Host.Run(project, "new", "UnityDataWrapper", Folder + "Wrapper.asset"));
        Console.WriteLine(Host.Run(project, "inspect", Folder + "Wrapper.asset"));
        Console.WriteLine(Host.Run(project, "inspect", Folder + "Wrapper.asset", "--click", "一键修复+整理"));
        Console.WriteLine(Host.Run(project, "inspect", Folder + "Wrapper.asset", "--click", "转换所有"));
        Console.WriteLine(Host.Read(project, Folder + "Wrapper.asset"));
        Console.WriteLine(Host.Read(project, Folder + "data/Item.asset"));
        File.WriteAllText(Path.Combine(project, "Assets/Init.cs"), "[UnityEditor.InitializeOnLoad] static class Init { static Init() { UnityEngine.Debug.Log(\"rows \" + ((GameData.ItemScriptObject)new GameData.Item().GetCurrentData()).Item.Length); } }");
        Console.WriteLine(Host.Run(project, "inspect", Folder + "Wrapper.asset"));
    }
}
