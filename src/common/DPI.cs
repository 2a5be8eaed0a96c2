using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// The DPI class is used to set the drawing of UI components at higher DPI values.
/// You need to included this file in your project and call the DPISize () method wherever you're drawing control sizes.
/// </summary>
namespace common
{
    public class DPI
    {
        //static variables to calculate DPI only once
        private static float xResolution = 0;
        private static float yResolution = 0;
        private static double xFactor = 1;
        private static double yFactor = 1;

        
        /// <summary>
        /// The DPI is read once, from the first control passed in, and cached statically for all
        /// later calls. A value of 96 DPI gives a factor of 1.0, and 144 DPI gives 1.5.
        /// </summary>
        public static double GetDPIFactor(Control ctrl, bool DPIHeight)
        {
            double DpiFactor = 1;

            // A zero resolution means the DPI has not been read yet. The Graphics object is
            // disposed right after it has been read.
            if (xResolution == 0 || yResolution == 0)
            {
                Graphics GraphicsObj = ctrl.CreateGraphics();
                xResolution = GraphicsObj.DpiX;
                yResolution = GraphicsObj.DpiY;
                xFactor = xResolution / 96d;
                yFactor = yResolution / 96d;
                GraphicsObj.Dispose();
            }

            if (DPIHeight)
            {

                DpiFactor = yFactor;
            }
            else
            {
                DpiFactor = xFactor;
            }
            return DpiFactor;

        }

        //this method provides the new value of the DPI Size
        public static int DPISize(Control ctrl, int Size96dpi, bool DPIHeight)
        {
           
            int size = Size96dpi;

            double DpiFactor = GetDPIFactor(ctrl, DPIHeight);
            // The scaled value is truncated, not rounded. For example, 25 at a factor of 1.25
            // gives 31.25, which becomes 31.
            size = (int)(Size96dpi * DpiFactor);

            return size;
        }

        /// <summary>
        /// This scales the current position, so calling it twice scales the control twice; the same
        /// applies to ResizeDPI.
        /// </summary>
        public static void RelocateDPI(Control ctrl)
        {
            int XLocation = DPISize(ctrl, ctrl.Location.X, false);
            int YLocation = DPISize(ctrl, ctrl.Location.Y, true);

            ctrl.Location = new System.Drawing.Point(XLocation, YLocation);
        }
        public static void ResizeDPI(Control ctrl)
        {
            ctrl.Width = DPISize(ctrl, ctrl.Width, false);
            ctrl.Height = DPISize(ctrl, ctrl.Height, true);
        }
    }

}
