/*
 * Editor tool that turns each .xlsx workbook in a folder beside this asset into generated text
 * data and, on request, C# class files. Each button calls AutoGenerateJson with different flags.
 * AutoGenerateJson first clears old .txt output and, when classes are wanted, old .cs output. It
 * then sends each eligible workbook, in sorted order, to Convert, which uses ExcelHelper. It sets
 * the static xlsPath and IgnErrorMessageBox fields on each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GamePlugins.InspectorEnhance;
using UnityEditor;
using UnityEngine;

public class AutoGenerateJsonWithCSharp : SerializedScriptableObject
{
    /// <summary>
    /// excel文件根目录
    /// </summary>
    public static string xlsPath = "./Assets/_XXProject/GD/GeneratedData/xlsx";

    //是否把所有错误忽略
    public static bool IgnErrorMessageBox = false;

    [Button("Excel生成类文件和数据文件(请在程序指导下使用)")]
    public void AutoGenerateWithCSharp()
    {
        this.AutoGenerateJson(true);
    }

    [Button("Excel生成数据文件", 40)]
    [GUIColor(0, 1, 0, 1)]
    public void AutoGenerate()
    {
        this.AutoGenerateJson(false);
    }

    /// <summary>
    /// Passes false for withTest, so workbooks whose file name contains 技术测试 are skipped.
    /// </summary>
    [Button("Excel生成数据文件并忽略名称带有【技术测试】", 25)]
    [GUIColor(1, 1, 0, 1)]
    [PropertySpace(10f)]
    public void AutoGenerateWithNoTest()
    {
        this.AutoGenerateJson(false, false);
    }

    /// <summary>
    /// 自动生成Json:快速将对应路径下的xlsx文件转换成json
    /// </summary>
    public void AutoGenerateJson(bool withCSharp, bool withTest = true)
    {
        // Resets the flag at the start of each run, so an earlier run's setting does not carry
        // over.
        IgnErrorMessageBox = false;

        // The xlsx folder sits beside this asset: for an asset named Gen at Assets/X/Gen.asset,
        // xlsPath becomes ./Assets/X/xlsx.
        xlsPath = "./" + AssetDatabase.GetAssetPath(this).Replace(name + ".asset", "xlsx");
        //清除已经生成的文件 txt
        string txtpath = Path.GetFullPath(xlsPath + "/../txt");

        txtpath = Path.GetFullPath(txtpath);
        if (!Directory.Exists(txtpath))
        {
            Directory.CreateDirectory(txtpath);
        }
        else
        {
            //清除已经生成的文件 txt
            string[] fileSystemEnties = Directory.GetFileSystemEntries(txtpath);
            // Only top-level files ending in .txt are deleted; subfolders and other files stay.
            foreach (string sysEntry in fileSystemEnties)
            {
                if (File.Exists(sysEntry))
                {
                    if (sysEntry.EndsWith(".txt"))
                        File.Delete(sysEntry);
                }
            }
        }
        // The cs folder is cleared only when classes will be regenerated, so a data-only run keeps
        // the existing classes.
        if (withCSharp)
        {
            //清除已经生成的文件 cs
            string csPath = Path.GetFullPath(xlsPath + "/../cs");
            if (!Directory.Exists(csPath))
            {
                Directory.CreateDirectory(csPath);
            }
            else
            {
                //清除已经生成的文件 cs
                string[] fileSystemEnties = Directory.GetFileSystemEntries(csPath);
                foreach (string sysEntry in fileSystemEnties)
                {
                    if (File.Exists(sysEntry))
                    {
                        if (sysEntry.EndsWith(".cs"))
                            File.Delete(sysEntry);
                    }
                }
            }
        }


        //查询路径下的文件
        string[] files = Directory.GetFiles(xlsPath);


        List<string> list = new List<string>(files);
        // Directory.GetFiles gives no fixed order, so sorting keeps the conversion order the same
        // between runs.
        list.Sort();

        files = list.ToArray();

        for (int i = 0; i < files.Length; i++)
        {
            string file = files[i];

            // 跳过临时文件和meta文件
            if (file.Contains("~$") || file.Contains(".meta")
            || !file.Contains(".xlsx"))
            {
                continue;
            }
            if (withTest == false && file.Contains("技术测试"))
            {
                continue;
            }


            if (Path.ChangeExtension(file, ".txt") != null)
            {
                // File.Delete does nothing when the file is absent, so this is fine for workbooks
                // with no .txt beside them.
                File.Delete(Path.ChangeExtension(file, ".txt"));//临时删除文件
            }
            Convert(file, withCSharp);
        }
        // Makes Unity import the newly written and deleted files.
        AssetDatabase.Refresh();
    }


    public static void AutoGenerateCSharp()
    {
    }

    /// <summary>
    /// 使用excel解析库完成转换
    /// </summary>
    /// <param name="excelPath"></param>
    static void Convert(string excelPath, bool withCSharp)
    {
        ExcelHelper excelHelper = new ExcelHelper(excelPath);
        System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
        //Json
        excelHelper.ConvertToJson(excelPath, encoding);

        //是是否需要转换出CS类文件
        if (withCSharp && !excelPath.ToLower().Contains("nocode"))
        {
            excelHelper.ConvertExcelToCSharpClass(excelPath, encoding);
        }
    }

    static void CovertToCSharpClass(string excelPath)
    {
        ExcelHelper excelHelper = new ExcelHelper(excelPath);
        System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("utf-8");
        //创建对应类的Class文件
        excelHelper.ConvertExcelToCSharpClass(excelPath, encoding);
    }
}
