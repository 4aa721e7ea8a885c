/*
 * Converts millimetres to horizontal screen pixels using the desktop's DPI; for example, 25.4 mm
 * at 96 DPI gives 96 pixels.
 */
using System;
using System.Drawing;

namespace brasalio.uc
{
    public class CheckDPI
    {
        /// <summary>
        /// 毫米换算为屏幕水平方向的像素
        /// </summary>
        public static double MillimetersToPixelsWidth(double mm)
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return mm * g.DpiX / 25.4;
            }
        }
    }
}
