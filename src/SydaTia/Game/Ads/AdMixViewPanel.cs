using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// Base of the panels that show ads; also the root of placeholder panels.
    /// </summary>
    public class AdMixViewPanel : AbstractAnimPanel
    {
    }
}
