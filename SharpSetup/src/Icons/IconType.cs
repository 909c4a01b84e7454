namespace SharpSetup.Icons
{
    /// <summary>
    /// Marks the namespace under which this assembly embeds its toolbox bitmaps.
    /// </summary>
    public class IconType
    {
    }
}
