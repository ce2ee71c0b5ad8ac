using System.Windows.Forms;

namespace RXEngine.Rendering
{
    /// <summary>
    /// The window a program renders into: AppCode sizes it, titles it, hands it to RXCore as
    /// render plane and input window, and runs while it is Created.
    /// </summary>
    public class RenderingWindow : Form
    {
    }
}
