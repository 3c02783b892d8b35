using System;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace WhisperUI;

/// <summary>
/// 定义该插件属于哪个分类
/// </summary>
public class SoftDeckCategoryAttribute : Attribute
{
    public string Category { get; set; }

    public SoftDeckCategoryAttribute(string name)
    {
        Category = name;
    }
}

public class SoftDeckPluginItem
{
    public string Name { get; set; }

    public string Catagory { get; set; }

    public string EditorControl { get; set; }
}

public class SoftDeckLocation
{
    public int RowIndex { get; set; }
    public int ColumnIndex { get; set; }
    public int RowsCount { get; set; }
    public int ColumnsCount { get; set; }
    public int PageIndex { get; set; }

    public override string ToString()
    {
        return $"{PageIndex}_{RowIndex}_{ColumnIndex}";
    }
}

public class SoftDeckPluginItemHandler
{
    public Action<string> SetupTextCallback { get; set; }
    public Microsoft.UI.Xaml.Controls.Control Controller { get; set; }
    public SoftDeckLocation Location { get; set; }
}
