using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using ExcelDataReader;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

/// <summary>
/// excel读取工具.
/// 说明:ExcelDataReader由第三方开源提供,详情可查看:https://github.com/ExcelDataReader/ExcelDataReader
/// </summary>
public class ExcelHelper
{
    /// <summary>
    /// Static so error messages in ExcelTabelToDataList can name the workbook; it holds the file of
    /// the most recently constructed helper.
    /// </summary>
    public static string cachedFileName;
    /// <summary>
    /// 表格的原始数据集
    /// </summary>
    public DataSet mResultSet { get; private set; }

    public string sheetName = string.Empty;

    /// <summary>
    /// 初始化excel读取工具,根据文件和生成规则.
    /// </summary>
    /// <param name="excelFile">Excel file.</param>
    public ExcelHelper(string excelFile)
    {
        cachedFileName = excelFile;
        FileStream stream;
        bool isCopyAndDelete = false;
        // FileShare.ReadWrite lets the workbook be read while another program holds it open for
        // writing.
        try
        {
            //实例化读取excel的文件流
            stream = File.Open(excelFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
        catch
        {

            Debug.Log(excelFile + "文件死活打不开，看劳资强制复制个");
            // If opening still fails, a copy with a trailing "1" (Book.xlsx1) is read instead and
            // deleted once the data is loaded.
            FileInfo file = new FileInfo(excelFile);
            file.CopyTo(excelFile + "1", true);
            stream = File.Open(excelFile + "1", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            isCopyAndDelete = true;
        }
        //读取excel
        IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream, null);
        //转为dataset
        mResultSet = excelReader.AsDataSet();
        stream.Close();
        if (isCopyAndDelete)
        {
            File.Delete(excelFile + "1");
        }
    }

    /// <summary>
    /// 文件转换为成json:
    /// 1.读取数据,每一行为一个type对象.
    /// 2.将每一列的数据作为值插入对象.
    /// 3.以字段名为key,列数据为值插入到type对象中.
    /// </summary>
    public void ConvertToJson(string JsonPath, Encoding encoding, string pathToExport = @"/../txt")
    {
        if (mResultSet.Tables.Count < 1) return;
        //读取表格名称集合
        foreach (DataTable mSheet in mResultSet.Tables)
        {
            //插入表格名称
            sheetName = mSheet.TableName;

            // Sheets whose names start with "_" are never exported.
            if (sheetName.StartsWith("_"))
            {
                continue;
            }
            if (sheetName.Contains("@"))
            {
                // Text after "@" is dropped, so sheets "Item" and "Item@2" both write to Item.txt
                // and their rows are merged.
                sheetName = sheetName.Split('@')[0];
            }

            Debug.LogWarning(mSheet.TableName);
            if (mSheet.Rows.Count < 1) continue;

            //插入数据列表
            List<Dictionary<string, object>> sheetData = new List<Dictionary<string, object>>();
            //创建目标路径
            string newJsonPath = Path.GetDirectoryName(JsonPath) + pathToExport;
            string TxtPath = newJsonPath + "/" + sheetName + ".txt";

            string startStr = "{ \"" + sheetName + "\":";
            bool exist = File.Exists(TxtPath);
            // A txt already written earlier in this run under the same sheet name is read back,
            // and its rows are kept ahead of the new ones. The wrapper prefix and final "}" are
            // stripped to leave the bare array; a file without that exact prefix contributes no
            // rows.
            if (exist)
            {
                using (FileStream fileStream = new FileStream(TxtPath, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    TextReader sr = new StreamReader(fileStream, encoding);
                    string text = sr.ReadToEnd();

                    if (text.StartsWith(startStr))
                    {
                        text = text.Remove(0, startStr.Length);
                        text = text.Remove(text.Length - 1, 1);
                        JsonConvert.PopulateObject(text, sheetData);
                    }
                }
            }

            sheetData.AddRange(ExcelTabelToDataList(mSheet));

            // The output shape is { "Item":[ ...rows... ]}. The top-level key is the sheet name,
            // matching the JsonProperty on the generated container array.
            string str = JsonConvert.SerializeObject(sheetData, Formatting.Indented);
            //装换完毕

            //开文件流写入指定文件,编码为utf-8,不覆盖原有内容
            Console.WriteLine(newJsonPath + "/" + sheetName + ".txt");

            //预留20次机会,防止被eb等工具占用引起崩溃
            int i = 0;

            // Up to 20 attempts 50 ms apart, about one second in all, before the last exception is
            // rethrown.
            while (true)
            {
                try
                {
                    using (FileStream fileStream1 = new FileStream(TxtPath, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        string wstr = startStr + str + "}";
                        TextWriter sw = new StreamWriter(fileStream1, encoding);
                        sw.Write(wstr);
                        sw.Close();
                    }

                    break;
                }
                catch (Exception e)
                {
                    i++;
                    if (i < 20)
                    {
                        Thread.Sleep(50);
                        continue;
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
        }
    }

    /// <summary>
    /// table 数据转Dictionary<string , object>
    /// </summary>
    public List<Dictionary<string, object>> ExcelTabelToDataList(DataTable mSheet)
    {
        List<Dictionary<string, object>> sheetData = new List<Dictionary<string, object>>();

        //第一个sheet字字段行
        if (mSheet.TableName.StartsWith("_"))
        {
            return sheetData;
        }

        //Excel数据表可用row数量
        if (mSheet.Rows.Count < 1)
        {
            return sheetData;
        }
        int row = 0;
        int col = 0;
        string type = "";
        string name = "";
        try
        {
            //从第4行开始读取 遇到end结束
            int rowNum = mSheet.Rows.Count;
            //实际列数
            int columnNum = mSheet.Columns.Count;
            // Sheet layout: row 0 is the description, row 1 the type, row 2 the field name, and
            // data starts at row 3. Column 0 only controls rows: "end" in any case stops reading,
            // and "skip" drops the row. Column 0 itself is never exported.
            for (row = 3; row < rowNum; row++)
            {
                //以end行为结束，忽略第一个行以后的所有
                if (mSheet.Rows[row][0].ToString().ToLower() == "end")
                {
                    break;
                }
                else if (mSheet.Rows[row][0].ToString().ToLower() == "skip")
                {
                    continue;
                }
                //读取每列
                Dictionary<string, object> result = new Dictionary<string, object>();
                for (col = 1; col < columnNum; col++)
                {
                    // The first column with an empty type ends the field list. columnNum is
                    // lowered here, so every later row stops at the same column.
                    type = mSheet.Rows[1][col].ToString().Trim();
                    if (string.IsNullOrEmpty(type))
                    {
                        columnNum = col;
                        break;
                    }
                    bool tryFlag = true;
                    //以第三行的数据作为key 不允许为空
                    name = mSheet.Rows[2][col].ToString().Trim();
                    if (name.Contains("@"))
                    {
                        // For "name@SYMBOL" only the name is used as the JSON key.
                        name = name.Split('@')[0];
                    }
                    //全部解析为数组
                    if (type.Contains("[]") || type.StartsWith("List"))
                    {
                        // Array and List columns are split on commas into strings. An empty cell
                        // gives an empty array, and elements are neither trimmed nor converted.
                        string str = mSheet.Rows[row][col].ToString();
                        string[] values = new string[0];
                        if (!string.IsNullOrEmpty(str))
                        {
                            values = str.Split(',');
                        }
                        result[name] = values;
                    }
                    else if (type.ToLower() == "int" || type.ToLower() == "long")
                    {
                        // Integers keep only the part before ".", e.g. "12.7" gives "12"
                        // (truncation, not rounding). The value is stored as text, and an
                        // unparsable or empty cell gives "0" and raises the error dialog.
                        long intValue = 0;
                        string tempCell = "";
                        if (mSheet.Rows[row][col].ToString().Contains("."))
                        {
                            var tempSplit = mSheet.Rows[row][col].ToString();
                            var tempSplit2 = tempSplit.Split('.');
                            tempCell = tempSplit2[0];
                        }
                        else
                        {
                            tempCell = mSheet.Rows[row][col].ToString();
                        }
                        tryFlag = tryFlag && long.TryParse(tempCell, out intValue);
                        result[name] = intValue.ToString();
                    }
                    else if (type.ToLower() == "float" || type.ToLower() == "decimal" || type.ToLower() == "double" || type.ToLower() == "short")
                    {
                        // short shares this path. Values are parsed as decimal and written as
                        // text, with the same "0" fallback and error dialog.
                        decimal floatValue = 0.00m;
                        string tempCell = mSheet.Rows[row][col].ToString();
                        tryFlag = tryFlag && decimal.TryParse(tempCell, out floatValue);
                        result[name] = floatValue.ToString();
                    }
                    else if (type.ToLower().Contains("string"))
                    {
                        // An empty cell becomes "", never a missing key.
                        string tempCell = mSheet.Rows[row][col].ToString();
                        if (!string.IsNullOrEmpty(tempCell))
                            result[name] = tempCell;
                        else
                            result[name] = mSheet.Rows[row][col];

                        if (string.IsNullOrEmpty(result[name].ToString()))
                        {
                            result[name] = "";
                        }
                    }
                    else
                    {
                        // Other types omit the key for an empty cell, so deserializing keeps the
                        // field's default. DataRef columns always get the raw cell value.
                        if (!string.IsNullOrEmpty(mSheet.Rows[row][col].ToString()) || type.Contains("DataRef"))
                            result[name] = mSheet.Rows[row][col];
                    }

                    // "OK" keeps reporting; "全部OK" returns false and suppresses further dialogs
                    // for the rest of the run. The row in the message is 1-based, as Excel shows
                    // it, and the field shown is its description.
                    if (tryFlag == false && AutoGenerateJsonWithCSharp.IgnErrorMessageBox == false)
                    {
                        var ErrMessage = string.Format("{0}文件数据异常，页签:{1},字段:{2},行:{3}", ExcelHelper.cachedFileName, mSheet.TableName, mSheet.Rows[0][col].ToString(), (row + 1).ToString());
                        bool OKmsg = EditorUtility.DisplayDialog("数据异常", ErrMessage, "OK", "全部OK");
                        AutoGenerateJsonWithCSharp.IgnErrorMessageBox = !OKmsg;
                        Debug.LogError(ErrMessage);
                    }
                }
                sheetData.Add(result);
            }
        }
        catch (Exception EX)
        {
            // row and col live outside the try so the report points at the cell that threw. The
            // exception is always rethrown after reporting.
            if (AutoGenerateJsonWithCSharp.IgnErrorMessageBox == false)
            {
                var ErrMessage = string.Format("{0}文件数据异常，页签:{1},字段:{2},行:{3}", ExcelHelper.cachedFileName, mSheet.TableName, mSheet.Rows[0][col].ToString(), (row + 1).ToString());
                bool OKmsg = EditorUtility.DisplayDialog("数据异常", ErrMessage, "OK", "全部OK");
                AutoGenerateJsonWithCSharp.IgnErrorMessageBox = !OKmsg;
                Debug.LogError(ErrMessage);
            }
            throw EX;
        }

        return sheetData;
    }

    /// <summary>
    /// Excel转换为C#类 1.以默认json类的格式快速创建对应的容器类和存储数据的类
    /// </summary>
    public void ConvertExcelToCSharpClass(string JsonPath, Encoding encoding)
    {
        if (mResultSet.Tables.Count < 1) return;

        for (int i = 0; i < mResultSet.Tables.Count; i++)
        {

            DataTable mSheet = mResultSet.Tables[i];
            //插入表格名称
            sheetName = mSheet.TableName;


            if (sheetName.StartsWith("_"))
            {
                continue;
            }
            if (sheetName.Contains("@"))
            {
                sheetName = sheetName.Split('@')[0];
            }
            //读取数据
            if (mSheet.Rows.Count < 1) continue;

            //实际列数
            int columnNum = mSheet.Columns.Count;
            //Excel数据类.cs文件内容缓存
            StringBuilder csharpClass = new StringBuilder();

            StringBuilder filedClass = new StringBuilder();
            //固定的文件头
            csharpClass.AppendLine("using System;");
            csharpClass.AppendLine("using System.Collections.Generic;");
            csharpClass.AppendLine("using Newtonsoft.Json;");
            csharpClass.AppendLine("using GamePlugins.InspectorEnhance;");
            csharpClass.AppendLine();
            csharpClass.AppendLine("namespace GameData");
            csharpClass.AppendLine("{");

            string pubstr = "public ";
            // Both generated classes are partial, so more members can be added in other files.
            string classstr = "partial class ";
            string splitstr = ";";

            filedClass.Append(pubstr);
            filedClass.Append(classstr);
            // The row class is named after the sheet with its first letter upper-cased ("item"
            // gives Item) and derives from BaseDataStorageClass.
            filedClass.Append(ChangeFirstLetterToUpper(sheetName));
            filedClass.AppendLine(": BaseDataStorageClass");
            filedClass.AppendLine("{");

            for (int col = 1; col < columnNum; col++)
            {
                //以第一行描述作为字段注释
                string fileddesc = mSheet.Rows[0][col].ToString().Trim();
                string filedtype = mSheet.Rows[1][col].ToString().Trim();
                string filedname = mSheet.Rows[2][col].ToString().Trim();//不能为空
                string macro_option = "";

                // A field "name@SYMBOL" is emitted inside #if SYMBOL ... #endif, so it exists only
                // when that define is set.
                if (filedname.Contains("@"))
                {
                    //@后去变成定义
                    macro_option = "#if " + filedname.Split('@')[1];
                    filedname = filedname.Split('@')[0];
                }
                //与数据一样,遇到类型为空的列结束
                if (string.IsNullOrEmpty(filedtype))
                {
                    break;
                }
                // uid and uName get no field here, yet the generated lookup code reads Uid and
                // UName from every item.
                if (filedname == "uid" || filedname == "uName")
                {
                    continue;

                }
                if (string.IsNullOrEmpty(filedname))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(macro_option))
                {
                    filedClass.AppendLine(macro_option);
                }
                filedClass.AppendLine("/// <summary>");
                filedClass.AppendLine("/// " + fileddesc);
                filedClass.AppendLine("/// </summary>");

                filedClass.AppendLine(string.Format("[LabelText(\"{0}\")]", fileddesc));

                // JsonProperty keeps the sheet's spelling, which is the key ConvertToJson writes,
                // while the field name is capitalized. The type cell is copied verbatim, so it
                // must be a valid C# type visible in namespace GameData.
                filedClass.Append("[JsonProperty(\"");
                filedClass.Append(filedname);
                filedClass.AppendLine("\")]");
                //public
                filedClass.Append(pubstr);
                // string
                filedClass.Append(filedtype);
                // 作为字段名
                filedClass.Append(" ");
                filedClass.Append(ChangeFirstLetterToUpper(filedname));
                // ;
                filedClass.AppendLine(splitstr);
                if (!string.IsNullOrEmpty(macro_option))
                {
                    filedClass.AppendLine("#endif");
                }
                filedClass.AppendLine();
            }


            filedClass.AppendLine("public override BaseDataClass GetCurrentData(){");
            filedClass.AppendLine("\treturn BaseDataClass.GetGameData<_container>();}".Replace("_container", ChangeFirstLetterToUpper(sheetName) + "ScriptObject"));
            filedClass.AppendLine("}");

            //定义数据对象包裹类名
            //输出容器类
            filedClass.Append(pubstr);
            filedClass.Append(classstr);
            // The container is <Sheet>ScriptObject, the name GetGameData strips back to locate its
            // asset, and also the .cs file name.
            var container = ChangeFirstLetterToUpper(sheetName) + "ScriptObject";
            filedClass.Append(container);
            filedClass.AppendLine(" : BaseDataClass");
            filedClass.AppendLine("{");

            filedClass.AppendLine("/// <summary>");
            filedClass.AppendLine("///" + ChangeFirstLetterToUpper(sheetName) + "类集合");
            filedClass.AppendLine("/// </summary>");

            filedClass.Append("[JsonProperty(\"");
            // The array field has the same name as the row class. Its JSON key is the sheet name,
            // the key that wraps the txt data.
            filedClass.Append(sheetName);
            filedClass.AppendLine("\")]");
            filedClass.Append(pubstr);
            filedClass.Append(ChangeFirstLetterToUpper(sheetName));
            //数组
            filedClass.Append("[] ");
            filedClass.Append(ChangeFirstLetterToUpper(sheetName));
            filedClass.AppendLine(splitstr);

            filedClass.AppendLine("public Dictionary<int, _type> data = new Dictionary<int, _type>();"
                              .Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("public Dictionary<string, _type> nameDict = new Dictionary<string, _type>();"
                              .Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine(("protected override void Clear() { _type = new _type[0];  " +
                              "data = new Dictionary<int, _type>(); " +
                              "nameDict = new Dictionary<string, _type>();}")
                              .Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            // A later item with the same Uid or UName replaces the earlier one in the matching
            // dictionary.
            filedClass.AppendLine(("protected override void GenerateData() { data = new Dictionary<int, _type>();" +
                        "foreach (_type item in _type) { data[item.Uid] = item; nameDict[item.UName] = item; } }")
                              .Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("public _type GetData(int id){".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\t_type rtn = null;".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\tdata.TryGetValue(id, out rtn);".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\treturn rtn;}".Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("public _type GetData(string name){".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\t_type rtn = null;".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\tnameDict.TryGetValue(name, out rtn);".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\treturn rtn;}".Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("public override T GetData<T>(string name){");
            filedClass.AppendLine("return TryGetData (name) as T;}");

            filedClass.AppendLine("public _type TryGetData(string idOrName){".Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("\tint id = -1;");
            // A string that parses as int is always looked up as an id, so a name made only of
            // digits is never found by name.
            filedClass.AppendLine("\tif (int.TryParse (idOrName, out id))");
            filedClass.AppendLine("\t\treturn GetData(id);");
            filedClass.AppendLine("\treturn GetData(idOrName);}");

            filedClass.AppendLine("public override Type GetDataType(){");
            filedClass.AppendLine("\treturn typeof(_type);}".Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("public override void PathchData(BaseDataClassPatch baseDataClassPatch) { ");
            // Patches change matching entries in place, and unknown keys are ignored. New entries
            // go into both dictionaries and are appended to the array.
            filedClass.AppendLine("\tif (baseDataClassPatch.patchData != null && baseDataClassPatch.patchData.Count > 0)");
            filedClass.AppendLine("\tforeach (BaseDataClassPatch.SingleDataPatcher patch in baseDataClassPatch.patchData){");
            filedClass.AppendLine("\t\t_type oneData = TryGetData(patch.key);".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\t\tif (oneData != null){");
            filedClass.AppendLine("\t\t\toneData.Patch(patch.json);");
            filedClass.AppendLine("\t\t\tnameDict[oneData.UName] = oneData; }}");

            filedClass.AppendLine("\tif (baseDataClassPatch.newData != null && baseDataClassPatch.newData.Count > 0){");
            filedClass.AppendLine("\t\tList<_type> newDatas = new List<_type>(_type);".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\t\tforeach (string json in baseDataClassPatch.newData){");
            filedClass.AppendLine("\t\t\t_type newData = new _type();".Replace("_type", ChangeFirstLetterToUpper(sheetName)));
            filedClass.AppendLine("\t\t\tNewtonsoft.Json.JsonConvert.PopulateObject(json, newData, GetJsonSerializerSettings());");
            filedClass.AppendLine("\t\t\tdata[newData.Uid] = newData;");
            filedClass.AppendLine("\t\t\tnameDict[newData.UName] = newData;");
            filedClass.AppendLine("\t\t\tnewDatas.Add(newData);}");
            filedClass.AppendLine("\t\t_type = newDatas.ToArray();}}".Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("public override void AddData(BaseDataStorageClass newData){");
            filedClass.AppendLine("\tdata[newData.Uid] = newData as _type; nameDict[newData.UName] = newData as _type;}"
                              .Replace("_type", ChangeFirstLetterToUpper(sheetName)));

            filedClass.AppendLine("public override void RemoveData(BaseDataStorageClass newData){");
            filedClass.AppendLine("\tdata.Remove(newData.Uid); nameDict.Remove(newData.UName);}");

            filedClass.AppendLine("}");


            //创建文件流写入类
            string newCSharpPath = Path.GetDirectoryName(JsonPath) + "/../cs";

            Console.WriteLine(newCSharpPath + "/" + sheetName + ".cs");

            csharpClass.AppendLine(filedClass.ToString());
            csharpClass.AppendLine("}");//write namespace }

            // FileMode.Create truncates, so sheets sharing a base name leave only the class of the
            // last one processed.
            using (FileStream fileStream = new FileStream(newCSharpPath + "/" + container + ".cs", FileMode.Create, FileAccess.Write))
            {
                TextWriter sw = new StreamWriter(fileStream, encoding);
                sw.Write(csharpClass.ToString());
                sw.Close();
            }
        }
    }

    /// <summary>
    /// 将string首字母转换为大写.
    /// </summary>
    /// <returns>The first letter to upper.</returns>
    /// <param name="strChange">String change.</param>
    public static string ChangeFirstLetterToUpper(string strChange)
    {
        try
        {
            // Null and empty strings come back unchanged through the catch.
            string tempHeadChar = strChange.Substring(0, 1);
            string tempTrailChar = strChange.Substring(1, strChange.Length - 1);

            return tempHeadChar.ToUpper() + tempTrailChar;
        }
        catch
        {
            return strChange;
        }
    }
}
