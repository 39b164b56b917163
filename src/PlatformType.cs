/// <summary>
/// Two platform kinds; Table_Tactile, the first, is the default value.
/// </summary>
public enum PlatformType
{
    Table_Tactile,
    Tablette
}
