/*
 * Parses a hex colour string, with or without '#', into a Color.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Popups;
using Windows.UI;
using Windows.UI.Xaml.Markup;
using System.Net.Http;
using LinqToTwitter;
using Windows.UI.Core;


namespace Calsania.WinRT.Helpers
{
    public static class GeneralHelper
    {
        public static Color ConvertStringToColor(String hex)
        {
            hex = hex.Replace("#", "");
            byte a = 255, r = 255, g = 255, b = 255;
            int start = 0;

            // Eight digits are read as AARRGGBB: "#80FF0000" gives a=128, r=255, g=0, b=0. Any
            // other length is read as RRGGBB from the start, with alpha 255.
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
                start = 2;
            }

            r = byte.Parse(hex.Substring(start, 2), NumberStyles.HexNumber);
            g = byte.Parse(hex.Substring(start + 2, 2), NumberStyles.HexNumber);
            b = byte.Parse(hex.Substring(start + 4, 2), NumberStyles.HexNumber);

            return Color.FromArgb(a, r, g, b);
        }
    }
}
