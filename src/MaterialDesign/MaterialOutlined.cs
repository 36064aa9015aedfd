namespace QUAVERIX.MaterialDesign;

/// <summary>Glyphs of the MaterialOutlined icon font.</summary>
public static class MaterialOutlined
{
    public const string add = "\ue145";
    public const string sync = "\ue627";
}
