/*
 * Works out a starting WPF window size in device-independent units between a minimum and a maximum
 * size, per axis by mode and factor. It applies the same optional aspect trimming as FormSize, but
 * in double precision, so nothing is truncated. InitFile.WindowLoad calls GetWinSize with the
 * window's MinWidth and MinHeight and the owner or screen size when no size is stored.
 */
using System.Windows;


namespace Library {
    public class WindowSize {
        private WindowSizeMode XMode;      // WindowSizeMode.Min
        private double         XFactor;    // 1.0
        private WindowSizeMode YMode;      // WindowSizeMode.Min
        private double         YFactor;    // 1.0
        /// <summary>
        /// Zero turns the aspect trimming off.
        /// </summary>
        private double         Ratio;      // 0.0

        public WindowSize() {
            XMode   = WindowSizeMode.Min;
            XFactor = 1.0;
            YMode   = WindowSizeMode.Min;
            YFactor = 1.0;
            Ratio   = 0.0;
        }

        public WindowSize(WindowSizeMode XMode, double XFactor, WindowSizeMode YMode, double YFactor) {
            this.XMode   = XMode;
            this.XFactor = XFactor;
            this.YMode   = YMode;
            this.YFactor = YFactor;
            Ratio        = 0.0;
        }

        public WindowSize(WindowSizeMode XMode, double XFactor, WindowSizeMode YMode, double YFactor, double Ratio) {
            this.XMode   = XMode;
            this.XFactor = XFactor;
            this.YMode   = YMode;
            this.YFactor = YFactor;
            this.Ratio   = Ratio;
        }

        public Size GetWinSize(Size s_min, Size s_max) {
            Size s = new Size();
            double fb_width;
            double fb_height;
            double draw_width;
            double draw_height;
            double grab_width;
            double grab_height;
            double img_ratio;

            // Only Min and Max are handled here, so any other mode leaves that axis at 0; Max with
            // factor 0.5 and a 1200 maximum gives 600.
            switch (XMode) {
                case WindowSizeMode.Min:  s.Width = s_min.Width*XFactor; break;
                case WindowSizeMode.Max:  s.Width = s_max.Width*XFactor; break;
            }
            switch (YMode) {
                case WindowSizeMode.Min:  s.Height = s_min.Height*YFactor; break;
                case WindowSizeMode.Max:  s.Height = s_max.Height*YFactor; break;
            }
            // The frame uses the resize-border sizes on both sides plus the caption height; for a
            // client area of 800x600 (1.33) and Ratio 1.5, the width stays 800 and the height
            // becomes 533.33 before the frame is added back.
            if (Ratio != 0.0) {
                fb_width = SystemParameters.ResizeFrameVerticalBorderWidth*2;
                fb_height = SystemParameters.ResizeFrameHorizontalBorderHeight*2 + SystemParameters.CaptionHeight;
                draw_width = s.Width - fb_width;
                draw_height = s.Height - fb_height;
                grab_width = 0.0;
                grab_height = 0.0;
                // A zero client height makes this infinite or NaN, so the else branch runs.
                img_ratio = draw_width/draw_height;
                if (Ratio > img_ratio) {
                    grab_width = draw_width;
                    grab_height = draw_width/Ratio;
                } else {
                    grab_width = draw_height*Ratio;
                    grab_height = draw_height;
                }
                s.Width = grab_width + fb_width;
                s.Height = grab_height + fb_height;
            }
            return s;
        }
    }
}
