using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace RXEngine {
    /// <summary>
    /// for writing font on screen
    /// </summary>
    public class RXFont {
        #region Protected properties

        /// <summary>
        /// Direct3D Font
        /// </summary>
        private Microsoft.DirectX.Direct3D.Font mFont;
        /// <summary>
        /// Sprite that has position and rotation information
        /// </summary>
        private Sprite mSprite;
        /// <summary>
        /// Text to display
        /// </summary>
        private string mText;
        /// <summary>
        /// Text color
        /// </summary>
        private Color mColor;
        /// <summary>
        /// Position on display to display
        /// </summary>
        private RXVector2 mPos;
        /// <summary>
        /// Only DrawTextFormat.Center changes how Render places the text; any other value draws
        /// from mPos as the top-left corner without clipping.
        /// </summary>
        private DrawTextFormat mDrawTextFormat;
        /// <summary>
        /// RXEngine.RXFont.Fontstate that shows font state
        /// </summary>
        private Fontstate mState = Fontstate.Deactivated;
        /// <summary>
        /// time for start fadein or fadeout
        /// </summary>
        private float mStartTime;
        /// <summary>
        /// time for ending fadein or fadeout
        /// </summary>
        private float mEndTime;

        #endregion

        #region Constructor
        /// <summary>
        /// Create RXFont object.if you enter text, size, font, color, position, drawTextFormat font attribute
        /// you can create drawing font object on display
        /// </summary>
        /// <param name="text">text to write</param>
        /// <param name="size">text size</param>
        /// <param name="font">text font ex. Arial</param>
        /// <param name="color">text color</param>
        /// <param name="pos">position on display</param>
        /// <param name="drawTextFormat">Direct3D.DrawTextFormat</param>
        public RXFont(string text, int size, string font, Color color, RXVector2 pos, DrawTextFormat drawTextFormat) {
            // save information to instance
            mText = text;
            // Alpha is forced to 0 and the state starts Deactivated, so the text stays hidden
            // until FadeIn is called and Update raises the alpha.
            mColor = Color.FromArgb(0, color);
            mPos = pos;
            mDrawTextFormat = drawTextFormat;
            //그래픽 엔진이 초기화가 되어 있지 않으면
            if (RXCore.RXDevice == null) return;

            // create sprite and font with special option
            //스프라이트와 폰트를 각종 옵션을 줘서 생성함
            mSprite = new Sprite(RXCore.RXDevice);
            // Reached only when a device exists; without one, mSprite and mFont stay null.
            mFont = new Microsoft.DirectX.Direct3D.Font(RXCore.RXDevice, size, 0, FontWeight.Bold, 0, false, CharacterSet.Default, Precision.Character, FontQuality.AntiAliased, PitchAndFamily.DefaultPitch, font);
        }
        #endregion

        #region Other Functions

        /// <summary>
        /// Draw font on display
        /// </summary>
        public void Render() {
            // Nothing is drawn while Deactivated; the fade states and Activated all draw with the
            // current alpha.
            if (mState == Fontstate.Deactivated) return;
            //가운데 정렬으로 뿌려주는 것
            if (mDrawTextFormat == DrawTextFormat.Center) {
                // The measured size centers the text on mPos: at (400, 300) a 120 by 20 text gets
                // its rectangle at (340, 290).
                Rectangle centerRect = mFont.MeasureString(mSprite, mText, mDrawTextFormat, mColor);
                int x = (int)mPos.X - (centerRect.Width / 2);
                int y = (int)mPos.Y - (centerRect.Height / 2);
                mFont.DrawText(null, mText, new Rectangle(x, y, centerRect.Width, centerRect.Height), mDrawTextFormat, mColor);
            } else {
                mFont.DrawText(mSprite, mText, new Rectangle((int)mPos.X, (int)mPos.Y, 0, 0), DrawTextFormat.NoClip, mColor);
            }
        }
        /// <summary>
        /// Gradually fade to display(from black to original color)
        /// </summary>
        /// <param name="Param">time want to fade</param>
        public void FadeIn(object Param) {
            // A fade-in starts only from Deactivated. The state changes before the type check, so
            // a Param that is not a number leaves FadeIn set with the previous start and end times.
            if (mState != Fontstate.Deactivated) return;
            //Fade in상태로 만들어준다
            mState = Fontstate.FadeIn;
            //type검사
            if (!(Param is float || Param is double || Param is int)) return;
            float fTime = System.Convert.ToSingle(Param);
            mStartTime = (float)RXCore.Timer.CurrentSeconds;
            mEndTime = (float)RXCore.Timer.CurrentSeconds + fTime;
        }
        /// <summary>
        /// Gradually fade to display(from original color to black)
        /// </summary>
        /// <param name="Param">time want to fade</param>
        public void FadeOut(object Param) {
            // A fade-out starts only from Activated, that is after a fade-in has finished; calls
            // during a fade are ignored.
            if (mState != Fontstate.Activated) return;
            //Fade out상태로 만들어준다
            mState = Fontstate.FadeOut;
            //type검사
            if (!(Param is float || Param is double || Param is int)) return;
            float fTime = System.Convert.ToSingle(Param);
            mStartTime = (float)RXCore.Timer.CurrentSeconds;
            mEndTime = (float)RXCore.Timer.CurrentSeconds + fTime;
        }
        /// <summary>
        /// Update per frame.Need in case with fading and flickering.
        /// </summary>
        public void Update() {
            //Fade in상태면
            if (mState == Fontstate.FadeIn) {
                //Fade in하는 동안의 시간이 끝났으면 원래 상태로 만들어준다
                if (RXCore.Timer.CurrentSeconds > mEndTime) {
                    mColor = Color.FromArgb(255, mColor);
                    mState = Fontstate.Activated;
                } else { //계속해서 알파값을 넣어준다.
                    // Alpha is the elapsed fraction of the fade: with start 10, end 12 and the
                    // clock at 11, alpha is 127.
                    mColor = Color.FromArgb((int)((((float)RXCore.Timer.CurrentSeconds - mStartTime) / (mEndTime - mStartTime)) * 255f), mColor);
                }
            }
            //Font out상태면
            if (mState == Fontstate.FadeOut) {
                //Fade out하는 동안의 시간이 끝났으면 원래 상태로 만들어준다
                if (RXCore.Timer.CurrentSeconds > mEndTime) {
                    mColor = Color.FromArgb(0, mColor);
                    mState = Fontstate.Deactivated;
                } else { //계속해서 알파값을 빼준다.
                    // Alpha is the remaining fraction of the fade: with start 10, end 14 and the
                    // clock at 13, alpha is 63.
                    mColor = Color.FromArgb((int)(((mEndTime - (float)RXCore.Timer.CurrentSeconds) / (mEndTime - mStartTime)) * 255f), mColor);
                }
            }
        }

        /// <summary>
        /// Release memory used by RXFont object
        /// </summary>
        public void Dispose() {
            //폰트랑 스프라이트의 메모리를 해제한다
            // Both stay null when the font was made before the device.
            if (mFont != null) mFont.Dispose();
            if (mSprite != null) mSprite.Dispose();
        }
        #endregion

        #region Properties
        public string Text {
            get { return mText; }
            set { mText = value; }
        }
        public Color Color {
            get { return mColor; }
            // The setter keeps the current alpha, so a color set while Activated stays visible.
            set { mColor = Color.FromArgb(mColor.A, value); }
        }
        public RXVector2 Position {
            get { return mPos; }
            set { mPos = value; }
        }
        public DrawTextFormat DrawTextFormat {
            get { return mDrawTextFormat; }
            set { mDrawTextFormat = value; }
        }
        #endregion

        //현재 폰트의 상태
        private enum Fontstate {
            /// <summary>
            /// States run Deactivated, FadeIn, Activated, FadeOut and back to Deactivated.
            /// </summary>
            FadeIn, FadeOut, Deactivated, Activated
        }
    }
}
