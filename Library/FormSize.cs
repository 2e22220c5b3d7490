/*
 * Works out a starting form size in pixels between a minimum and a maximum size, choosing each
 * axis by its own mode and factor. When a ratio is set, it also trims the client area to that
 * width-to-height ratio. The settings are fixed at construction. InitFile.FormLoad calls GetSize
 * with the form's MinimumSize and its base area when no size is stored.
 */
using System.Drawing;
using System.Windows.Forms;


namespace Library {
    public class FormSize {
        private FormSizeMode XMode;      // FormSizeMode.Min
        private float        XFactor;    // 1.0f
        private FormSizeMode YMode;      // FormSizeMode.Min
        private float        YFactor;    // 1.0f
        /// <summary>
        /// Zero means no aspect trimming in GetSize.
        /// </summary>
        private float        Ratio;      // 0.0f

        public FormSize() {
            XMode   = FormSizeMode.Min;
            XFactor = 1.0f;
            YMode   = FormSizeMode.Min;
            YFactor = 1.0f;
            Ratio   = 0.0f;
        }

        public FormSize(FormSizeMode XMode, float XFactor, FormSizeMode YMode, float YFactor) {
            this.XMode   = XMode;
            this.XFactor = XFactor;
            this.YMode   = YMode;
            this.YFactor = YFactor;
            Ratio        = 0.0f;
        }

        public FormSize(FormSizeMode XMode, float XFactor, FormSizeMode YMode, float YFactor, float Ratio) {
            this.XMode   = XMode;
            this.XFactor = XFactor;
            this.YMode   = YMode;
            this.YFactor = YFactor;
            this.Ratio   = Ratio;
        }

        public Size GetSize(Size s_min, Size s_max) {
            Size s = Size.Empty;
            int fb_width;
            int fb_height;
            int draw_width;
            int draw_height;
            int grab_width;
            int grab_height;
            float img_ratio;

            // Min and Max scale that bound by the factor, and Ratio interpolates between them: min
            // width 200, max 800 and factor 0.25 give 200 + 150 = 350; an unmatched mode leaves
            // the axis at 0.
            switch (XMode) {
                case FormSizeMode.Min:  s.Width = (int)((float)s_min.Width *XFactor); break;
                case FormSizeMode.Max:  s.Width = (int)((float)s_max.Width*XFactor); break;
                case FormSizeMode.Ratio:  s.Width = s_min.Width + (int)((float)(s_max.Width - s_min.Width)*XFactor); break;
            }
            switch (YMode) {
                case FormSizeMode.Min:  s.Height = (int)((float)s_min.Height*YFactor); break;
                case FormSizeMode.Max:  s.Height = (int)((float)s_max.Height*YFactor); break;
                case FormSizeMode.Ratio:  s.Height = s_min.Height + (int)((float)(s_max.Height - s_min.Height)*YFactor); break;
            }
            // The frame border on both sides and the caption are taken off, the longer side of the
            // client area is cut to match Ratio, and the frame is added back; with a 16x40 frame,
            // an 816x600 size leaves 800x560 (1.43), so Ratio 4/3 keeps height 560, gives width
            // 746 and returns 762x600.
            if (Ratio != 0.0f) {
                fb_width = SystemInformation.FrameBorderSize.Width*2;
                fb_height = SystemInformation.FrameBorderSize.Height*2 + SystemInformation.CaptionHeight;
                draw_width = s.Width - fb_width;
                draw_height = s.Height - fb_height;
                grab_width = 0;
                grab_height = 0;
                // A zero client height makes img_ratio infinite or NaN, and either one sends the
                // code to the else branch.
                img_ratio = (float)draw_width/(float)draw_height;
                if (Ratio > img_ratio) {
                    grab_width = draw_width;
                    grab_height = (int)(draw_width/Ratio);
                } else {
                    grab_width = (int)(draw_height*Ratio);
                    grab_height = draw_height;
                }
                s.Width = grab_width + fb_width;
                s.Height = grab_height + fb_height;
            }
            return s;
        }
    }
}
