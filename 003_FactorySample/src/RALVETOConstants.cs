/// <summary>
/// The ConfigManager keys: XMLConfig* are read from config.xml, Appli* are the application's runtime values.
/// </summary>
public static class RALVETOConstants
{
    /// <summary>
    /// Each value equals its constant's name, so the key stored in the parameter dictionary reads
    /// the same as the identifier used in code.
    /// </summary>
    public const string AppliLanguageCode = "AppliLanguageCode";
    public const string AppliUserLanguageCode = "AppliUserLanguageCode";
    public const string AppliKeypadValue = "AppliKeypadValue";
    public const string AppliSpaceName = "AppliSpaceName";

    /// <summary>
    /// ConfigManager.Read stores each element under its local name, so a config.xml element must be
    /// named exactly like one of these values for the lookup to find it.
    /// </summary>
    public const string XMLConfigImagesPathname = "XMLConfigImagesPathname";
    public const string XMLConfigMainBackgroundImageFilename = "XMLConfigMainBackgroundImageFilename";
    public const string XMLConfigFSLLanguageCode = "XMLConfigFSLLanguageCode";
    public const string XMLConfigWebPathname = "XMLConfigWebPathname";
    public const string XMLConfigChildrenRoutesLocalWebPages = "XMLConfigChildrenRoutesLocalWebPages";
    public const string XMLConfigCreditsTexts = "XMLConfigCreditsTexts";
    public const string XMLConfigTipsMaxDisplayCount = "XMLConfigTipsMaxDisplayCount";
}
