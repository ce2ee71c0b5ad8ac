/*
 * Checks that key and mouse events raised on a window reach the engine's input only after a core
 * update. A nested Form subclass calls the form's protected event raisers directly, and the engine
 * is started bound to that window. The test then alternates raising events, calling Update and
 * querying RXInput for held keys, fresh presses, mouse movement since the previous update and game
 * pad buttons.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;
using RXEngine;
using Xunit;

public class InputTests
{
    /// <summary>
    /// A window whose key and mouse events the test raises, as the user's would be.
    /// </summary>
    private class Window : Form
    {
        /// <summary>
        /// Raises a key-down or key-up event through the form's protected handlers, so subscribers
        /// see it as window input without a real keyboard.
        /// </summary>
        public void Key(Keys key, bool down)
        {
            if (down)
                OnKeyDown(new KeyEventArgs(key));
            else
                OnKeyUp(new KeyEventArgs(key));
        }

        public void Mouse(int wheel)
        {
            // The coordinates here are all zero. The asserted X and Y movement matches the change
            // in Cursor.Position instead, and the wheel delta comes from the second event.
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
            OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, wheel));
        }
    }

    [Fact]
    public void KeysAndMouseReachTheEngineOnItsUpdate()
    {
        Window window = new Window();
        // Set before the engine starts, so later movement is measured from (100, 100).
        Cursor.Position = new Point(100, 100);
        RXCore core = EngineProbe.StartWith(window);
        RXInput input = RXCore.Input;

        window.Key(Keys.W, true);
        // A raised key is not visible until the next update.
        Assert.False(input.KeyPressed(Key.W));
        core.Update();
        Assert.True(input.KeyPressed(Key.W));
        Assert.True(input.KeyGotPressed(Key.W));
        Assert.False(input.KeyPressed(Key.S));
        core.Update();
        Assert.True(input.KeyPressed(Key.W));
        // KeyGotPressed holds only for the update in which the key went down. On the second update
        // with W still held it is false.
        Assert.False(input.KeyGotPressed(Key.W));
        window.Key(Keys.W, false);
        core.Update();
        Assert.False(input.KeyPressed(Key.W));
        Assert.False(input.KeyGotPressed(Key.W));

        // Mouse values are the movement since the last update.
        Cursor.Position = new Point(130, 90);
        window.Mouse(120);
        core.Update();
        // Moving from (100, 100) to (130, 90) gives (30, -10), and the wheel delta 120 becomes the
        // Z component.
        Assert.Equal(new RXVector3(30, -10, 120), input.MouseMovement());
        core.Update();
        // With no new events, the next update reports zero movement.
        Assert.Equal(new RXVector3(0, 0, 0), input.MouseMovement());

        // No game pad is attached.
        Assert.False(input.GamePadButtonPressed(RXGamePadButton.A, 0));
        Assert.False(input.GamePadButtonGotPressed(RXGamePadButton.Up, 0));
    }
}
