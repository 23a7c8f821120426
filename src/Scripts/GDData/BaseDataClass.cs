/*
 * Table data comes in two levels. A BaseDataClass asset holds rows deriving from
 * BaseDataStorageClass. ParseJson rebuilds it from JSON in a fixed order: Clear, then
 * JsonConvert.PopulateObject, then GenerateData. BaseDataClassPatch carries row edits and new rows
 * as JSON strings for subclasses to apply in PathchData.
 */
using System;
using System.Collections.Generic;
using GamePlugins.InspectorEnhance;
using Newtonsoft.Json;
using SolriDor.GameFrameworks;

/// <summary>
/// 表格数据容器的基类, 子类由ExcelHelper生成
/// </summary>
public abstract class BaseDataClass : SerializedScriptableObject
{
    /// <summary>
    /// Calls the EditorHelper.loadGameDataFromDisk delegate with "Default". It throws if the
    /// delegate is unset, and gives null if the result is not a T.
    /// </summary>
    public static T GetGameData<T>() where T : BaseDataClass
    {
        return EditorHelper.loadGameDataFromDisk(typeof(T), "Default") as T;
    }

    public static JsonSerializerSettings GetJsonSerializerSettings()
    {
        return new JsonSerializerSettings();
    }

    /// <summary>
    /// 清空, 用json填充, 再建立uid和名称索引
    /// </summary>
    public void ParseJson(string json)
    {
        // PopulateObject adds to collections that already exist, so clearing first keeps old rows
        // from being doubled.
        Clear();
        JsonConvert.PopulateObject(json, this, GetJsonSerializerSettings());
        GenerateData();
    }

    public virtual void OnPostAllDataGenerated()
    {
    }

    protected abstract void Clear();
    protected abstract void GenerateData();
    public abstract T GetData<T>(string name) where T : class;
    public abstract Type GetDataType();
    public abstract void PathchData(BaseDataClassPatch baseDataClassPatch);
    public abstract void AddData(BaseDataStorageClass newData);
    public abstract void RemoveData(BaseDataStorageClass newData);
}

/// <summary>
/// 表格一行数据的基类
/// </summary>
public abstract class BaseDataStorageClass
{
    [JsonProperty("uid")]
    public int Uid;
    [JsonProperty("uName")]
    public string UName;

    public void Patch(string json)
    {
        JsonConvert.PopulateObject(json, this, BaseDataClass.GetJsonSerializerSettings());
    }

    public abstract BaseDataClass GetCurrentData();
}

/// <summary>
/// 表格补丁: 修改已有行(key为uid或名称)和新增行
/// </summary>
public class BaseDataClassPatch
{
    public List<SingleDataPatcher> patchData = new List<SingleDataPatcher>();
    public List<string> newData = new List<string>();

    public class SingleDataPatcher
    {
        public string key;
        public string json;
    }
}
